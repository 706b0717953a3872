/*
 * Paints a MoonMenuItemsLayout with the slider_menu_container drawable, filled with the element's
 * BackgroundColor. The background is rebuilt whenever the element's Width or Height property
 * changes, but only once both are positive.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content;
using IxdeTia.UI;
using Xamarin.Forms.Platform.Android;
using APPEXTENSIONS = IxdeTia.Extensions;
using Color = Xamarin.Forms.Color;

[assembly: Xamarin.Forms.ExportRenderer(typeof(IxdeTia.UI.MoonMenuItemsLayout), typeof(IxdeTia.Renderers.MoonMenuItemsLayoutRenderer))]
namespace IxdeTia.Renderers
{
    public class MoonMenuItemsLayoutRenderer : ViewRenderer
    {
        public MoonMenuItemsLayoutRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
            if (APPEXTENSIONS.ObjectExtensions.IsNotNull(e.OldElement))
                return;
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only size changes trigger ApplyStyle, so a BackgroundColor change alone shows up at
            // the next Width or Height change.
            if (e.PropertyName == Xamarin.Forms.VisualElement.HeightProperty.PropertyName || e.PropertyName == Xamarin.Forms.VisualElement.WidthProperty.PropertyName)
            {
                ApplyStyle();
            }
        }


        void ApplyStyle()
        {
            // Skips layout passes before both dimensions are positive, so no background is set for
            // a view that has not been measured yet.
            if (Element.Width > 0 && Element.Height > 0)
            {
                // A fresh drawable is loaded on every qualifying size change and replaces the
                // previous background.
                var shape = ContextCompat.GetDrawable(Context, Resource.Drawable.slider_menu_container) as GradientDrawable;
                shape.SetColor(Element.BackgroundColor.ToAndroid());
                Background = shape;
            }
        }
    }
}
