/*
 * Horizontal stepper made of a numeric text box limited to two characters, placed between a minus
 * and a plus round button. Value is the single store. Its change callback clamps it to MinValue
 * and, when MaxValue is positive, to MaxValue, then writes the result both to the text box and
 * back to Value. The buttons step Value by one through lazily created commands, and each text
 * change in the box is parsed back into Value. The property callbacks dereference txtBox, which is
 * created in Initialize, so Initialize has to run before any property changes; the constructor
 * does nothing but call it.
 */
using Xamarin.Forms;
using IxdeTia.Extensions;
using System.Windows.Input;

namespace IxdeTia.UI
{
    /// <summary>
    /// Moon increment textbox for customising sessions
    /// </summary>
    public class MoonIncrementTextbox : StackLayout
    {
        #region Fields

        /// <summary>
        /// The text box.
        /// </summary>
        MoonTextbox txtBox;

        /// <summary>
        /// The button increase.
        /// </summary>
        MoonRoundButton btnIncrease;

        /// <summary>
        /// The button decrease.
        /// </summary>
        MoonRoundButton btnDecrease;

        /// <summary>
        /// The value increased command.
        /// </summary>
        Command valueIncreasedCommand;

        /// <summary>
        /// The value decreased command.
        /// </summary>
        Command valueDecreasedCommand;

        #endregion

        #region Bindable properties

        /// <summary>
        /// The MinValue property.
        /// </summary>
        public static readonly BindableProperty MinValueProperty =
            BindableProperty.Create("MinValue", typeof(int), typeof(MoonIncrementTextbox),
                                    0, BindingMode.TwoWay, propertyChanged: MinValueChanged);

        static void MinValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Changing MinValue raises Value to the new minimum only when the current value is
            // below it; an in-range value is kept.
            var increment = bindable as MoonIncrementTextbox;
            // A null minimum counts as 0. The assignment below goes through ValueChanged, which
            // also applies MaxValue; for example, with MinValue set to 5 and Value at 3, Value
            // becomes 5 and the text shows "5".
            var minValue = newValue.IsNull() ? 0 : newValue.ToInt32();
            if (increment.Value < minValue)
            {
                increment.Value = minValue;
            }
            // Text is written from the resulting Value.
            increment.txtBox.Text = increment.Value.ToString();
        }


        /// <summary>
        /// The MaxValue property.
        /// </summary>
        public static readonly BindableProperty MaxValueProperty =
            BindableProperty.Create("MaxValue", typeof(int), typeof(MoonIncrementTextbox),
                                    0, BindingMode.TwoWay);


        /// <summary>
        /// The Value property.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create("Value", typeof(int), typeof(MoonIncrementTextbox),
                                    0, BindingMode.TwoWay, propertyChanged: ValueChanged);

        static void ValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var increment = bindable as MoonIncrementTextbox;

            var value = 0;
            // A null value becomes 0 without any clamping.
            if (newValue.IsNotNull())
            {
                value = newValue.ToInt32();
                if (value < increment.MinValue)
                {
                    value = increment.MinValue;
                }

                // A MaxValue of 0 or less means there is no upper bound. For example, with
                // MinValue 1, MaxValue 10 and an incoming value of 15, the result is 10, so the
                // text becomes "10".
                if (increment.MaxValue > 0 && value > increment.MaxValue)
                {
                    value = increment.MaxValue;
                }

            }
            increment.txtBox.Text = value.ToString();
            // When clamping changed the number, this set raises the callback once more with the
            // in-range value. That second pass writes the same text and stops, because setting an
            // equal value raises no further change.
            increment.Value = value;

        }


        /// <summary>
        /// The Margin property.
        /// </summary>
        public static readonly BindableProperty MarginProperty =
            BindableProperty.Create("Margin", typeof(Thickness), typeof(MoonTimeTextbox),
                                    new Thickness(0, 0, 0, 0), BindingMode.TwoWay, propertyChanged: MarginChanged);

        static void MarginChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var increment = bindable as MoonIncrementTextbox;
            // Only the inner text box gets this margin; the buttons keep their own.
            increment.txtBox.Margin = (Thickness)newValue;
        }

        /// <summary>
        /// The InputBackgroundColor property
        /// </summary>
        public static readonly BindableProperty InputBackgroundColorProperty =
            BindableProperty.Create("InputBackgroundColor", typeof(Color), typeof(MoonTimeTextbox),
                                    Color.White, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
                                        {
                                            var txtBox = bindable as MoonIncrementTextbox;
                                            // Only the inner text box is recoloured; the control's
                                            // own background is left alone.
                                            txtBox.txtBox.BackgroundColor = (Color)newValue;

                                        });

        /// <summary>
        /// The InputBackgroundColor.
        /// </summary>
        public Color InputBackgroundColor
        {
            get { return (Color)GetValue(InputBackgroundColorProperty); }
            set { SetValue(InputBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The Margin.
        /// </summary>
        public Thickness Margin
        {
            get { return (Thickness)GetValue(MarginProperty); }
            set { SetValue(MarginProperty, value); }
        }


        /// <summary>
        /// The MinValue.
        /// </summary>
        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// The MaxValue.
        /// </summary>
        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// The Value.
        /// </summary>
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The ValueIncreasedCommand.
        /// </summary>
        /// <returns>The increased command execute.</returns>
        void ValueIncreasedCommandExecute()
        {
            // The increment passes through ValueChanged, so at the upper bound it is clamped back.
            // For example, with MaxValue 10 and Value 10, Value is set to 11 and returns to 10.
            this.Value += 1;

            this.txtBox.Text = string.Format("{0}", Value);
        }

        /// <summary>
        /// The ValueDecreasedCommand.
        /// </summary>
        /// <returns>The decreased command execute.</returns>
        void ValueDecreasedCommandExecute()
        {
            // ValueChanged already floors the value at MinValue. The checks below also stop a
            // decrement from going below 0 when MinValue is negative. For example, with MinValue
            // -5 and Value 0, Value drops to -1, is allowed by the callback, and is then reset
            // here to 0.
            this.Value -= 1;

            if (this.MinValue > 0 && this.Value < this.MinValue)
            {
                this.Value = this.MinValue;
            }
            else if (this.Value < 0)
            {
                this.Value = 0;
            }

            this.txtBox.Text = string.Format("{0}", this.Value);
        }
        

        /// <summary>
        /// Gets the ValueIncreasedCommand.
        /// </summary>
        /// <value>The increased command.</value>
        public ICommand ValueIncreasedCommand
        {
            get
            {
                // The command is created on first read and cached, so the button created in
                // Initialize and any later caller share the same instance.
                if (this.valueIncreasedCommand.IsNull())
                {
                    this.valueIncreasedCommand = new Xamarin.Forms.Command(ValueIncreasedCommandExecute);
                }

                return this.valueIncreasedCommand;
            }
        }

        /// <summary>
        /// Gets the ValueDecreasedCommand.
        /// </summary>
        /// <value>The decreased command.</value>
        public ICommand ValueDecreasedCommand
        {
            get
            {
                if (this.valueDecreasedCommand.IsNull())
                {
                    this.valueDecreasedCommand = new Xamarin.Forms.Command(ValueDecreasedCommandExecute
                                                                          );
                }
                return this.valueDecreasedCommand;
            }
        }
        #endregion
        

        /// <summary>
        /// Initializes a new instance of the <see cref="T:IxdeTia.UI.MoonIncrementTextbox"/> class.
        /// </summary>
        public MoonIncrementTextbox()
            : base()
        {

            this.Initialize();
        }


        /// <summary>
        /// The ValueTextChandedCommand
        /// </summary>
        /// <returns>The text changed command execute.</returns>
        void ValueChangedCommandExecute()
        {
            // Each text change is parsed with the ToInt32 extension and assigned to Value. The
            // Value callback then clamps the number and writes it back to the box; for example,
            // with MaxValue 10, typing "25" leaves Value at 10 and the text at "10".
            this.Value = this.txtBox.Text.ToInt32();
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        void Initialize()
        {

            this.Orientation = StackOrientation.Horizontal;
            this.HorizontalOptions = LayoutOptions.Center;
            this.Spacing = 5;

            // The text box and both buttons take their styles from application resources, so
            // Application.Current must hold these keys before the control is constructed.
            var timerTextboxStyle = (Style)Xamarin.Forms.Application.Current.Resources["Timer.TimeTextbox"];


            // The initial text comes from Value, which is still its default of 0 here, and Margin
            // reads this control's own Margin property, which defaults to zero. MaxLength 2 limits
            // typed input to two digits.
            this.txtBox = new MoonTextbox()
            {
                Style = timerTextboxStyle,
                Text = Value.ToString(),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = Margin,
                Keyboard = Keyboard.Numeric,
                MaxLength = 2,
                TextChangedCommand = new Command(ValueChangedCommandExecute)
            };
            
            this.btnIncrease = new MoonRoundButton()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["Timer.ControlButton"],
                Margin = new Thickness(10, 0, 0, 0),
                ImageSource = "add.png",
                Command = ValueIncreasedCommand,
                VerticalOptions = LayoutOptions.Center
            };


            this.btnDecrease =  new MoonRoundButton()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["Timer.ControlButton"],
                Margin = new Thickness(0, 0, 10, 0),
                ImageSource = "minus.png",
                Command = ValueDecreasedCommand,
                VerticalOptions = LayoutOptions.Center
            };



            // The total width adds the three children's WidthRequest values, three spacings and
            // both buttons' horizontal margins. For example, a 60-wide box with two 40-wide
            // buttons gives 60 + 40 + 40 + 15 + 10 + 10 = 175. A WidthRequest that was never set
            // counts as -1.
            this.WidthRequest = this.txtBox.WidthRequest + this.btnDecrease.WidthRequest + this.btnIncrease.WidthRequest +
                this.Spacing * 3 + this.btnIncrease.Margin.HorizontalThickness + this.btnDecrease.Margin.HorizontalThickness;

            // The order of these three calls places the minus button on the left, the text box in
            // the middle and the plus button on the right.
            this.Children.Add(this.btnDecrease);
            this.Children.Add(this.txtBox);
            this.Children.Add(this.btnIncrease);

        }
    }
}
