/*
 * Feeds a virtualizing collection with LogbookSummaryView items from the shared
 * LogbookDateDatasource singleton. The collection reads Count for the total and calls GetItemsAt
 * per slice, which is answered by Query with pageoffset and count passed through unchanged.
 */
using System;
using AlphaChiTech.Virtualization;
using AlphaChiTech.Virtualization.Pageing;
using AlphaChiTech.VirtualizingCollection.Interfaces;
using IxdeTia.DataSources;
using IxdeTia.DataViews;

namespace IxdeTia.ViewSources
{
    public class LogbookDateViewSource : IPagedSourceProvider<LogbookSummaryView>, ISynchronized
    {
        public int Count
        {
            get
            {
                return LogbookDateDatasource.Instance.Count;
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

        public bool Contains(LogbookSummaryView item)
        {
            throw new NotImplementedException();
        }

        public PagedSourceItemsPacket<LogbookSummaryView> GetItemsAt(int pageoffset, int count, bool usePlaceholder)
        {
            // usePlaceholder is not read, so every call runs a real query and the packet is
            // stamped with the local load time.
            return new PagedSourceItemsPacket<LogbookSummaryView>
            {
                LoadedAt = DateTime.Now,
                Items = LogbookDateDatasource.Instance.Query(pageoffset, count)
            };
        }

        public int IndexOf(LogbookSummaryView item)
        {
            // Returns -1 for every item, so no position is ever reported from this source.
            return -1;
        }

        public void OnReset(int count)
        {
        }
    }
}
