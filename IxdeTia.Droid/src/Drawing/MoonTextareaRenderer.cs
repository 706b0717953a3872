/*
 * Android renderer for MoonTextarea that sets the native editor's background to the element's
 * BackgroundColor, or to AppSettings.MoonLightOrangeColor when that colour is Default. It then
 * replaces that background with a mutated rounded_edittext layer drawable, whose background_shape
 * layer gets the same choice of colour.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using IxdeTia.Extensions;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(IxdeTia.UI.MoonTextarea), typeof(IxdeTia.Drawing.MoonTextareaRenderer))]
namespace IxdeTia.Drawing
{
    public class MoonTextareaRenderer : EditorRenderer
    {
        public MoonTextareaRenderer(Context context)
            : base(context)
        { }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Editor> e)
        {
            base.OnElementChanged(e);
            // Styling is applied only when a new element arrives and the native control exists.
            if (e.NewElement.IsNotNull() && Control.IsNotNull())
            {
                if (Element.IsNotNull() && Element.BackgroundColor != Xamarin.Forms.Color.Default)
                    Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
                else
                    Control.SetBackgroundColor(AppSettings.MoonLightOrangeColor.ToAndroid());

                // Mutate keeps this control's shape colour separate from other views that load the
                // same drawable.
                var layerDrawable = ContextCompat.GetDrawable(Context, Resource.Drawable.rounded_edittext).Mutate() as LayerDrawable;
                var gradientDrawable = layerDrawable.FindDrawableByLayerId(Resource.Id.background_shape) as GradientDrawable;
                // A Color struct is never null here, so Default is compared against to pick the
                // light orange fill.
                if (Element.IsNotNull() && Element.BackgroundColor != Xamarin.Forms.Color.Default)
                {
                    gradientDrawable.SetColor((int)Element.BackgroundColor.ToAndroid());
                }
                else
                {
                    gradientDrawable.SetColor((int)AppSettings.MoonLightOrangeColor.ToAndroid());
                }
                Control.SetBackground(layerDrawable);
            }
        }
    }
}
