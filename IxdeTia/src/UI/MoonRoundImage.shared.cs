/*
 * Declares an Image subclass that adds three bindable properties: an int ImagePadding (default 0),
 * a BorderColor (default gray) and a double BorderWidth (default 2). The class draws nothing with
 * them itself.
 */
using Xamarin.Forms;

namespace IxdeTia.UI
{
	public class MoonRoundImage : Image
	{
		public static readonly BindableProperty ImagePaddingProperty =
			BindableProperty.Create(nameof(ImagePadding), typeof(int), typeof(MoonRoundImage), 0);

		public int ImagePadding
		{
			get { return (int) GetValue(ImagePaddingProperty); }
			set { SetValue(ImagePaddingProperty, value); }
		}

		public static readonly BindableProperty BorderColorProperty =
			BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(MoonRoundImage), Color.Gray);
		
		public Color BorderColor
		{
			get { return (Color) GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}

		/// <summary>
		/// Border width is a double, but ImagePadding is an int, so padding cannot take fractional
		/// values.
		/// </summary>
		public static readonly BindableProperty BorderWidthProperty =
			BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(MoonRoundImage), 2d);
		
		public double BorderWidth
		{
			get { return (double) GetValue(BorderWidthProperty); }
			set { SetValue(BorderWidthProperty, value); }
		}
	}
}
