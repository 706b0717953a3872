/*
 * A view with no drawing code of its own. It exposes a MoonboardSystem and an image source as
 * bindable properties, so both can be set through bindings or styles. Neither property has a
 * default value or a change callback.
 */
using IxdeTia.Moonboard;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonboardView : View
    {
        public static readonly BindableProperty MoonboardSystemProperty =
            BindableProperty.Create(nameof(MoonboardSystem), typeof(MoonboardSystem), typeof(MoonboardView));

        public static readonly BindableProperty MoonboardImageSourceProperty =
            BindableProperty.Create(nameof(MoonboardImageSource), typeof(string), typeof(MoonboardView));

        /// <summary>
        /// The source is kept as a plain string, not as an ImageSource.
        /// </summary>
        public string MoonboardImageSource
        {
            get => (string)GetValue(MoonboardImageSourceProperty);
            set => SetValue(MoonboardImageSourceProperty, value);
        }

        public MoonboardSystem MoonboardSystem
        {
            get => (MoonboardSystem)GetValue(MoonboardSystemProperty);
            set => SetValue(MoonboardSystemProperty, value);
        }
    }
}
