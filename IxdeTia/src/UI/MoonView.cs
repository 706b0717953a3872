/*
 * Content view with three bindable properties: a string ViewId and the FadeIn and FadeOut flags,
 * both false by default. The class only stores these values and has no behaviour of its own. It is
 * the base of the toast view.
 */
using Xamarin.Forms;

namespace IxdeTia.UI
{
	public class MoonView: ContentView
    {
        public static readonly BindableProperty ViewIdProperty = BindableProperty.Create ("ViewId", typeof(string), typeof(MoonView), null, BindingMode.OneWay, 
																						  null, null);

		public static readonly BindableProperty FadeOutProperty = BindableProperty.Create("FadeOut", typeof(bool), typeof(MoonView), false, BindingMode.OneWay,
																						  null, null);

		public static readonly BindableProperty FadeInProperty = BindableProperty.Create("FadeIn", typeof(bool), typeof(MoonView), false, BindingMode.OneWay,
																						  null, null);


		public bool FadeOut
		{
			get { return (bool)GetValue(FadeOutProperty); }
			set	{ SetValue(FadeOutProperty, value); }
		}

		public bool FadeIn
		{
			get { return (bool)GetValue(FadeInProperty); }
			set { SetValue(FadeInProperty, value); }
		}		

		public string ViewId
		{
			get { return (string)GetValue (ViewIdProperty); }
			set { SetValue (ViewIdProperty, value); }
		}
	}
}
