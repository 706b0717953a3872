/*
 * Base list cell that keeps a command, a selected flag and a selectable flag as bindable
 * properties, so XAML or code can bind them. Each tap flips the selected flag. The other cell
 * types here derive from it and add one bindable property for the item they show.
 */
using System.Windows.Input;
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonBaseViewCell : ViewCell
    {
		public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(MoonBaseViewCell), null, BindingMode.OneWay, 
                                                                                          null, OnCommandPropertyChanged);
		
		public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create("IsSelected", typeof (bool), typeof (MoonBaseViewCell), false, BindingMode.OneWay,
																							 null, null);

		public static readonly BindableProperty IsSelectableProperty = BindableProperty.Create("IsSelectable", typeof(bool), typeof(MoonBaseViewCell), true, BindingMode.OneWay,
                                                                                               null, null);

        /// <summary>
        /// Raises a change notification for "Command" only when the cell is a MoonMyListViewCell;
        /// for any other cell the cast gives null and nothing is raised.
        /// </summary>
        private static void OnCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var v = bindable as MoonMyListViewCell;

            if (v.IsNotNull())
                v.OnCommandChanged();
        }

        private void OnCommandChanged()
        {
            OnPropertyChanged("Command");
        }

		public ICommand Command 
		{
			get { return (ICommand) GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public bool IsSelectable
		{
			get { return (bool)GetValue(IsSelectableProperty); }
			set { SetValue(IsSelectableProperty, value); }
		}

		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		/// <summary>
		/// A second tap returns IsSelected to its earlier value. IsSelectable is not read here.
		/// </summary>
		protected override void OnTapped()
		{
			IsSelected = !IsSelected;
		}
	}
}
