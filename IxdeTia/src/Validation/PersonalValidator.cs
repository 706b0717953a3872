/*
 * Wraps the assessment rule set in a bindable object so a view can show the failures of the last
 * check. A caller awaits the typed ValidateAsync with a MoonBoardAssessmentView. The rules run,
 * their failures are published through Errors with a property change, and the result is returned.
 * The rule set has no mode switch and is created together with the validator.
 */
using FluentValidation;
using FluentValidation.Results;
using IxdeTia.Shared.Views.Assessment;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Threading;

namespace IxdeTia.Validation
{
    public class PersonalValidator : BindableObject, IValidator<MoonBoardAssessmentView>
    {
        /// <summary>
        /// One rule set per validator, shared by ValidateAsync, CascadeMode and CreateDescriptor.
        /// </summary>
        private PersonalValidatorRules validatorRules = new PersonalValidatorRules();
        private IList<ValidationFailure> errors;
        public IList<ValidationFailure> Errors
        {
            get => errors;
            set
            {
                errors = value;
                // Raises a change for Errors on every assignment, which is what lets a bound view
                // refresh.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Forwards to the rule set, so a new cascade mode affects the next run.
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

        public ValidationResult Validate(MoonBoardAssessmentView instance)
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

        /// <summary>
        /// Errors is updated on every run. A passing run sets it to the empty failure list of the
        /// result.
        /// </summary>
        public async Task<ValidationResult> ValidateAsync(MoonBoardAssessmentView instance, CancellationToken cancellation = new CancellationToken())
        {
            var results = await validatorRules.ValidateAsync(instance, cancellation);
            
            if (!results.IsValid)
            {
                // On a failing run, the previous list is emptied in place before being replaced,
                // so anything still holding that old list sees it empty. The null check covers the
                // first run, when nothing has been assigned yet. On a passing run, the old list is
                // left untouched and only swapped out.
                Errors?.Clear();
                Errors = results.Errors;
            }
            else
            {
                Errors = results.Errors;
            }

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
