/*
 * Feeds a virtualizing collection with bookmarked ProblemView items from the shared
 * BookmarkedProblemDataSource singleton. Count and GetItemsAt forward straight to that data
 * source, with the slice's pageoffset and count passed through unchanged.
 */
using System;
using AlphaChiTech.Virtualization;
using AlphaChiTech.Virtualization.Pageing;
using AlphaChiTech.VirtualizingCollection.Interfaces;
using IxdeTia.DataSources;
using IxdeTia.DataViews;
using IxdeTia.Shared;

namespace IxdeTia.ViewSources
{
    public class BookmarkedProblemViewSource : IPagedSourceProvider<ProblemView>, ISynchronized
    {
        public int Count
        {
            get
            {
                return BookmarkedProblemDataSource.Instance.Count;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public object SyncRoot
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public BookmarkedProblemViewSource()
        {
            // The filter is set on the shared singleton, so creating this source changes the
            // filter for every other user of BookmarkedProblemDataSource, and it is set before any
            // count or query made through this instance.
            BookmarkedProblemDataSource.Instance.CurrentFilterState = FilterState.Bookmarked;
        }

        public bool Contains(ProblemView item)
        {
            throw new NotImplementedException();
        }

        public PagedSourceItemsPacket<ProblemView> GetItemsAt(int pageoffset, int count, bool usePlaceholder)
        {
            return new PagedSourceItemsPacket<ProblemView>
            {
                LoadedAt = DateTime.Now,
                Items = BookmarkedProblemDataSource.Instance.QueryProblems(pageoffset, count)
            };
        }

        public int IndexOf(ProblemView item)
        {
            // Looks the item up by ApiId alone, so two views carrying the same ApiId resolve to
            // the same position.
            return BookmarkedProblemDataSource.Instance.FindIndex(item.ApiId);
        }

        public void OnReset(int count)
        {
        }
    }
}
