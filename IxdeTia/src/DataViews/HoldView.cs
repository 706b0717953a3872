/*
 * Plain data holder for one hold: its local and API ids, hold number, hold type and location view.
 */
using SQLite;
using IxdeTia.Shared;

namespace IxdeTia.DataViews
{
    public class HoldView
    {
        public int Id { get; set; }
        public int ApiId { get; set; }
        public string Number { get; set; }
        public HoldType HoldType { get; set; }
        public LocationView Location { get; set; }
    }
}
