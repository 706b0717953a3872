/*
 * Exposes invokeAction to page JavaScript and forwards the string to the renderer's MoonWebView
 * element. The renderer is held weakly, and calls are dropped once it has been collected.
 */
using System;
using IxdeTia.Renderers.Controls;
using Android.Webkit;
using Java.Interop;
using IxdeTia.UI;

namespace IxdeTia
{
    public class JSBridge : Java.Lang.Object
    {
        readonly WeakReference<MoonWebViewRenderer> _moonWebViewRenderer;

        public JSBridge(MoonWebViewRenderer moonWebViewRenderer) => _moonWebViewRenderer = new WeakReference<MoonWebViewRenderer>(moonWebViewRenderer);

        [JavascriptInterface]
        [Export("invokeAction")]
        public void InvokeAction(string data)
        {
            MoonWebViewRenderer moonWebViewRenderer;
            if (_moonWebViewRenderer != null && _moonWebViewRenderer.TryGetTarget(out moonWebViewRenderer))
                (moonWebViewRenderer.Element as MoonWebView).InvokeAction(data);
        }
    }
}
