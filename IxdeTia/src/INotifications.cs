/*
 * Platform notifications that can be reset and receive incoming lists of shared items.
 */
using IxdeTia.DataViews;
using IxdeTia.Shared.Views;
using System.Collections.Generic;

namespace IxdeTia
{
    public interface INotifications
    {
        void Reset();
        void ShareItemsReceived(List<ShareView<int>> lists);
    }
}
