/*
 * Holds the state of a two-thumb range control as bindable properties and draws nothing itself. It
 * carries the left and right values inside minimum and maximum bounds, plus notch height, an
 * optional right thumb and a list of string labels. The three public On... methods are not called
 * inside the class. Calling them either passes the slider to a bound command or raises a static
 * event, so listeners can read the values from it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonRangeSlider : View
    {
        /// <summary>
        /// Static, so one subscriber hears from every slider instance and must use the sender to
        /// tell them apart; handlers stay referenced until removed.
        /// </summary>
        public static event EventHandler ValueChanged;

        /// <summary>
        /// No default is given, so LeftValue starts at 0, as RightValue does.
        /// </summary>
        public static readonly BindableProperty LeftValueProperty =
            BindableProperty.Create(nameof(LeftValue), typeof(float), typeof(MoonRangeSlider));

        public float LeftValue
        {
            get => (float)GetValue(LeftValueProperty);
            set => SetValue(LeftValueProperty, value);
        }

        public static readonly BindableProperty RightValueProperty =
            BindableProperty.Create(nameof(RightValue), typeof(float), typeof(MoonRangeSlider));

        public float RightValue
        {
            get => (float)GetValue(RightValueProperty);
            set => SetValue(RightValueProperty, value);
        }

        /// <summary>
        /// Nothing here keeps MinValue below MaxValue or LeftValue at or under RightValue.
        /// </summary>
        public static readonly BindableProperty MaxValueProperty =
            BindableProperty.Create(nameof(MaxValue), typeof(float), typeof(MoonRangeSlider), 1f);

        public float MaxValue
        {
            get => (float)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public static readonly BindableProperty MinValueProperty =
            BindableProperty.Create(nameof(MinValue), typeof(float), typeof(MoonRangeSlider), 0f);

        public float MinValue
        {
            get => (float)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public static readonly BindableProperty NotchHeightProperty =
            BindableProperty.Create(nameof(NotchHeight), typeof(float), typeof(MoonRangeSlider), 5f);

        public float NotchHeight
        {
            get => (float)GetValue(NotchHeightProperty);
            set => SetValue(NotchHeightProperty, value);
        }

        public static readonly BindableProperty HasRightSliderButtonProperty =
            BindableProperty.Create(nameof(HasRightSliderButton), typeof(bool), typeof(MoonRangeSlider), true);

        public bool HasRightSliderButton
        {
            get => (bool)GetValue(HasRightSliderButtonProperty);
            set => SetValue(HasRightSliderButtonProperty, value);
        }

        public static readonly BindableProperty ValuesProperty =
            BindableProperty.Create(nameof(Values), typeof(List<string>), typeof(MoonRangeSlider));

        public List<string> Values
        {
            get => (List<string>)GetValue(ValuesProperty);
            set => SetValue(ValuesProperty, value);
        }

        public static readonly BindableProperty RangeCommandProperty =
            BindableProperty.Create(nameof(RangeCommand), typeof(ICommand), typeof(MoonRangeSlider));

        public ICommand RangeCommand
        {
            get => (ICommand)GetValue(RangeCommandProperty);
            set => SetValue(RangeCommandProperty, value);
        }

        public void OnRangeChanged()
        {
            // A null command is skipped; CanExecute is not consulted before Execute.
            if (RangeCommand is ICommand command)
                command.Execute(this);
        }

        public static readonly BindableProperty RangeChangingCommandProperty =
            BindableProperty.Create(nameof(RangeChangingCommand), typeof(ICommand), typeof(MoonRangeSlider));

        public ICommand RangeChangingCommand
        {
            get => (ICommand)GetValue(RangeChangingCommandProperty);
            set => SetValue(RangeChangingCommandProperty, value);
        }

        /// <summary>
        /// Works like OnRangeChanged but targets a separate command, so a binding can react to each
        /// notification on its own.
        /// </summary>
        public void OnRangeChanging()
        {
            if (RangeChangingCommand is ICommand command)
                command.Execute(this);
        }

        public void OnValueChanged()
        {
            // The event is raised only when both values are strictly positive. With LeftValue 0
            // (the default MinValue) and RightValue 0.5 nothing fires.
            if (LeftValue > 0 && RightValue > 0)
                ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
