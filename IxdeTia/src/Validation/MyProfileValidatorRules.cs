/*
 * Defines the MyProfileView rules: required text fields with length bounds, and an email check
 * with no required rule. When validateAll is true, Gender and Age are also checked.
 */
using FluentValidation;
using IxdeTia.Shared.Views;

namespace IxdeTia.Validation
{
    internal class MyProfileValidatorRules : AbstractValidator<MyProfileView>
    {
        public MyProfileValidatorRules(bool validateAll)
        {
            // Bounds are inclusive, so a 5-character username passes and a 4-character one fails.
            // NotEmpty also rejects null and whitespace-only text.
            RuleFor(it => it.Username).NotEmpty().MinimumLength(5).MaximumLength(35);
            RuleFor(it => it.Nickname).NotEmpty().MinimumLength(3).MaximumLength(35);
            RuleFor(it => it.Firstname).NotEmpty().MinimumLength(2).MaximumLength(50);
            RuleFor(it => it.Lastname).NotEmpty().MinimumLength(2).MaximumLength(50);
            RuleFor(it => it.City).NotEmpty().MinimumLength(2).MaximumLength(80);
            RuleFor(it => it.Country).NotEmpty();
            // Without NotEmpty, a null email passes both checks.
            RuleFor(it => it.Email).EmailAddress().MaximumLength(80);

            if (validateAll)
            {
                RuleFor(it => it.Gender).NotEmpty();
                // Only checked in full mode: an age of 15 fails with this message and 16 passes.
                RuleFor(it => it.Age).GreaterThanOrEqualTo((short)16).WithMessage("You must be 16 or older to enter the MoonBoard Masters");
            }
        }

    }
}
