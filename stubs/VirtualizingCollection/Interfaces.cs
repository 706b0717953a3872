// Stand-in for the AlphaChiTech virtualizing collection (not served here): the provider
// interfaces that the app's ViewSources implement.
namespace AlphaChiTech.VirtualizingCollection.Interfaces
{
    using AlphaChiTech.Virtualization.Pageing;

    /// <summary>Source of the items of a virtualizing collection, read a page at a time.</summary>
    public interface IPagedSourceProvider<T>
    {
        /// <summary>Number of items the source holds now.</summary>
        int Count { get; }

        /// <summary>Reads <paramref name="count"/> items starting at item <paramref name="pageoffset"/>.</summary>
        PagedSourceItemsPacket<T> GetItemsAt(int pageoffset, int count, bool usePlaceholder);

        int IndexOf(T item);

        bool Contains(T item);

        /// <summary>Told when the collection was reset, with the count it read afresh.</summary>
        void OnReset(int count);
    }

    public interface ISynchronized
    {
        bool IsSynchronized { get; }

        object SyncRoot { get; }
    }
}
