/*
 * The ExportRenderer attribute makes this the Android renderer for MoonWebView. It registers a
 * JSBridge on the native WebView under the name jsBridge, and after every navigation it injects a
 * global function that passes its argument to that bridge. On an element change, the Navigated
 * subscription and the bridge move from the old element to the new one.
 */
using IxdeTia.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FormsWebView = Xamarin.Forms.WebView;

[assembly: ExportRenderer(typeof(IxdeTia.UI.MoonWebView), typeof(IxdeTia.Renderers.Controls.MoonWebViewRenderer))]
namespace IxdeTia.Renderers.Controls
{
    public class MoonWebViewRenderer : WebViewRenderer
    {
        /// <summary>
        /// Defines fb_app_int(data) in the page, which calls jsBridge.invokeAction(data); the name
        /// jsBridge must match the name used in AddJavascriptInterface.
        /// </summary>
        const string JavascriptFunction = "function fb_app_int(data){jsBridge.invokeAction(data);}";

        public MoonWebViewRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FormsWebView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement.IsNotNull()){
                e.OldElement.Navigated -= NewElement_Navigated;
                // The bridge is removed along with the old element's event, so a replaced element
                // stops receiving calls.
                Control.RemoveJavascriptInterface("jsBridge");
            }

            if (e.NewElement.IsNotNull() && e.NewElement.IsNotNull()){
                e.NewElement.Navigated += NewElement_Navigated;
                Control.AddJavascriptInterface(new JSBridge(this), "jsBridge");
            }

        }

        private void NewElement_Navigated(object sender,
                                          WebNavigatedEventArgs e)
        {
            // The function is evaluated again after each navigation because every page load starts
            // with fresh script globals; the null callback discards the result.
            Control.EvaluateJavascript("javascript: " + JavascriptFunction, null);
        }
    }
}
