/*
 * Builds a minutes-and-seconds editor from two MoonTextbox fields, a ':' label and decrease and
 * increase round buttons, and keeps a TimeSpan Time in step with their text. The buttons run
 * CreateTime in increase or decrease mode. A field that loses focus runs
 * TimeChangedCommandExecute, which copies both texts into MinutesValue and SecondsValue and calls
 * CreateTime to normalise them. CreateTime parses those two strings, builds Time, and writes the
 * padded forms back to the properties and the text fields. Writing Time from outside fills the
 * fields through TimeValueChanged.
 */
using IxdeTia.Extensions;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonTimeTextbox : StackLayout
    {
        #region Controls

        private MoonTextbox txtMinutes;
        private MoonTextbox txtSeconds;
        private MoonRoundButton btnIncrease;
        private MoonRoundButton btnDecrease;
        private Label lblSeperator;

        /// <summary>
        /// Serves both as the empty-field value and as the number format, which pads to at least
        /// two digits: 5 gives "05" and 125 stays "125".
        /// </summary>
        private const string DefaultTimeElementValue = "00";

        #endregion Controls

        #region DependencyProperties

        /// <summary>
        /// Each change calls TimeValueChanged, which rewrites both text fields.
        /// </summary>
        public static readonly BindableProperty TimeProperty =
            BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(MoonTimeTextbox), TimeSpan.Zero, BindingMode.OneWay, null, TimeValueChanged);

        public static readonly BindableProperty MinutesValueProperty =
            BindableProperty.Create(nameof(MinutesValue), typeof(string), typeof(MoonTimeTextbox), DefaultTimeElementValue, BindingMode.OneWay, null, MinutesValueChanged);

        /// <summary>
        /// This property has a default of 15 at the bottom; MarginChanged passes each new value to
        /// both fields and the separator label.
        /// </summary>
        public static readonly BindableProperty MarginProperty =
            BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(MoonTimeTextbox), new Thickness(0, 0, 0, 15), BindingMode.OneWay, null,
                MarginChanged);

        public static readonly BindableProperty SecondsValueProperty =
            BindableProperty.Create(nameof(SecondsValue), typeof(string), typeof(MoonTimeTextbox), DefaultTimeElementValue, BindingMode.OneWay, null,
                SecondsValueChanged);

        private Command timeIncreasedCommand;
        private Command timeDecreasedCommand;

        #region ValueProperties

        /// <summary>
        /// An empty new value is replaced by "00"; that second write raises the callback once more
        /// with "00", which writes the same value and stops.
        /// </summary>
        private static void SecondsValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as MoonTimeTextbox).SecondsValue = newValue.ToString().IsEmpty() ? DefaultTimeElementValue : newValue.ToString();
        }

        /// <summary>
        /// Same rule as SecondsValueChanged, applied to the minutes.
        /// </summary>
        private static void MinutesValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as MoonTimeTextbox).MinutesValue = newValue.ToString().IsEmpty() ? DefaultTimeElementValue : newValue.ToString();
        }

        /// <summary>
        /// Reads txtMinutes and txtSeconds, so it must not run before Initialize has created them;
        /// whole hours are folded back into minutes, as in CreateTime.
        /// </summary>
        private static void TimeValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            MoonTimeTextbox moonTimeTextBox = bindable as MoonTimeTextbox;
            // Example: a Time of 1:02:05 shows "62" minutes and "05" seconds.
            moonTimeTextBox.txtMinutes.Text = (moonTimeTextBox.Time.Hours * 60 + moonTimeTextBox.Time.Minutes).ToString(DefaultTimeElementValue);
            moonTimeTextBox.txtSeconds.Text = moonTimeTextBox.Time.Seconds.ToString(DefaultTimeElementValue);

            // The fields' new text is copied into the string properties that CreateTime parses.
            moonTimeTextBox.MinutesValue = moonTimeTextBox.txtMinutes.Text;
            moonTimeTextBox.SecondsValue = moonTimeTextBox.txtSeconds.Text;
        }

        private static void MarginChanged(BindableObject bindable, object oldValue, object newValue)
        {
            MoonTimeTextbox moonTimeTextBox = bindable as MoonTimeTextbox;
            // The minutes field's margin is the single value copied to the seconds field and the
            // label.
            moonTimeTextBox.txtMinutes.Margin = (Thickness)newValue;
            moonTimeTextBox.txtSeconds.Margin = moonTimeTextBox.txtMinutes.Margin;

            moonTimeTextBox.lblSeperator.Margin = moonTimeTextBox.txtMinutes.Margin;
        }

        public Thickness Margin
        {
            get { return (Thickness)GetValue(MarginProperty); }
            set { SetValue(MarginProperty, value); }
        }

        public string MinutesValue
        {
            get { return (string)GetValue(MinutesValueProperty); }
            set { SetValue(MinutesValueProperty, value); }
        }

        public string SecondsValue
        {
            get { return (string)GetValue(SecondsValueProperty); }
            set { SetValue(SecondsValueProperty, value); }
        }

        public TimeSpan Time
        {
            get { return (TimeSpan)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        #endregion ValueProperties

        private void TimeIncreasedCommandExecute()
        {
            CreateTime();
        }

        private void TimeDecreasedCommandExecute()
        {
            // Decrease mode: no increment, with decreaseByOne set.
            CreateTime(false, true);
        }

        /// <summary>
        /// Runs through each field's TextChangedCommand, which MoonTextbox invokes when the field
        /// loses focus; CreateTime(false) then neither adds nor borrows and only normalises the
        /// typed values.
        /// </summary>
        private void TimeChangedCommandExecute()
        {
            MinutesValue = txtMinutes.Text;
            SecondsValue = txtSeconds.Text;
            CreateTime(false);
        }

        /// <summary>
        /// Created on first read and cached, so Initialize and any later reader get the same
        /// Command.
        /// </summary>
        public ICommand TimeIncreasedCommand
        {
            get
            {
                if (timeIncreasedCommand.IsNull())
                {
                    timeIncreasedCommand = new Command(TimeIncreasedCommandExecute);
                }
                return timeIncreasedCommand;
            }
        }

        public ICommand TimeDecreasedCommand
        {
            get
            {
                if (timeDecreasedCommand.IsNull())
                {
                    timeDecreasedCommand = new Command(TimeDecreasedCommandExecute);
                }
                return timeDecreasedCommand;
            }
        }

        #endregion DependencyProperties

        public MoonTimeTextbox()
        {
            Initialize();
        }

        private void Initialize()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.Center;
            Spacing = 5;

            // The style lookups here need Application.Current and these resource keys to exist
            // when the control is built.
            var textBoxStyle = Application.Current.Resources["Timer.TimeTextbox"] as Style;

            // Both fields start from the property defaults, "00", because Initialize runs inside
            // the constructor before any binding.
            txtSeconds = new MoonTextbox()
            {
                Style = textBoxStyle,
                Text = SecondsValue,
                TextChangedCommand = new Command(TimeChangedCommandExecute)
            };

            txtMinutes = new MoonTextbox()
            {
                Style = textBoxStyle,
                Text = MinutesValue,
                TextChangedCommand = new Command(TimeChangedCommandExecute)
            };

            // The label takes this control's Margin default (bottom 15), while the two fields keep
            // their own margin until Margin is written.
            lblSeperator = new Label()
            {
                Text = ":",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)Application.Current.Resources["Timer.ControlLabel"],
                Margin = Margin
            };

            btnIncrease = new MoonRoundButton()
            {
                ImageSource = "add.png",
                Style = (Style)Application.Current.Resources["Timer.ControlButton"],
                Margin = new Thickness(10, 0, 0, 0),
                Command = TimeIncreasedCommand,
                VerticalOptions = LayoutOptions.Center
            };

            btnDecrease = new MoonRoundButton()
            {
                ImageSource = "minus.png",
                Style = (Style)Application.Current.Resources["Timer.ControlButton"],
                Margin = new Thickness(0, 0, 10, 0),
                Command = TimeDecreasedCommand,
                VerticalOptions = LayoutOptions.Center
            };

            // The requested width adds the four controls' widths, five spacings and the buttons'
            // side margins (10 each), so the styles must be applied first, as the initializers
            // above do.
            WidthRequest =
                txtMinutes.WidthRequest +
                txtSeconds.WidthRequest +
                btnDecrease.WidthRequest +
                btnIncrease.WidthRequest + Spacing * 5 + btnIncrease.Margin.HorizontalThickness +
                btnDecrease.Margin.HorizontalThickness;

            // Left-to-right order: decrease, minutes, ':', seconds, increase.
            Children.Add(btnDecrease);
            Children.Add(txtMinutes);
            Children.Add(lblSeperator);
            Children.Add(txtSeconds);
            Children.Add(btnIncrease);
        }

        /// <summary>
        /// Parses the string properties, not the text fields, so callers must copy the text into
        /// them first, as TimeChangedCommandExecute does.
        /// </summary>
        private void CreateTime(bool incrementByOne = true, bool decreaseByOne = false)
        {
            var seconds = SecondsValue.ToInt32();
            var minutes = MinutesValue.ToInt32();

            // A decrease from 00:00 returns before anything is written.
            if (seconds == 0 && minutes == 0 && decreaseByOne)
            {
                return;
            }

            // Decided before seconds changes: a decrease from zero seconds takes from the minutes
            // instead.
            var borrowMinute = seconds == 0 && decreaseByOne;
            // An increase adds one, so 01:59 becomes 120 seconds and shows as 02:00; a decrease
            // passes the seconds through ToZeroIfLess; the normalising call leaves them as they
            // are.
            seconds = incrementByOne ? seconds + 1 : decreaseByOne ? seconds.ToZeroIfLess() : seconds;
            if (borrowMinute)
            {
                minutes = minutes.ToZeroIfLess();

                // One minute is taken and shown as 59 seconds.
                seconds = 59;
            }

            // Setting Time fires TimeValueChanged, which already writes the fields, but only when
            // the value differs; the writes below cover an unchanged Time, such as "5" typed where
            // "05" stood.
            Time = ConvertValuesToTimeSpan(minutes, seconds);

            MinutesValue = (Time.Hours * 60 + Time.Minutes).ToString(DefaultTimeElementValue);
            SecondsValue = Time.Seconds.ToString(DefaultTimeElementValue);

            txtMinutes.Text = MinutesValue;
            txtSeconds.Text = SecondsValue;
        }

        private TimeSpan ConvertValuesToTimeSpan(int minutes, int seconds)
        {
            // TimeSpan folds overflow: minutes 1 and seconds 75 give 135 seconds, which CreateTime
            // shows as "02" and "15".
            return TimeSpan.FromSeconds((minutes * 60) + seconds);
        }
    }
}
