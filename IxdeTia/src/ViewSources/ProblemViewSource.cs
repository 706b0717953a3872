/*
 * Feeds a virtualizing collection with ProblemView items from the shared ProblemsDataSource
 * singleton. Count and GetItemsAt forward straight to it, passing pageoffset and count through
 * unchanged, and IndexOf resolves an item by its ApiId.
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
    public class ProblemViewSource : IPagedSourceProvider<ProblemView>, ISynchronized
    {
        public int Count
        {
            get
            {
                return ProblemsDataSource.Instance.Count;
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

        public ProblemViewSource()
        {
            // The filter is set on the shared singleton, so creating this source switches
            // ProblemsDataSource to the Problems filter for every other user of it too, before any
            // count or query made through this instance.
            ProblemsDataSource.Instance.CurrentFilterState = FilterState.Problems;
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
                Items = ProblemsDataSource.Instance.QueryProblems(pageoffset, count)
            };
        }

        public int IndexOf(ProblemView item)
        {
            // Matches on ApiId alone, so two views with the same ApiId resolve to the same index.
            return ProblemsDataSource.Instance.FindIndex(item.ApiId);
        }

        public void OnReset(int count)
        {
        }
    }
}
