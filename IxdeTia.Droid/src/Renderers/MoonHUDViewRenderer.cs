/*
 * Gives a MoonHUDView the hud_background drawable as its background, filled with the element's
 * BackgroundColor, once when an element attaches.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using IxdeTia.UI;
using Xamarin.Forms.Platform.Android;
using APPEXTENSIONS = IxdeTia.Extensions;
using Color = Xamarin.Forms.Color;

[assembly: Xamarin.Forms.ExportRenderer(typeof(IxdeTia.UI.MoonHUDView), typeof(IxdeTia.Renderers.MoonHUDViewRenderer))]
namespace IxdeTia.Renderers
{
    public class MoonHUDViewRenderer : ViewRenderer
    {
        public MoonHUDViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
            // Returning on detach avoids reading Element below when no new element exists.
            if (APPEXTENSIONS.ObjectExtensions.IsNotNull(e.OldElement) && APPEXTENSIONS.ObjectExtensions.IsNull(e.NewElement))
                return;

            // The cast assumes that hud_background loads as a GradientDrawable, so that SetColor
            // can fill it.
            var shape = ContextCompat.GetDrawable(Context, Resource.Drawable.hud_background) as GradientDrawable;
            shape.SetColor(Element.BackgroundColor.ToAndroid());
            Background = shape;
        }
    }
}
