namespace IxdeTia
{
    /// <summary>
    /// A popup menu choice: the item the menu was opened on and the action picked for it.
    /// </summary>
    public class MenuAction<TItem, TFilter>
    {
        public TItem Item { get; set; }
        public TFilter Value { get; set; }
    }
}
