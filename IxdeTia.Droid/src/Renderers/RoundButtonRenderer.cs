/*
 * Renders a MoonRoundButton as a native ImageButton drawn as a circle by the round_button_shape
 * drawable. Attaching creates the button, routes its clicks to the element's Command, installs it,
 * and calls RoundButton. RoundButton squares the size, builds the filled and stroked background
 * and loads the image. Later BackgroundColor changes rebuild the fill, and ImageSource changes
 * reload the image. The renderer's own background is made transparent so only the circle is
 * visible.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using IxdeTia.Extensions;
using IxdeTia.UI;
using System;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using ImageButton = Android.Widget.ImageButton;

[assembly: ExportRenderer(typeof(IxdeTia.UI.MoonRoundButton), typeof(IxdeTia.Renderers.RoundButtonRenderer))]
namespace IxdeTia.Renderers
{
    public class RoundButtonRenderer : ViewRenderer<MoonRoundButton, ImageButton>
    {
        ImageButton imageButton;

        public RoundButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MoonRoundButton> e)
        {
            base.OnElementChanged(e);

            // Except on detach, each attach creates and wires a new ImageButton.
            if (ObjectExtensions.IsNotNull(e.OldElement) && ObjectExtensions.IsNull(e.NewElement))
                return;

            imageButton = new ImageButton(Context);
            imageButton.Click += ImageButton_Click;

            SetNativeControl(imageButton);

            RoundButton();
        }

        void ImageButton_Click(object sender, EventArgs e)
        {
            // The command runs only when it exists and CanExecute returns true for the current
            // CommandParameter.
            if(Element.Command.IsNotNull() && Element.Command.CanExecute(Element.CommandParameter)) 
            {
                Element.Command.Execute(Element.CommandParameter);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
            {
                // Mutate gives this drawable its own state, so SetColor does not tint other users
                // of the same resource.
                var btnShape = ContextCompat.GetDrawable(Context, Resource.Drawable.round_button_shape).Mutate() as GradientDrawable;
                btnShape.SetColor(Element.BackgroundColor.ToAndroid());
                // The replacement drawable gets only the fill colour; no stroke is set on it here.
                imageButton.Background = btnShape;

                SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
            else if (e.PropertyName == Xamarin.Forms.Button.ImageSourceProperty.PropertyName)
            {
                ApplyImage();
            }
        }

        void RoundButton()
        {
            // When either size request is not positive, nothing is shaped and no image is loaded
            // at attach time.
            if(Element.WidthRequest > 0 && Element.HeightRequest > 0)
            {
                var button = Element;

                // The circle uses the smaller side: requests of 60 by 48 both become 48.
                var size = Math.Min(Element.WidthRequest, Element.HeightRequest);

                Element.WidthRequest = size;
                Element.HeightRequest = size;

                Control.Clickable = !button.InputTransparent;
                Control.Focusable = false;
                // The native width is set from the same size value converted with ToInt32, without
                // any density conversion in this method.
                Control.LayoutParameters.Width = size.ToInt32();

                var shape = ContextCompat.GetDrawable(Context, Resource.Drawable.round_button_shape).Mutate() as GradientDrawable;
                shape.SetColor(Element.BackgroundColor.ToAndroid());

                // A custom border needs a positive width and a non-default colour. Otherwise the
                // stroke gets the element's BorderWidth in MoonOrangeColor, which draws nothing
                // when the width is 0.
                if (Element.BorderWidth > 0 && Element.BorderColor != Color.Default)
                {
                    shape.SetStroke(Element.BorderWidth.ToInt32(), Element.BorderColor.ToAndroid());
                }
                else
                {
                    shape.SetStroke(Element.BorderWidth.ToInt32(), AppSettings.MoonOrangeColor.ToAndroid());
                }

                imageButton.Background = shape;

                ApplyImage();

                SetBackgroundColor(Android.Graphics.Color.Transparent);
            } 
        }

        void ApplyImage()
        {
            if (ObjectExtensions.IsNotNull(Element) && ObjectExtensions.IsNotNull(Element.ImageSource))
            {
                var button = Element;
                // Reading Result blocks the calling thread until the bitmap has loaded.
                using (var image = new FileImageSourceHandler().LoadImageAsync(Element.ImageSource, Context, new CancellationToken()).Result)
                {
                    int padding = 0;
                    if (button.ImagePadding > 0)
                        padding = MainActivity.GetAdjustedValueFromDensityDpi(button.ImagePadding).ToInt32();
                    imageButton.SetPadding(padding, padding, padding, padding);

                    // FitXy stretches the image to the button only above a HeightRequest of 40; at
                    // 40 or less, the current scale type stays as it is.
                    if (button.HeightRequest > 40)
                        imageButton.SetScaleType(ImageView.ScaleType.FitXy);

                    imageButton.SetImageBitmap(image);
                }
            }
        }
    }
}
