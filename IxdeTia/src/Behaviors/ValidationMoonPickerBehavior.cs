/*
 * Shows one field's validation message for a MoonPicker. A FluentValidation failure list is bound
 * to Errors. Whenever a new list is set, the Errors callback takes the first failure whose
 * PropertyName matches ValidateProperty and stores its text in ErrorMessage, raising
 * PropertyChanged so bound labels refresh. The picker reference and the mirrored BindingContext
 * come from BindableBehavior, which lets Errors and ValidateProperty bind to the picker's view
 * model.
 */
using FluentValidation.Results;
using IxdeTia.UI;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace IxdeTia.Behaviors
{
    public class ValidationMoonPickerBehavior : BindableBehavior<MoonPicker>
    {
        private string errorMessage;

        /// <summary>
        /// Ordinary property with change notification, not a BindableProperty. Only the Errors
        /// callback writes it; bindings read it.
        /// </summary>
        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// SetValue skips the callback when the new value equals the current one. Mutating the same
        /// list without assigning it again leaves ErrorMessage unchanged.
        /// </summary>
        public static readonly BindableProperty ErrorsProperty = BindableProperty.Create(nameof(Errors),
                                                                                        typeof(IList<ValidationFailure>),
                                                                                        declaringType: typeof(ValidationMoonPickerBehavior),
                                                                                        defaultBindingMode: BindingMode.OneWay,
                                                                                        propertyChanged: (bo, oldValue, newValue) =>
                                                                                        {
                                                                                            var bhr = (ValidationMoonPickerBehavior)bo;
                                                                                            var value = newValue as IList<ValidationFailure>;

                                                                                            // For example, with failures (Name, "Required"),
                                                                                            // (Name, "Too long") and (Age, "Invalid") and
                                                                                            // ValidateProperty "Name", ErrorMessage becomes
                                                                                            // "Required". A null list, an empty list, or a list
                                                                                            // with no Name entry sets it to null.
                                                                                            if (value is { } && value.Count > 0 && value.Any(it => it.PropertyName == bhr.ValidateProperty))
                                                                                            {
                                                                                                bhr.ErrorMessage = value.First(it => it.PropertyName == bhr.ValidateProperty).ErrorMessage;
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                bhr.ErrorMessage = null;
                                                                                            }
                                                                                        });

        public string ValidateProperty
        {
            get => (string)GetValue(ValidatePropertyProperty);
            set => SetValue(ValidatePropertyProperty, value);
        }

        /// <summary>
        /// The change callback does nothing, so a new ValidateProperty is only applied when Errors
        /// next changes.
        /// </summary>
        public static readonly BindableProperty ValidatePropertyProperty = BindableProperty.Create(nameof(ValidateProperty),
                                                                                                typeof(string),
                                                                                                declaringType: typeof(ValidationMoonPickerBehavior),
                                                                                                defaultBindingMode: BindingMode.OneWay,
                                                                                                propertyChanged: (bo, oldValue, newValue) =>
                                                                                                {

                                                                                                });

        public IList<ValidationFailure> Errors
        {
            get => (IList<ValidationFailure>)GetValue(ErrorsProperty);
            set => SetValue(ErrorsProperty, value);
        }

        /// <summary>
        /// Both overrides only forward to BindableBehavior, which stores the picker and mirrors its
        /// BindingContext; they add no steps of their own.
        /// </summary>
        protected override void OnAttachedTo(MoonPicker bindable)
        {
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(MoonPicker bindable)
        {
            base.OnDetachingFrom(bindable);

        }
    }

}
