/*
 * Provides a TimePicker that, from construction, uses the app's grey text colour and the
 * platform's medium font size, and carries a bindable BorderColor that defaults to gray.
 */
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonTimePicker : TimePicker
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(MoonTimePicker), Color.Gray, BindingMode.OneWay);

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public MoonTimePicker()
        {
            TextColor = AppSettings.MoonGreyColor;
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(MoonTimePicker));
        }
    }
}
