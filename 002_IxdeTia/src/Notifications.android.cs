using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using IxdeTia.Pages.Menu;
using IxdeTia.Shared.Views;
using IxdeTia.Utilities;
using IxdeTia.Utilities.Model;
using Org.Json;
using String = Java.Lang.String;

namespace IxdeTia
{
    /// <summary>
    /// Android implementation whose members intentionally do nothing.
    /// </summary>
    public class Notifications : INotifications
    {
        public void Reset()
        {
        }

        public void ShareItemsReceived(List<ShareView<int>> lists)
        {

        }
    }
}
