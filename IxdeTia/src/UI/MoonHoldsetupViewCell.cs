/*
 * List cell for a bound HoldsetupView with a fixed row height.
 */
using IxdeTia.DataViews;
using Xamarin.Forms;

namespace IxdeTia.UI
{
	public class MoonHoldsetupViewCell : MoonBaseViewCell
	{
		public static readonly BindableProperty HoldsetupProperty =
		BindableProperty.Create("Holdsetup", typeof(HoldsetupView), typeof(MoonHoldsetupViewCell), null, BindingMode.OneWay,
			null, null);

		public HoldsetupView Holdsetup
		{
			get { return (HoldsetupView)GetValue(HoldsetupProperty); }
			set { SetValue(HoldsetupProperty, value); }
		}

		public MoonHoldsetupViewCell()
		{
			// Fixed at 70, unlike the bookmark cell, whose height depends on its data.
			Height = 70;
		}
	}
}
