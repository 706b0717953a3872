/*
 * A label that works as a tap toggle: each single tap flips HasFocus and then runs
 * FocusChangedCommand, while a separate public method runs ClearCommand with CommandParameter. All
 * four values are two-way bindable properties, so a bound view model sees HasFocus change as soon
 * as the label is tapped. The constructor wires the tap handler, so no setup call is needed.
 */
using IxdeTia.Extensions;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonLabel : Label
    {
        public static readonly BindableProperty ClearCommandProperty =
            BindableProperty.Create(nameof(ClearCommand), typeof(ICommand), typeof(MoonLabel), default(ICommand), BindingMode.TwoWay);

        public static readonly BindableProperty FocusChangedCommandProperty =
            BindableProperty.Create(nameof(FocusChangedCommand), typeof(ICommand), typeof(MoonLabel), default(ICommand), BindingMode.TwoWay);

        /// <summary>
        /// CommandParameter is passed only to ClearCommand; FocusChangedCommand always receives
        /// null.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MoonLabel), default(object), BindingMode.TwoWay);

        public static readonly BindableProperty HasFocusProperty =
            BindableProperty.Create(nameof(HasFocus), typeof(bool), typeof(MoonTextbox), false, BindingMode.TwoWay);

        public object CommandParameter
        {
            get => (object)GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public ICommand FocusChangedCommand
        {
            get => (ICommand)GetValue(FocusChangedCommandProperty);
            set => SetValue(FocusChangedCommandProperty, value);
        }

        public ICommand ClearCommand
        {
            get => (ICommand)GetValue(ClearCommandProperty);
            set => SetValue(ClearCommandProperty, value);
        }

        public bool HasFocus
        {
            get => (bool)GetValue(HasFocusProperty);
            set => SetValue(HasFocusProperty, value);
        }

        public MoonLabel()
        {
            Initialize();
        }

        public void Initialize()
        {
            // The fixed height of 38, with the text centred vertically, gives a tap area taller
            // than one line of text.
            this.HeightRequest = 38;
            this.VerticalTextAlignment = TextAlignment.Center;
            // Each call to Initialize adds another recognizer. With two attached, one tap runs the
            // toggle twice and HasFocus ends where it started.
            var tgr = new TapGestureRecognizer() { NumberOfTapsRequired = 1 };
            tgr.Tapped += TapGesture_Tapped;
            GestureRecognizers.Add(tgr);
        }

        void TapGesture_Tapped(object sender, EventArgs e)
        {
            InvokeFocusCommand();
        }

        public void InvokeFocusCommand()
        {
            // HasFocus is flipped before the command runs, so a command that reads the bound value
            // sees the new state. For example, false becomes true, then FocusChangedCommand
            // executes.
            HasFocus = !HasFocus;

            if (FocusChangedCommand.IsNotNull() && FocusChangedCommand.CanExecute(null))
            {
                FocusChangedCommand.Execute(null);
            }
        }

        public void InvokeClearCommand()
        {
            // Nothing happens when no command is bound or CanExecute(CommandParameter) returns
            // false. Nothing in this class calls this method, so a tap never clears.
            if (ClearCommand.IsNotNull() && ClearCommand.CanExecute(CommandParameter))
            {
                ClearCommand.Execute(CommandParameter);
            }
        }
    }
}
