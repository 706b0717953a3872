/*
 * Date picker whose constructor applies the app's grey text colour and the platform's medium named
 * font size, and which carries a two-way bindable BorderColor defaulting to gray.
 */
using Xamarin.Forms;

namespace IxdeTia.UI
{
	public class MoonDatePicker : DatePicker
	{
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create("BorderColor", typeof(Color), typeof(MoonDatePicker),
                Color.Gray, BindingMode.TwoWay);

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public MoonDatePicker() : base()
        {
            this.TextColor = AppSettings.MoonGreyColor;
            this.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(MoonDatePicker));
        }
	}
}
