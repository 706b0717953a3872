/*
 * Runs actions on a background task, on the main thread, or inline, depending on the method and on
 * whether the platform is Android or iOS.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IxdeTia.Helpers
{
    /// <summary>
    /// Device Helper
    /// </summary>
    public class DeviceHelper
    {
        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public static Task Execute(Action action)
        {
            // On Android and iOS the action runs on the task's thread. Elsewhere it is only posted
            // to the main thread, so the returned Task can finish before the action does.
            return Task.Factory.StartNew(() =>
            {
                if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
                {
                    action.Invoke();
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        action.Invoke();
                    });
                }
            });
        }
        public static Task ExecuteAsync(Action action)
        {
            return Task.Factory.StartNew(() =>
            {
                action.Invoke();
            });
        }

        public static void ExecuteOnUIThread(System.Action action)
        {
            Device.BeginInvokeOnMainThread(() => { action.Invoke(); });
        }

        public static void ExecuteForOS(Action action)
        {
            // Runs inline on the calling thread on Android and iOS; elsewhere it is queued on the
            // main thread and the call returns at once.
            if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
            {
                action.Invoke();
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => { action.Invoke(); });
            }
        }
    }
}
