/*
 * Shows a dialog picker for a month and a year. Its two columns hold the current culture's month
 * names and the last forty years, newest first. Setting SelectedDate moves the picker's selection
 * to that month and year. Pressing OK turns the selection back into the first day of that month,
 * which re-enters the change callback. Cancel only closes the dialog. Initialize must run before
 * ItemsSource is assigned, because it creates the Date collection.
 */
using IxdeTia.Extensions;
using Syncfusion.SfPicker.XForms;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonYearMonthPicker : SfPicker
    {
        public static readonly BindableProperty SelectedDateProperty =
            BindableProperty.Create(
                nameof(SelectedDate),
                typeof(System.DateTime?),
                typeof(MoonYearMonthPicker),
                defaultValue: null,
                propertyChanged: SelectedDateChanged);

        internal ObservableCollection<object> Month { get; set; }

        internal ObservableCollection<object> Year { get; set; }

        public ObservableCollection<object> Date { get; set; }

        public ObservableCollection<string> Headers { get; set; }

        public System.DateTime? SelectedDate
        {
            get => (System.DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public static void SelectedDateChanged(BindableObject bo, object oldValue, object newValue)
        {
            var pkr = (MoonYearMonthPicker)bo;
            // A null value leaves the current selection as it was, and the day part of a date is
            // dropped. For example, 15 March 2021 under an English culture becomes {"March",
            // "2021"}.
            if (newValue.IsNotNull())
            {
                var date = (System.DateTime)newValue;
                // GetMonthName is the same source used to fill the month column, so the text
                // matches an item there.
                var formattedDate = new ObservableCollection<object>
                {
                    CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(date.Month),
                    date.Year.ToString()
                };
                pkr.SelectedItem = formattedDate;
            }
        }

        public MoonYearMonthPicker()
        {
            Initialize();

            // Date is only created inside Initialize, so this assignment must come after it.
            ItemsSource = Date;
        }

        private Grid GetFooterView()
        {
            var grid = new Grid
            {
                Padding = new Thickness(5),
                ColumnSpacing = 5,
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition() { Width = GridLength.Star },
                    new ColumnDefinition() { Width = GridLength.Star },
                }
            };

            var okBtn = new MoonButton
            {
                HeightRequest = 44,
                Text = "OK",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = AppSettings.MoonLightGreyColor,
                TextColor = AppSettings.MoonGreyColor
            };
            okBtn.Clicked += OkBtn_Clicked;
            var cancelBtn = new MoonButton
            {
                HeightRequest = 44, 
                Text = "CANCEL",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = AppSettings.MoonLightGreyColor,
                TextColor = AppSettings.MoonGreyColor
            };
            cancelBtn.Clicked += CancelBtn_Clicked;

            grid.Children.Add(okBtn);
            grid.Children.Add(cancelBtn);

            // OK sits in the right column and Cancel in the left, regardless of the order in which
            // they were added.
            Grid.SetColumn(okBtn, 1);
            Grid.SetColumn(cancelBtn, 0);    
            return grid;
        }

        private void CancelBtn_Clicked(object sender, System.EventArgs e)
        {
            IsOpen = false;
        }

        private void OkBtn_Clicked(object sender, System.EventArgs e)
        {
            if (SelectedItem is System.Collections.IList items)
            {
                // MonthNames is zero-based and has a trailing empty entry. "March" gives index 2,
                // so the month is 2 + 1 = 3.
                var monthIndex = System.Array.IndexOf(CultureInfo.CurrentCulture.DateTimeFormat.MonthNames, items[0].ToString());
                SelectedDate = new System.DateTime(int.Parse(items[1].ToString()), monthIndex + 1, 1);
            }
            else
            {
                // With no list selection, the date falls back to January 1 of the first year
                // entry, which is the current year.
                SelectedDate = new System.DateTime(Year[0].ToInt32(), 1, 1);
            }
          
            IsOpen = false;
        }

        private void Initialize()
        {
            BackgroundColor = AppSettings.MoonPaleGreyColor;
            ColumnHeaderTextColor = AppSettings.MoonGreyColor;
            HeaderBackgroundColor = AppSettings.MoonOrangeColor;
            HeaderTextColor = Color.White;
            SelectedItemTextColor = AppSettings.MoonGreyColor;
            UnSelectedItemTextColor = AppSettings.MoonGreyColor;
            FooterView = GetFooterView();
            ShowHeader = true;
            ShowFooter = true;
            ShowColumnHeader = true;
            ColumnHeaderHeight = 40;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;
            PickerMode = Syncfusion.SfPicker.XForms.PickerMode.Dialog;
            PickerWidth = 280;
            PickerHeight = 300;
            HeaderText = "DATE COMPLETED";
            FooterHeight = 50;

            Headers = new ObservableCollection<string>() { "Month", "Year" };
            ColumnHeaderText = Headers;

            Date = new ObservableCollection<object>();
            Month = new ObservableCollection<object>();
            Year = new ObservableCollection<object>();

            // i runs from 1 to 12, which gives the twelve month names in calendar order.
            for (var i = 1; i < 13; i++)
            {
                Month.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i));
            }

            // This adds forty year strings, from the current year down to 39 years earlier.
            for (var i = System.DateTime.Now.Year; i > System.DateTime.Now.Year - 40; i--)
            {
                Year.Add(i.ToString());
            }

            // Column order matters: OkBtn_Clicked reads items[0] as the month and items[1] as the
            // year.
            Date.Add(Month);
            Date.Add(Year);
        }
    }
}
