/*
 * The ExportRenderer attribute makes this the Android renderer for MoonMiniHUDView. On each
 * element change it keeps a typed reference to the new element and subscribes to the native view's
 * Click, and it unsubscribes when the element is removed with no replacement.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using IxdeTia.Extensions;
using IxdeTia.UI;
using Point = Android.Graphics.Point;
using Rect = Android.Graphics.Rect;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(IxdeTia.UI.MoonMiniHUDView), typeof(IxdeTia.Renderers.Controls.MoonMiniHUDRenderer))]
namespace IxdeTia.Renderers.Controls
{
    public class MoonMiniHUDRenderer : ViewRenderer
    {
        MoonMiniHUDView hud;

        public MoonMiniHUDRenderer(Context context) : base(context) {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            // Teardown case: the old element has gone with no new one, so the click subscription
            // is dropped and nothing is cached.
            if (e.OldElement.IsNotNull() && e.NewElement.IsNull()){
                Click -= MoonMiniHUDRenderer_Click;
                return;
            }

            // Element is the new element after base.OnElementChanged, so the cast reads the
            // current MoonMiniHUDView.
            if (e.NewElement.IsNotNull()){
                hud = (MoonMiniHUDView)Element;
                Click += MoonMiniHUDRenderer_Click;
            }
        }

        void MoonMiniHUDRenderer_Click(object sender, EventArgs e)
        {
            
        }
    }
}
