/*
 * Starts another installed app from its package name, using the launch intent the package manager
 * supplies. When that fails, it shows a long toast with a fixed message.
 */
using System;
using Android.Content;
using Android.Widget;

[assembly: Xamarin.Forms.Dependency(typeof(IxdeTia.Helpers.IntentHelper))]
namespace IxdeTia.Helpers
{
    public class IntentHelper:IIntent
    {
        public void Launch(string package)
        {
            // This is null when the package is not installed or has no launcher activity, and that
            // leads to the same toast as a failed start.
            var appIntent = MainActivity.AppMainActivity.PackageManager.GetLaunchIntentForPackage(package);
            const string Message = "Cannot find Instagram.";
            if (appIntent != null)
            {
                try
                {
                    MainActivity.AppMainActivity.StartActivity(appIntent);
                }
                catch (ActivityNotFoundException)
                {
                    Toast.MakeText(MainActivity.AppContext, Message, ToastLength.Long).Show();

                }
            }
            else
            {
                Toast.MakeText(MainActivity.AppContext, Message, ToastLength.Long).Show();
            }

        }
    }
}
