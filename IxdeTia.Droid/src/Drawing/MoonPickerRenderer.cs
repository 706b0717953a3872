/*
 * Android renderer for MoonPicker that copies the text colour, and a positive FontSize, to the
 * native control. It then replaces the control's background with a mutated copy of the
 * rounded_edittext layer drawable. The background_shape layer is filled with the element's
 * BackgroundColor, or with AppSettings.MoonLightOrangeColor when that colour is Default.
 */
using Xamarin.Forms.Platform.Android;
using Android.Support.V4.Content;
using IxdeTia.UI;
using Android.Graphics.Drawables;
using IxdeTia.Extensions;
using Android.Content;

[assembly: Xamarin.Forms.ExportRenderer(typeof(IxdeTia.UI.MoonPicker), typeof(IxdeTia.Drawing.MoonPickerRenderer))]
namespace IxdeTia.Drawing
{
    public class MoonPickerRenderer : PickerRenderer
    {
        public MoonPickerRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement.IsNotNull() && Control.IsNotNull())
            {
                // This is a direct cast, so the element must be a MoonPicker; any other Picker
                // throws InvalidCastException here.
                var picker = (MoonPicker)Element;
                Control.SetTextColor(picker.TextColor.ToAndroid());
                // A FontSize of zero or less leaves the control's own text size. A positive size
                // is applied in density-independent pixels, so 16 renders at 16 dp.
                if (picker.FontSize > 0)
                {
                    Control.SetTextSize(Android.Util.ComplexUnitType.Dip, picker.FontSize.Tofloat());
                }
                if (picker.BackgroundColor == Xamarin.Forms.Color.Default)
                    Control.SetBackgroundColor(AppSettings.MoonLightOrangeColor.ToAndroid());
                else
                    Control.SetBackgroundColor(picker.BackgroundColor.ToAndroid());

                // Mutate keeps the recoloured shape private to this control instead of sharing it
                // with other users of the resource.
                var layerDrawable = ContextCompat.GetDrawable(Context, Resource.Drawable.rounded_edittext).Mutate() as LayerDrawable;
                var gradientDrawable = layerDrawable.FindDrawableByLayerId(Resource.Id.background_shape) as GradientDrawable;
                // A Default background colour falls back to the orange fill.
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
