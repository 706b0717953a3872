/*
 * Feeds a virtualizing collection with ProblemView items from the shared MyProblemsDataSource
 * singleton. Count gives the total and GetItemsAt answers each slice through QueryProblems with
 * pageoffset and count unchanged.
 */
using System;
using AlphaChiTech.Virtualization;
using AlphaChiTech.Virtualization.Pageing;
using AlphaChiTech.VirtualizingCollection.Interfaces;
using IxdeTia.DataSources;
using IxdeTia.DataViews;

namespace IxdeTia.ViewSources
{
    public class MyProblemViewSource : IPagedSourceProvider<ProblemView>, ISynchronized
    {
        public int Count
        {
            get
            {
                return MyProblemsDataSource.Instance.Count;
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

        public bool Contains(ProblemView item)
        {
            throw new NotImplementedException();
        }

        public PagedSourceItemsPacket<ProblemView> GetItemsAt(int pageoffset, int count, bool usePlaceholder)
        {
            // usePlaceholder is ignored, so every slice comes from a real query, stamped with the
            // local load time.
            return new PagedSourceItemsPacket<ProblemView>
            {
                LoadedAt = DateTime.Now,
                Items = MyProblemsDataSource.Instance.QueryProblems(pageoffset, count)
            };
        }

        public int IndexOf(ProblemView item)
        {
            // Returns -1 for every item, so the collection gets no position from this source.
            return -1;
        }

        public void OnReset(int count)
        {
        }

    }
}
