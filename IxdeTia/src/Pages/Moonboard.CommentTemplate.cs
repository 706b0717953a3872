/*
 * Supplies the Moonboard page with a template that makes one logbook comment cell per list item.
 */
using System.Net.NetworkInformation;
using IxdeTia.Shared;
using IxdeTia.ViewModels;
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxdeTia.Extensions;
using Xamarin.Essentials;

namespace IxdeTia.Pages
{
    public partial class Moonboard : MoonContentPage
    {
        private DataTemplate CreateLogbookCommentTemplate()
        {
            // The factory runs for each new cell, so no cell is shared between rows.
            return new DataTemplate(() =>
            {
                var cell = new MoonLogbookCommentViewCell();
                // The "." path binds the whole item as the comment.
                cell.SetBinding(MoonLogbookCommentViewCell.LogbookCommentProperty, new Binding("."));
                return cell;
            });
        }
    }
}
