/*
 * Shows validation messages on a MoonTextbox. Each text change asks the textbox to validate. When
 * a new Errors list is bound, the message of the first failure whose PropertyName equals
 * ValidateProperty is copied into ErrorMessage; if there is no such failure, ErrorMessage is
 * cleared. ErrorMessage raises property-changed, so the view can bind to it. The TextChanged
 * handler is added on attach and removed on detach.
 */
using IxdeTia.UI;
using FluentValidation.Results;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;

namespace IxdeTia.Behaviors
{
    public class ValidationMoonTextboxBehavior : BindableBehavior<MoonTextbox>
    {
        string errorMessage;
        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        /// <summary>
        /// The callback runs only when Errors is replaced, not when items inside the same list
        /// change. Example: with failures for "Name" and "Email" and ValidateProperty "Email",
        /// ErrorMessage becomes the first "Email" message. A null list, an empty list or no
        /// matching failure sets ErrorMessage to null.
        /// </summary>
        public static readonly BindableProperty ErrorsProperty = BindableProperty.Create(
             propertyName: "Errors",
             returnType: typeof(IList<ValidationFailure>),
             declaringType: typeof(ValidationMoonTextboxBehavior),
             defaultValue: null,
             defaultBindingMode: BindingMode.TwoWay,
             propertyChanged: (bo, oldValue, newValue) =>
             {
                var bhr = bo as ValidationMoonTextboxBehavior;
                var list = newValue as IList<ValidationFailure>;
                if (list != null && list.Count > 0 && list.Any(it => it.PropertyName == bhr.ValidateProperty))
                {
                    bhr.ErrorMessage = list.First(it => it.PropertyName == bhr.ValidateProperty).ErrorMessage;
                }
                else
                {
                    bhr.ErrorMessage = null;
                }
             });

        public IList<ValidationFailure> Errors
        {
            get { return (IList<ValidationFailure>)GetValue(ErrorsProperty); }
            set { SetValue(ErrorsProperty, value); }
        }

        /// <summary>
        /// The change callback here does nothing. Setting ValidateProperty alone leaves
        /// ErrorMessage unchanged until Errors is set again.
        /// </summary>
        public static readonly BindableProperty ValidatePropertyProperty = BindableProperty.Create(
             propertyName: "ValidateProperty",
             returnType: typeof(string),
             declaringType: typeof(ValidationMoonTextboxBehavior),
             defaultValue: null,
             defaultBindingMode: BindingMode.TwoWay,
             propertyChanged: (bo, oldValue, newValue) => { }
             );

        public string ValidateProperty
        {
            get => (string)GetValue(ValidatePropertyProperty);
            set => SetValue(ValidatePropertyProperty, value);
        }

        protected override void OnAttachedTo(MoonTextbox bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += TextChanged;
        }

        void TextChanged(object sender, TextChangedEventArgs e)
        {
            (sender as MoonTextbox).Validate();
        }

        /// <summary>
        /// Removes the same handler that OnAttachedTo added, so the textbox no longer keeps this
        /// behavior referenced through its event.
        /// </summary>
        protected override void OnDetachingFrom(MoonTextbox bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= TextChanged;
        }
    }
}
