/*
 * Directory board view extended with the board's API id.
 */
using IxdeTia.Data.Entities;
using IxdeTia.Extensions;
using IxdeTia.Shared.Views;
using SQLite;


namespace IxdeTia.DataViews
{
    public class MoonBoardView: MoonBoardDirectoryView
    {
        public int ApiId { get; set; }
    }
}
