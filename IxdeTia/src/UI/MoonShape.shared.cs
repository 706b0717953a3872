/*
 * Defines a plain View with a Color (default AppSettings.MoonOrangeColor) and an int Size; every
 * change to Size is copied into HeightRequest, so the requested height follows Size.
 */
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
	public class MoonShape : View
	{
		public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color),
			typeof(Color),
			typeof(MoonShape), AppSettings.MoonOrangeColor);

		public int Size
		{
			get { return (int) GetValue(SizeProperty); }
			set { SetValue(SizeProperty, value); }
		}

		public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size),
			typeof(int),
			typeof(MoonShape), 1,
			propertyChanged: ShapeSizeChanged);

		/// <summary>
		/// Runs only when Size actually changes; newValue passes through ToInt32 first, so Size = 4
		/// requests height 4.
		/// </summary>
		private static void ShapeSizeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			(bindable as MoonShape).HeightRequest = newValue.ToInt32();
		}

		public Color Color
		{
			get { return (Color) GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

		public MoonShape()
		{
			// Matches the Size default of 1, because the change callback does not fire for a
			// default value.
			HeightRequest = 1;
		}
	}
}
