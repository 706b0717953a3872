/*
 * List cell that adds a bindable ContactView to the base cell's command and selection properties.
 */
using IxdeTia.DataViews;
using Xamarin.Forms;

namespace IxdeTia.UI
{
	public class MoonBoardContactViewCell : MoonBaseViewCell
	{
		/// <summary>
		/// One-way and null by default, so the cell shows nothing until a contact is bound.
		/// </summary>
		public static readonly BindableProperty MoonBoardContactProperty =
		BindableProperty.Create("MoonBoardContact", typeof(ContactView), typeof(MoonBoardContactViewCell), null, BindingMode.OneWay,
			null, null);

		public ContactView MoonBoardContact
		{
			get { return (ContactView)GetValue(MoonBoardContactProperty); }
			set { SetValue(MoonBoardContactProperty, value); }
		}
	}
}
