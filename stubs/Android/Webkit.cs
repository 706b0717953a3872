// Stand-in for Mono.Android's Android.Webkit namespace: a web view keeps its script interfaces and
// client; no page is loaded or run.
namespace Android.Webkit
{
    using System;
    using System.Collections.Generic;
    using Android.Content;
    using Android.Views;

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }

    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context) { }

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

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
    }
}
