/*
 * A view with no drawing code of its own that holds a fill colour, a default colour and a hollow
 * flag as bindable properties. Whenever Hollow changes, it raises RGBPixelDidChangeHollow with the
 * new flag, so listeners can react without watching the property themselves.
 */
using System;
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class RGBPixelView : View
    {
        public static readonly BindableProperty FillColorProperty =
            BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(RGBPixelView), Color.Default);

        /// <summary>
        /// The default value is read from AppSettings once, when the static field is initialized.
        /// </summary>
        public static readonly BindableProperty DefaultColorProperty =
            BindableProperty.Create(nameof(DefaultColor), typeof(Color), typeof(RGBPixelView), AppSettings.MoonLightGreyColor);

        /// <summary>
        /// Xamarin.Forms calls the callback only when the stored value actually changes, so setting
        /// the same value raises no event.
        /// </summary>
        public static readonly BindableProperty HollowProperty =
            BindableProperty.Create(nameof(Hollow), typeof(bool), typeof(RGBPixelView), false, propertyChanged: OnHollowChanged);

        public event EventHandler<bool> RGBPixelDidChangeHollow;

        public Color FillColor
        {
            get => (Color)GetValue(FillColorProperty);
            set => SetValue(FillColorProperty, value);
        }

        public Color DefaultColor
        {
            get => (Color)GetValue(DefaultColorProperty);
            set => SetValue(DefaultColorProperty, value);
        }

        public bool Hollow
        {
            get => (bool)GetValue(HollowProperty);
            set => SetValue(HollowProperty, value);
        }

        public static void OnHollowChanged(BindableObject bo, object oldValue, object newValue)
        {
            var rgbPixelView = (RGBPixelView)bo;
            // Nothing happens when there are no subscribers. The sender is the view whose flag
            // changed.
            rgbPixelView.RGBPixelDidChangeHollow?.Invoke(rgbPixelView, newValue.ToBool());
        }
    }
}
