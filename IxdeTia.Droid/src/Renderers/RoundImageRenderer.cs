/*
 * Applies the same circular styling as the round button to a MoonRoundImage, on top of the native
 * ImageView created by ImageRenderer. The element is cast to MoonRoundImage to read the border and
 * padding settings, so the renderer requires that type. A BackgroundColor change rebuilds the fill
 * drawable, and an image-source change reloads the bitmap with padding and scaling.
 */
using System;
using System.Threading;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Widget;
using IxdeTia.Extensions;
using IxdeTia.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(IxdeTia.UI.MoonRoundImage), typeof(IxdeTia.Renderers.RoundImageRenderer))]
namespace IxdeTia.Renderers
{
    public class RoundImageRenderer : Xamarin.Forms.Platform.Android.ImageRenderer
    {
        public RoundImageRenderer(Context context) : base(context)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Image> e)
        {
            base.OnElementChanged(e);
            // On detach this returns; otherwise RoundButton runs with the new element.
            if (e.OldElement.IsNotNull() && e.NewElement.IsNull())
                return;

            RoundButton();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
            {
                var btnShape = ContextCompat.GetDrawable(Context, Resource.Drawable.round_button_shape)?.Mutate() as GradientDrawable;
                btnShape.SetColor(Element.BackgroundColor.ToAndroid());
                Control.Background = btnShape;

                SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
            else if (e.PropertyName == Xamarin.Forms.Button.ImageSourceProperty.PropertyName)
            {
                ApplyImage();
            }
        }

        void RoundButton()
        {
            // Both size requests must be positive before any shaping, background or image is
            // applied.
            if (Element.WidthRequest > 0 && Element.HeightRequest > 0)
            {
                var button = (MoonRoundImage)Element;

                // Squares the image on its smaller side, so 80 by 64 becomes 64 by 64.
                var size = Math.Min(Element.WidthRequest, Element.HeightRequest);
                Element.WidthRequest = size;
                Element.HeightRequest = size;

                Control.LayoutParameters.Width = size.ToInt32();

                // Mutate keeps the SetColor and SetStroke calls below from changing the shared
                // resource drawable.
                var shape = ContextCompat.GetDrawable(Context, Resource.Drawable.round_button_shape)?.Mutate() as GradientDrawable;
                shape.SetColor(Element.BackgroundColor.ToAndroid());

                // Only a positive width together with a non-default colour uses the element's
                // border colour; every other case strokes with MoonOrangeColor at BorderWidth.
                if (button.BorderWidth > 0 && button.BorderColor != Color.Default)
                {
                    shape.SetStroke(button.BorderWidth.ToInt32(), button.BorderColor.ToAndroid());
                }
                else
                {
                    shape.SetStroke(button.BorderWidth.ToInt32(), AppSettings.MoonOrangeColor.ToAndroid());
                }

                Control.Background = shape;

                ApplyImage();

                // The renderer's own background is made transparent so only the circular drawable
                // on the ImageView shows.
                SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }

        void ApplyImage()
        {
            if (Element.IsNotNull() && Element.Source.IsNotNull())
            {
                var button = (MoonRoundImage)Element;
                // Loads the element's Source synchronously by blocking on Result.
                using (var image = new FileImageSourceHandler().LoadImageAsync(Element.Source, Context, new CancellationToken()).Result)
                {
                    int padding = 0;
                    if (button.ImagePadding > 0)
                        padding = MainActivity.GetAdjustedValueFromDensityDpi(button.ImagePadding).ToInt32();
                    Control.SetPadding(padding, padding, padding, padding);

                    // A HeightRequest above 40 stretches the bitmap with FitXy; smaller images
                    // keep their current scale type.
                    if (button.HeightRequest > 40)
                        Control.SetScaleType(ImageView.ScaleType.FitXy);

                    Control.SetImageBitmap(image);
                }
            }
        }
    }
}
