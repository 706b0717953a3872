/*
 * WebViewClient that stores a JavaScript string at construction, while its OnPageFinished override
 * does nothing.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;

namespace IxdeTia
{
    public class JavascriptWebViewClient : WebViewClient
    {
        private readonly string _javascript;

        public JavascriptWebViewClient(string javascript)
        {
            _javascript = javascript;
        }

        public override void OnPageFinished(WebView view, string url)
        {
        }
    }
}
