/*
 * Feeds a virtualizing collection with LogbookSummaryView items from the shared LogbookDatasource
 * singleton. The size comes from LogbookCount and each slice from QueryLogbook, with pageoffset
 * and count passed through unchanged.
 */
using System;
using AlphaChiTech.Virtualization;
using AlphaChiTech.Virtualization.Pageing;
using AlphaChiTech.VirtualizingCollection.Interfaces;
using IxdeTia.DataSources;
using IxdeTia.DataViews;

namespace IxdeTia.ViewSources
{
    public class LogbookSummaryViewSource : IPagedSourceProvider<LogbookSummaryView>, ISynchronized
    {
        public int Count
        {
            get
            {
                // Read from the data source on every access, so after OnReset, which does nothing
                // here, the collection still sees the current count.
                return LogbookDatasource.Instance.LogbookCount;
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
            return new PagedSourceItemsPacket<LogbookSummaryView>
            {
                LoadedAt = DateTime.Now,
                Items = LogbookDatasource.Instance.QueryLogbook(pageoffset, count)
            };
        }

        public int IndexOf(LogbookSummaryView item)
        {
            // Returns -1 for every item, so the collection gets no position from this source.
            return -1;
        }

        public void OnReset(int count)
        {
        }
    }
}
