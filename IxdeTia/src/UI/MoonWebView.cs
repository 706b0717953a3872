/*
 * Web view that holds one string callback, which can be registered, cleared and invoked with data.
 */
using System;
using Xamarin.Forms;
namespace IxdeTia.UI
{
	public class MoonWebView : WebView
    {
        private System.Action<string> action;

        /// <summary>
        /// Registering a new callback replaces the previous one.
        /// </summary>
        public void RegisterAction(System.Action<string> callback)
        {
            action = callback;
        }

        public void Cleanup()
        {
            action = null;
        }

        /// <summary>
        /// Does nothing when no callback is registered or the data is null.
        /// </summary>
        public void InvokeAction(string data)
        {
            if (action == null || data == null)
            {
                return;
            }
            action.Invoke(data);
        }
    }
}
