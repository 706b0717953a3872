/*
 * Android renderer for MoonDatePicker that sets the native control's text colour from the element
 * and replaces its background with the rounded_edittext layer drawable. The drawable's
 * background_shape layer is filled with the element's BackgroundColor, or with
 * AppSettings.MoonLightOrangeColor when that colour is Default.
 */
using Xamarin.Forms.Platform.Android;
using Android.Support.V4.Content;
using IxdeTia.UI;
using Android.Graphics.Drawables;
using IxdeTia.Extensions;
using Android.Content;

[assembly: Xamarin.Forms.ExportRenderer(typeof(IxdeTia.UI.MoonDatePicker), typeof(IxdeTia.Drawing.MoonDatePickerRenderer))]
namespace IxdeTia.Drawing
{
    public class MoonDatePickerRenderer : DatePickerRenderer
    {
         public MoonDatePickerRenderer(Context context) : base (context)
        {}

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.DatePicker> e)
        {
            base.OnElementChanged(e);
            // Styling runs only when a new element is attached and the native control exists, so a
            // detach, where NewElement is null, changes nothing.
            if (e.NewElement.IsNotNull() && Control.IsNotNull())
            {
                var datePicker = Element as MoonDatePicker;
                Control.SetTextColor(datePicker.TextColor.ToAndroid());
                if (Element.BackgroundColor == Xamarin.Forms.Color.Default)
                    Control.SetBackgroundColor(AppSettings.MoonLightOrangeColor.ToAndroid());
                else
                    Control.SetBackgroundColor(datePicker.BackgroundColor.ToAndroid());

                // Mutate gives this control its own drawable state, so recolouring the shape below
                // does not change other views that load the same resource.
                var layerDrawable = ContextCompat.GetDrawable(Context, Resource.Drawable.rounded_edittext).Mutate() as LayerDrawable;
                var gradientDrawable = layerDrawable.FindDrawableByLayerId(Resource.Id.background_shape) as GradientDrawable;
                // A Default colour falls back to light orange for the fill.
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
