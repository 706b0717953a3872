/*
 * The assembly attribute registers this class with the Xamarin.Forms dependency service, so code
 * that asks for the notifications interface on Android gets these members.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using IxdeTia.Shared.Views;
using String = Java.Lang.String;

[assembly: Xamarin.Forms.Dependency(typeof(IxdeTia.Notifications))]
namespace IxdeTia
{
    /// <summary>
    /// Android implementation whose members intentionally do nothing.
    /// </summary>
    public class Notifications : INotifications
    {
        /// <summary>
        /// There is no state to clear, so each call returns at once.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// The lists argument is never read, so null or empty input has no effect.
        /// </summary>
        public void ShareItemsReceived(List<ShareView<int>> lists)
        {

        }
    }
}
