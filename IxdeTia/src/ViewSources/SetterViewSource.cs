/*
 * Feeds a virtualizing collection with SetterView items taken from the Moonboard data source in
 * App.Locator. Count and GetItemsAt forward to SetterCount and QuerySetters, passing pageoffset
 * and count through unchanged.
 */
using System;
using AlphaChiTech.Virtualization;
using AlphaChiTech.Virtualization.Pageing;
using AlphaChiTech.VirtualizingCollection.Interfaces;
using IxdeTia.DataViews;

namespace IxdeTia.ViewSources
{
    public class SetterViewSource : IPagedSourceProvider<SetterView>, ISynchronized
    {
        public int Count
        {
            get
            {
                // Reached through App.Locator on every call, so the count and slices follow
                // whichever data source the Moonboard entry holds at that moment.
                return App.Locator.Moonboard.DataSource.SetterCount;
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

        public bool Contains(SetterView item)
        {
            throw new NotImplementedException();
        }

        public PagedSourceItemsPacket<SetterView> GetItemsAt(int pageoffset, int count, bool usePlaceholder)
        {
            var setters = App.Locator.Moonboard.DataSource.QuerySetters(pageoffset, count);

            return new PagedSourceItemsPacket<SetterView>
            {
                LoadedAt = DateTime.Now,
                Items = setters
            };
        }

        public int IndexOf(SetterView item)
        {
            // Returns -1 for every item, so the collection gets no position from this source.
            return -1;
        }

        public void OnReset(int count)
        {
        }
    }
}
