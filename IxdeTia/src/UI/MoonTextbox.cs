/*
 * Extends the Xamarin.Forms Entry with bindable settings for length limits, letter case, trimming,
 * a default value and commands, and adds a red-background invalid state. Typing runs the
 * TextChanged handler set up in the constructor. That handler may rewrite Text (default value,
 * case, cut to MaxLength) and clears the red state once the text is long enough. Validate checks
 * the text against MinLength and MaxLength and passes the result to PerformValidation, which swaps
 * the background and writes IsValid; writing IsValid calls Validate again through
 * OnIsValidChanged. Leaving the box runs TextChangedCommand and then FocusChangedCommand.
 */
using IxdeTia.Extensions;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonTextbox : Entry
    {
        /// <summary>
        /// Background colour captured when the box first turns red, so ResetBackgroundColor can put
        /// it back.
        /// </summary>
        private Color oldBackgroundColor;
        /// <summary>
        /// True while the red invalid look is applied; it is kept apart from IsValid and lets
        /// PerformValidation capture the colour only on the first invalid call.
        /// </summary>
        private bool inValid;

        #region DependencyProperties

        public static readonly BindableProperty ClearCommandProperty =
            BindableProperty.Create(nameof(ClearCommand), typeof(ICommand), typeof(MoonTextbox), null, BindingMode.OneWay);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(MoonTextbox), Color.Gray, BindingMode.OneWay);

        /// <summary>
        /// Upper bound used both by Validate and by the truncation in the TextChanged handler;
        /// default 250.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(MoonTextbox), 250, BindingMode.OneWay);

        /// <summary>
        /// Lower bound in Validate, and the length the TextChanged handler needs before it clears
        /// the red state; default 1.
        /// </summary>
        public static readonly BindableProperty MinLengthProperty =
            BindableProperty.Create(nameof(MinLength), typeof(int), typeof(MoonTextbox), 1, BindingMode.OneWay);

        public static readonly BindableProperty LowerCaseProperty =
            BindableProperty.Create(nameof(LowerCase), typeof(bool), typeof(MoonTextbox), false, BindingMode.OneWay);

        public static readonly BindableProperty UpperCaseProperty =
            BindableProperty.Create(nameof(UpperCase), typeof(bool), typeof(MoonTextbox), false, BindingMode.OneWay);

        public static readonly BindableProperty AutoTrimProperty =
            BindableProperty.Create(nameof(AutoTrim), typeof(bool), typeof(MoonTextbox), false, BindingMode.OneWay);

        public static readonly BindableProperty HasClearButtonProperty =
            BindableProperty.Create(nameof(HasClearButton), typeof(bool), typeof(MoonTextbox), true, BindingMode.OneWay);

        public static readonly BindableProperty SelectAllOnFocusProperty =
            BindableProperty.Create(nameof(SelectAllOnFocus), typeof(bool), typeof(MoonTextbox), false, BindingMode.OneWay);

        /// <summary>
        /// Writing this, whether from a binding or from PerformValidation, calls OnIsValidChanged,
        /// which re-runs Validate.
        /// </summary>
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(MoonTextbox), true, BindingMode.OneWay, null, OnIsValidChanged);

        public static readonly BindableProperty HasFocusProperty =
            BindableProperty.Create(nameof(HasFocus), typeof(bool), typeof(MoonTextbox), false, BindingMode.OneWay);

        /// <summary>
        /// Text that the TextChanged handler puts back whenever the box becomes empty.
        /// </summary>
        public static readonly BindableProperty DefaultValueProperty =
            BindableProperty.Create(nameof(DefaultValue), typeof(string), typeof(MoonTextbox), null, BindingMode.OneWay);

        public static readonly BindableProperty TextChangedCommandProperty =
           BindableProperty.Create(nameof(TextChangedCommand), typeof(ICommand), typeof(MoonTextbox), null, BindingMode.OneWay);

        public static readonly BindableProperty FocusChangedCommandProperty =
          BindableProperty.Create(nameof(FocusChangedCommand), typeof(ICommand), typeof(MoonTextbox), null, BindingMode.OneWay);

        public static readonly BindableProperty UnderscoreColorProperty =
            BindableProperty.Create(nameof(UnderscoreColor), typeof(Color), typeof(MoonTextbox), Color.Gray, BindingMode.OneWay);

        #endregion DependencyProperties

        #region ValueProperties

        public ICommand FocusChangedCommand
        {
            get { return (ICommand)GetValue(FocusChangedCommandProperty); }
            set { SetValue(FocusChangedCommandProperty, value); }
        }

        public ICommand TextChangedCommand
        {
            get { return (ICommand)GetValue(TextChangedCommandProperty); }
            set { SetValue(TextChangedCommandProperty, value); }
        }

        public ICommand ClearCommand
        {
            get { return (ICommand)GetValue(ClearCommandProperty); }
            set { SetValue(ClearCommandProperty, value); }
        }

        /// <summary>
        /// Validate writes IsValid from the text's own result, so any value written from outside is
        /// replaced by that result. The nested write ends the chain: Validate computes the same
        /// result again, and writing an equal value raises no further change.
        /// </summary>
        private static void OnIsValidChanged(BindableObject bindable, object oldValue, object newValue)
        {
            MoonTextbox txtBox = bindable as MoonTextbox;
            txtBox.Validate();
        }

        public Color UnderscoreColor
        {
            get { return (Color)GetValue(UnderscoreColorProperty); }
            set { SetValue(UnderscoreColorProperty, value); }
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        public bool HasFocus
        {
            get { return (bool)GetValue(HasFocusProperty); }
            set { SetValue(HasFocusProperty, value); }
        }

        public string DefaultValue
        {
            get { return (string)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

        public bool SelectAllOnFocus
        {
            get { return (bool)GetValue(SelectAllOnFocusProperty); }
            set { SetValue(SelectAllOnFocusProperty, value); }
        }

        public bool HasClearButton
        {
            get { return (bool)GetValue(HasClearButtonProperty); }
            set { SetValue(HasClearButtonProperty, value); }
        }

        public bool AutoTrim
        {
            get { return (bool)GetValue(AutoTrimProperty); }
            set { SetValue(AutoTrimProperty, value); }
        }

        public bool LowerCase
        {
            get { return (bool)GetValue(LowerCaseProperty); }
            set { SetValue(LowerCaseProperty, value); }
        }

        public bool UpperCase
        {
            get { return (bool)GetValue(UpperCaseProperty); }
            set { SetValue(UpperCaseProperty, value); }
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public int MinLength
        {
            get { return (int)GetValue(MinLengthProperty); }
            set { SetValue(MinLengthProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }
        #endregion ValueProperties

        public enum TextAlignment
        {
            Left,
            Center,
            Right
        }

        /// <summary>
        /// Returns false and turns the box red when the text is empty, only spaces, shorter than
        /// MinLength or longer than MaxLength; otherwise returns true and restores the colour. With
        /// the defaults, "   " fails the space check, "ab" passes (1 &lt;= 2 &lt;= 250) and a
        /// 251-character text fails. Trim(' ') strips only spaces, so a text of tabs gets past the
        /// first check.
        /// </summary>
        public bool Validate()
        {
            if ((Text.IsEmpty() || Text.Trim(' ').IsEmpty()))
            {
                PerformValidation();
                return false;
            }
            else if (Text.Length > MaxLength || Text.Length < MinLength)
            {
                PerformValidation();
                return false;
            }
            else
            {
                PerformValidation(false);
                return true;
            }
        }

        public MoonTextbox()
        {
            // Replaces the Gray default of UnderscoreColor with the app's orange.
            UnderscoreColor = AppSettings.MoonOrangeColor;
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(MoonTextbox));

            // Setting Text inside this handler raises TextChanged again, so each rewrite below
            // (default value, case, truncation) passes through the handler once more with the new
            // text.
            TextChanged += (sender, e) =>
            {
                var txt = sender as MoonTextbox;
                if (txt.IsNotNull())
                {
                    // An emptied box is refilled with DefaultValue; returning here works because
                    // that assignment re-enters the handler with non-empty text.
                    if (Text.IsEmpty() && DefaultValue.IsNotEmpty())
                    {
                        Text = DefaultValue;
                        return;
                    }

                    if (Text.IsNotEmpty())
                    {
                        // With both LowerCase and UpperCase on, the upper-case step runs last and
                        // wins.
                        if (LowerCase)
                        {
                            Text = Text.ToLower();
                        }

                        if (UpperCase)
                        {
                            Text = Text.ToUpper();
                        }
                    }

                    // Keeps the first MaxLength characters: with MaxLength 5, "abcdefg" has 2
                    // characters removed from index 5 and becomes "abcde".
                    if (txt.Text.IsNotEmpty() && txt.Text.Length > MaxLength)
                    {
                        string str = txt.Text;
                        txt.Text = str.Remove(MaxLength, str.Length - MaxLength);
                    }
                    else
                    {
                        // Only the red look and inValid are cleared here; IsValid itself changes
                        // only through PerformValidation.
                        if (txt.Text.IsNotEmpty() && txt.Text.Length >= MinLength)
                        {
                            inValid = false;
                            ResetBackgroundColor();
                        }
                    }
                }
            };

            // TextChangedCommand runs when the box is left, not on each keystroke, and before the
            // focus command reports false.
            Unfocused += (sender, e) =>
            {
                InvokeTextChangedCommand();
                InvokeFocusChangedCommand(false);
            };

            Focused += (sender, e) =>
            {
                InvokeFocusChangedCommand(e.IsFocused);
            };

            // Completed trims all leading and trailing whitespace, which is wider than the
            // spaces-only trim in Validate; a null Text stays null.
            Completed += (sender, e) =>
            {
                if (AutoTrim)
                {
                    Text = Text?.Trim();
                }
            };
        }

        /// <summary>
        /// HasFocus is updated before the command check, so it follows focus even when no command
        /// is set or CanExecute refuses; the command receives the bool as its parameter.
        /// </summary>
        private void InvokeFocusChangedCommand(bool hasFocus)
        {
            HasFocus = hasFocus;

            if (FocusChangedCommand.IsNotNull() && FocusChangedCommand.CanExecute(hasFocus))
            {
                FocusChangedCommand.Execute(hasFocus);
            }
        }

        /// <summary>
        /// Public so callers can run the command outside the Unfocused path; the command is passed
        /// null.
        /// </summary>
        public void InvokeTextChangedCommand()
        {
            if (TextChangedCommand.IsNotNull() && TextChangedCommand.CanExecute(null))
            {
                TextChangedCommand.Execute(null);
            }
        }

        /// <summary>
        /// A stored Color.Default counts as nothing to restore, and the background is then left as
        /// it is.
        /// </summary>
        private void ResetBackgroundColor()
        {
            if (oldBackgroundColor != Color.Default)
            {
                BackgroundColor = oldBackgroundColor;
            }
        }

        /// <summary>
        /// Calling this twice with invalid set keeps the colour captured on the first call, so the
        /// original colour can still be restored.
        /// </summary>
        private void PerformValidation(bool invalid = true)
        {
            // inValid is set before IsValid is written because that write re-enters Validate and
            // this method; the nested call then sees wasInvalid as true and does not overwrite the
            // saved colour with Red.
            bool wasInvalid = inValid;
            inValid = invalid;
            if (invalid)
            {
                if (!wasInvalid)
                {
                    oldBackgroundColor = BackgroundColor;
                }
                BackgroundColor = Color.Red;
                IsValid = !invalid;
            }
            else
            {
                IsValid = !invalid;
                ResetBackgroundColor();
            }
        }

        /// <summary>
        /// Runs ClearCommand with a null parameter, and only when it is set and CanExecute(null) is
        /// true.
        /// </summary>
        public void InvokeClearCommand()
        {
            if (ClearCommand.IsNotNull() && ClearCommand.CanExecute(null))
            {
                ClearCommand.Execute(null);
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }
    }
}
