/*
 * Lists the fields an assessment requires, each with its own message except Gender, plus a minimum
 * age of 16.
 */
using FluentValidation;
using IxdeTia.Shared.Views.Assessment;

namespace IxdeTia.Validation
{
    internal class PersonalValidatorRules : AbstractValidator<MoonBoardAssessmentView>
    {
        public PersonalValidatorRules()
        {

            RuleFor(it => it.Gender).NotEmpty();
            // NotEmpty also fails a value type's default value, so if Weight is numeric, a weight
            // of 0 counts as missing.
            RuleFor(it => it.Weight).NotEmpty().WithMessage("Weight is required");
            RuleFor(it => it.ClimbingFocus).NotEmpty().WithMessage("Focus in climbing is required");
            RuleFor(it => it.TrainingDays).NotEmpty().WithMessage("Train or climb per week is required");
            RuleFor(it => it.HardestBoulder).NotEmpty().WithMessage("Current bouldering level is required");
            RuleFor(it => it.HardestRedpoint).NotEmpty().WithMessage("Current redpoint level is required");
            // The cast makes the bound a short. An age of 15 fails with this message and 16
            // passes.
            RuleFor(it => it.Age).GreaterThanOrEqualTo((short)16).WithMessage("You must be 16 or older to take an assessment");




        }

    }
}
