namespace IxdeTia.UI
{
    /// <summary>
    /// Moon expandable list view.
    /// </summary>
    public class MoonExpandableListView : MoonListView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:IxdeTia.UI.MoonExpandableListView"/> class.
        /// </summary>
        public MoonExpandableListView()
        {
        }
    }
}
