// Stand-in for the AlphaChiTech virtualizing collection (not served here): the paging manager
// that reads pages on demand from an IPagedSourceProvider and keeps at most maxPages of them.
namespace AlphaChiTech.Virtualization.Pageing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AlphaChiTech.VirtualizingCollection;
    using AlphaChiTech.VirtualizingCollection.Interfaces;

    /// <summary>One page as a provider returns it.</summary>
    public class PagedSourceItemsPacket<T>
    {
        public IEnumerable<T> Items { get; set; }

        public DateTime LoadedAt { get; set; }
    }

    public class PaginationManager<T>
    {
        readonly object sync = new object();
        readonly Dictionary<int, List<T>> pages = new Dictionary<int, List<T>>();
        readonly LinkedList<int> pageUse = new LinkedList<int>();
        int count = -1;
        int generation;
        bool trimQueued;

        /// <summary>
        /// reclaimer, expiryComparer, maxDeltas, maxDistance and sectionContext are taken for the
        /// callers' sake; pages here are simply dropped, oldest used first, beyond maxPages.
        /// </summary>
        public PaginationManager(IPagedSourceProvider<T> provider, object reclaimer = null, object expiryComparer = null,
            int pageSize = 100, int maxPages = 100, int maxDeltas = -1, int maxDistance = -1, string sectionContext = "")
        {
            Provider = provider ?? throw new ArgumentNullException(nameof(provider));
            PageSize = pageSize > 0 ? pageSize : 100;
            MaxPages = maxPages > 0 ? maxPages : 100;
        }

        public IPagedSourceProvider<T> Provider { get; }

        public int PageSize { get; }

        public int MaxPages { get; }

        /// <summary>The provider's count, read once after creation or a reset.</summary>
        public int GetCount()
        {
            lock (sync)
            {
                if (count < 0)
                {
                    count = Math.Max(0, Provider.Count);
                    Provider.OnReset(count);
                }
                return count;
            }
        }

        /// <summary>The item at index, reading its page from the provider when not held.</summary>
        public T GetAt(int index)
        {
            lock (sync)
            {
                if (index < 0 || index >= GetCount())
                    return default(T);

                var page = index / PageSize;
                if (!pages.TryGetValue(page, out var items))
                {
                    var loadedIn = generation;
                    var packet = Provider.GetItemsAt(page * PageSize, PageSize, false);
                    items = packet?.Items?.ToList() ?? new List<T>();
                    if (loadedIn != generation)
                        return default(T);
                    pages[page] = items;
                    QueueTrim();
                }
                Touch(page);

                var offset = index - page * PageSize;
                return offset < items.Count ? items[offset] : default(T);
            }
        }

        /// <summary>Looks in the pages held first, then asks the provider.</summary>
        public int IndexOf(T item)
        {
            lock (sync)
            {
                var comparer = EqualityComparer<T>.Default;
                foreach (var page in pages)
                {
                    var at = page.Value.FindIndex(it => comparer.Equals(it, item));
                    if (at >= 0)
                        return page.Key * PageSize + at;
                }
            }
            return Provider.IndexOf(item);
        }

        /// <summary>Drops every page and the count; both are read again on next use.</summary>
        public void Reset()
        {
            lock (sync)
            {
                pages.Clear();
                pageUse.Clear();
                count = -1;
                generation++;
            }
        }

        void Touch(int page)
        {
            pageUse.Remove(page);
            pageUse.AddLast(page);
        }

        void QueueTrim()
        {
            if (pages.Count <= MaxPages || trimQueued)
                return;
            trimQueued = true;
            VirtualizationManager.Instance.AddAction(ReleaseOldPages);
        }

        void ReleaseOldPages()
        {
            lock (sync)
            {
                trimQueued = false;
                while (pages.Count > MaxPages && pageUse.First != null)
                {
                    pages.Remove(pageUse.First.Value);
                    pageUse.RemoveFirst();
                }
            }
        }
    }
}
