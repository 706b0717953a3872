namespace IxdeTia
{
    /// <summary>
    /// An item returned together with a value that says what happened to it, e.g. a problem and
    /// whether it is new, or a problem and the kind of duplicate found.
    /// </summary>
    public class ReturnValue<TValue, TEnum>
    {
        public TValue Item { get; set; }
        public TEnum Value { get; set; }
    }
}
