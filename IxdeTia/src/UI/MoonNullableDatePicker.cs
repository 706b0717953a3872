/*
 * A date picker whose Date can be null, with its own versions of Date, DateProperty and
 * DateSelected hiding the base ones. Every value written to Date is cut to its date part and kept
 * between MinimumDate and MaximumDate before it is stored. Each stored change raises the new
 * DateSelected event. InvokeClearCommand clears the date and then runs an optional bound
 * ClearCommand.
 */
using System;
using System.Windows.Input;
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonNullableDatePicker : DatePicker
    {
		public static readonly BindableProperty ClearCommandProperty =
			BindableProperty.Create("ClearCommand", typeof(ICommand), typeof(MoonTextbox), null, BindingMode.OneWay);

        public static readonly BindableProperty BorderColorProperty =
			BindableProperty.Create("BorderColor", typeof(Color), typeof(MoonNullableDatePicker), Color.Gray, BindingMode.OneWay);
        
        /// <summary>
        /// Two-way, so a cleared date flows back to a bound model. These members are declared with
        /// new, so code that holds the control as a DatePicker reaches the base members, not these.
        /// </summary>
        public new static readonly BindableProperty DateProperty = 
			BindableProperty.Create("Date", typeof(DateTime?), typeof(MoonNullableDatePicker), null, BindingMode.TwoWay, coerceValue: CoerceDate, propertyChanged: DatePropertyChanged);

        public new event EventHandler<DateChangedEventArgs> DateSelected;

        /// <summary>
        /// Null passes through unchanged. Otherwise the time is dropped and the date is kept in
        /// range: a value at 15:30 becomes midnight of that day, and a day after MaximumDate
        /// becomes MaximumDate. The maximum is checked before the minimum, so if the two bounds
        /// crossed, the result would be MinimumDate.
        /// </summary>
        private static object CoerceDate(BindableObject bindable, object value)
		{
			MoonNullableDatePicker picker = (MoonNullableDatePicker)bindable;
			if (value != null)
			{
				DateTime val = ((DateTime)value).Date;
				if (val > picker.MaximumDate)
				{
					val = picker.MaximumDate;
				}
				if (val < picker.MinimumDate)
				{
					val = picker.MinimumDate;
				}
				return val;
			}
			return null;
		}

		private static void DatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			MoonNullableDatePicker picker = (MoonNullableDatePicker)bindable;
			// A null on either side reaches subscribers as default(DateTime), so handlers cannot
			// tell a cleared date from DateTime.MinValue by the arguments alone.
			picker.DateSelected?.Invoke(picker, new DateChangedEventArgs(((DateTime?)oldValue).GetValueOrDefault(), ((DateTime?)newValue).GetValueOrDefault()));
        }

        public new DateTime? Date
		{
            get
            {
                return (DateTime?)GetValue(DateProperty);
            }
			set { SetValue(DateProperty, value); }
		}

		public ICommand ClearCommand
		{
			get => (ICommand)GetValue(ClearCommandProperty);
			set => SetValue(ClearCommandProperty, value);
		}

        public Color BorderColor
		{
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}

        public void InvokeClearCommand()
		{
			// Clearing first raises DateSelected before the command runs, but if Date was already
			// null, no change event fires. The command then runs only when it is set and
			// CanExecute(null) returns true.
			Date = null;
			if (ClearCommand.IsNotNull() && ClearCommand.CanExecute(null))
			{
                ClearCommand.Execute(null);
			}
		}

        public MoonNullableDatePicker()
        {
            TextColor = AppSettings.MoonGreyColor;
        }
    }
}
