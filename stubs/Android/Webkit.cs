// Stand-in for Mono.Android's Android.Webkit namespace: a web view keeps its script interfaces and
// fetches the page at an address for its client; nothing is drawn and no script is run.
namespace Android.Webkit
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using Android.Content;
    using Android.Views;

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }

    public class WebView : ViewGroup
    {
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        WebViewClient client;

        public WebView(Context context) : base(context) { }

        public string Url { get; private set; }

        public void SetWebViewClient(WebViewClient client) { this.client = client; }

        // The page is fetched with an HTTP GET: the client hears it start, then finish, with an error
        // first when nothing answers. A newer address replaces one still loading.
        public async void LoadUrl(string url)
        {
            Url = url;
            client?.OnPageStarted(this, url, null);
            string error = null;
            try
            {
                using (await Http.GetAsync(url)) { }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is InvalidOperationException)
            {
                error = e.Message;
            }
            if (Url != url)
                return;
            if (error != null)
                client?.OnReceivedError(this, ClientError.Connect, error, url);
            client?.OnPageFinished(this, url);
        }

        public Dictionary<string, Java.Lang.Object> JavascriptInterfaces { get; } = new Dictionary<string, Java.Lang.Object>();

        public List<string> EvaluatedScripts { get; } = new List<string>();

        public void AddJavascriptInterface(Java.Lang.Object @object, string name) { JavascriptInterfaces[name] = @object; }

        public void RemoveJavascriptInterface(string name) { JavascriptInterfaces.Remove(name); }

        // No script engine here: the script is kept and the callback gets null, as for a page
        // that returns nothing.
        public void EvaluateJavascript(string script, IValueCallback resultCallback) { EvaluatedScripts.Add(script); resultCallback?.OnReceiveValue(null); }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public enum ClientError
    {
        Connect = -6
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }

        public virtual void OnPageFinished(WebView view, string url) { }

        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
    }
}
