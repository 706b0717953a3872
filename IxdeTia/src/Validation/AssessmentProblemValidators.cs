/*
 * Wraps a FluentValidation rule set in a Xamarin.Forms BindableObject, so the validation outcome
 * can be bound to a view. The public validator passes each IValidator member through to an inner
 * AssessmentProblemValidatorRules instance that holds the actual rules. Only the typed
 * ValidateAsync overload updates the bindable Errors list; the synchronous and untyped overloads
 * just return their result. After that call, Errors holds the failures of the latest run, or has
 * been emptied and re-announced when the run passed.
 */
using FluentValidation;
using FluentValidation.Results;
using IxdeTia.Shared;
using IxdeTia.Shared.Views.Assessment;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;

namespace IxdeTia.Validation
{
    public class AssessmentProblemValidator : BindableObject, IValidator<AssessmentProblemView>
    {
        /// <summary>
        /// Backing list for Errors; it is null until the first failing typed ValidateAsync run
        /// assigns a result's failure list.
        /// </summary>
        IList<ValidationFailure> errors;
        public IList<ValidationFailure> Errors
        {
            get => errors;
            set
            {
                errors = value;
                OnPropertyChanged(nameof(Errors));
            }
        }

        /// <summary>
        /// All rules live in this inner validator, which every member below delegates to.
        /// </summary>
        AssessmentProblemValidatorRules validatorRules = new AssessmentProblemValidatorRules();

        public CascadeMode CascadeMode { get => validatorRules.CascadeMode; set => validatorRules.CascadeMode = value; }
        public bool CanValidateInstancesOfType(System.Type type) { return ((IValidator)validatorRules).CanValidateInstancesOfType(type); }
        public IValidatorDescriptor CreateDescriptor() { return validatorRules.CreateDescriptor(); }
        public ValidationResult Validate(AssessmentProblemView instance) { return validatorRules.Validate(instance); }
        /// <summary>
        /// Wraps the untyped instance in an object context so the inner validator applies its own
        /// type check rather than this wrapper's.
        /// </summary>
        public ValidationResult Validate(object instance) { return ((IValidator)validatorRules).Validate(new ValidationContext<object>(instance)); }
        public ValidationResult Validate(IValidationContext context) { return ((IValidator)validatorRules).Validate(context); }
        public async System.Threading.Tasks.Task<ValidationResult> ValidateAsync(AssessmentProblemView instance, CancellationToken cancellation = default(CancellationToken))
        {
            var result = await validatorRules.ValidateAsync(instance, cancellation);
            // Empties the list held from the previous run, so a passing run leaves no stale
            // failures behind.
            Errors?.Clear();
            // A failing run swaps in the new failure list, and the setter raises the change. A
            // passing run keeps the emptied list (or null) and raises the change by hand, so bound
            // views still refresh.
            if (!result.IsValid)
                Errors = result.Errors;
            else
                OnPropertyChanged(nameof(Errors));

            return result;
        }
        public System.Threading.Tasks.Task<ValidationResult> ValidateAsync(object instance, CancellationToken cancellation = default(CancellationToken)) { return ((IValidator)validatorRules).ValidateAsync(new ValidationContext<object>(instance), cancellation); }
        public System.Threading.Tasks.Task<ValidationResult> ValidateAsync(IValidationContext context, CancellationToken cancellation = default(CancellationToken)) { return ((IValidator)validatorRules).ValidateAsync(context, cancellation); }
    }

    class AssessmentProblemValidatorRules : AbstractValidator<AssessmentProblemView>
    {
        public AssessmentProblemValidatorRules()
        {
            // Repetitions must be positive only for repetition problems. For example, Repetitions
            // 0 fails when the type is RepetitionProblem, but for any other type the value is not
            // checked.
            RuleFor(it => it.Repetitions).GreaterThan((short)0).When(it => it.AssessmentProblemType == AssessmentProblemType.RepetitionProblem);
        }
    }
}
