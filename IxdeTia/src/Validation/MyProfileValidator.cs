/*
 * Wraps the profile rule set in a bindable object so a Xamarin.Forms view can bind to the failures
 * of the last check. A caller creates it with validateAll, which fixes which rules exist, then
 * awaits the typed ValidateAsync with a MyProfileView. That call runs the rules, publishes their
 * failures through Errors and returns the full result. CascadeMode and CreateDescriptor forward to
 * the same rule set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using FluentValidation.Results;
using IxdeTia.Shared.Views;
using Xamarin.Forms;

namespace IxdeTia.Validation
{


    public class MyProfileValidator : BindableObject, IValidator<MyProfileView>
    {
        /// <summary>
        /// Built once in the constructor, so the validateAll choice holds for this validator's
        /// whole life; a different mode needs a new validator.
        /// </summary>
        private readonly MyProfileValidatorRules validatorRules;

        public MyProfileValidator(bool validateAll)
        {
            validatorRules = new MyProfileValidatorRules(validateAll);
        }

        private IList<ValidationFailure> errors;
        public IList<ValidationFailure> Errors
        {
            get => errors;
            set
            {
                errors = value;
                // Called without an argument, the member name Errors is reported, so views bound
                // to Errors refresh whenever a run assigns it.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reads and writes go straight to the rule set, so a change applies to the next
        /// ValidateAsync.
        /// </summary>
        public CascadeMode CascadeMode { get => validatorRules.CascadeMode; set => validatorRules.CascadeMode = value; }

        public bool CanValidateInstancesOfType(Type type)
        {
            throw new NotImplementedException();
        }
        public IValidatorDescriptor CreateDescriptor()
        {
            return validatorRules.CreateDescriptor();
        }
        public ValidationResult Validate(MyProfileView instance)
        {
            throw new NotImplementedException();
        }
        public ValidationResult Validate(object instance)
        {
            throw new NotImplementedException();
        }
        public ValidationResult Validate(IValidationContext context)
        {
            throw new NotImplementedException();
        }
        public async Task<ValidationResult> ValidateAsync(MyProfileView instance, CancellationToken cancellation = new CancellationToken())
        {
            var results = await validatorRules.ValidateAsync(instance, cancellation);
            // Assigned on passing runs too, where the list is empty, so failures from an earlier
            // run do not linger in the view.
            Errors = results.Errors;
            return results;
        }
        public Task<ValidationResult> ValidateAsync(object instance, CancellationToken cancellation = new CancellationToken())
        {
            throw new NotImplementedException();
        }
        public Task<ValidationResult> ValidateAsync(IValidationContext context, CancellationToken cancellation = new CancellationToken())
        {
            throw new NotImplementedException();
        }

    }

}
