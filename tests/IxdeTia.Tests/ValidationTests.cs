/*
 * Runs the assessment and profile validators on sample views. Personal() gives an assessment that
 * passes both the personal and the finger-strength validator. Each test then breaks one or two
 * fields and checks the result and error count. The profile test shows how the constructor flag
 * widens the checks.
 */
using System.Threading.Tasks;
using IxdeTia.Shared;
using IxdeTia.Shared.Views;
using IxdeTia.Shared.Views.Assessment;
using IxdeTia.Validation;
using Xunit;

namespace IxdeTia.Tests
{
    public class ValidationTests
    {
        static MoonBoardAssessmentView Personal() => new MoonBoardAssessmentView
        {
            Gender = "Female", Weight = "60", ClimbingFocus = "Bouldering", TrainingDays = "3",
            HardestBoulder = "7A", HardestRedpoint = "7c", Age = 30, AddedWeight = "10"
        };

        [Fact]
        public async Task PersonalDetailsNeedEveryFieldAndAnAgeOfSixteen()
        {
            var validator = new PersonalValidator();
            // The untouched sample passes.
            Assert.True((await validator.ValidateAsync(Personal())).IsValid);

            var young = Personal();
            young.Age = 15;
            young.Weight = "";
            var result = await validator.ValidateAsync(young);
            // An age of 15 and an empty weight give exactly two errors. validator.Errors is the
            // same list the result holds.
            Assert.Equal(2, result.Errors.Count);
            Assert.Same(result.Errors, validator.Errors);
        }

        [Fact]
        public async Task FingerStrengthNeedsTheAddedWeight()
        {
            var validator = new FingerStrengthValidator();
            Assert.True((await validator.ValidateAsync(Personal())).IsValid);
            var noWeight = Personal();
            noWeight.AddedWeight = null;
            // A null added weight gives a single error with exactly this message.
            Assert.Equal("Added Weight is required", Assert.Single((await validator.ValidateAsync(noWeight)).Errors).ErrorMessage);
        }

        [Fact]
        public async Task RepetitionsMustBePositiveOnlyForTheRepetitionProblem()
        {
            var validator = new AssessmentProblemValidator();
            var problem = new AssessmentProblemView { AssessmentProblemType = AssessmentProblemType.RepetitionProblem };
            // With Repetitions left at its default, the repetition type fails; setting it to 4
            // passes.
            Assert.False((await validator.ValidateAsync(problem)).IsValid);
            problem.Repetitions = 4;
            Assert.True((await validator.ValidateAsync(problem)).IsValid);
            // The maximum type passes with no repetitions at all.
            Assert.True((await validator.ValidateAsync(new AssessmentProblemView { AssessmentProblemType = AssessmentProblemType.MaximumProblem })).IsValid);
        }

        [Fact]
        public async Task ProfileChecksLengthsAndForCompetitorsGenderAndAge()
        {
            var profile = new MyProfileView
            {
                Username = "climber1", Nickname = "cli", Firstname = "Al", Lastname = "Bo", City = "Sheffield",
                Country = "UK", Email = "al@example.org", Gender = "Male", Age = 15
            };
            Assert.True((await new MyProfileValidator(false).ValidateAsync(profile)).IsValid);
            // The same profile passes without the flag and fails with it, because the flag adds
            // checks this profile does not meet.
            Assert.False((await new MyProfileValidator(true).ValidateAsync(profile)).IsValid);
            profile.Username = "cli";
            // A three-letter username fails even without the flag, although the same three letters
            // pass as the nickname.
            Assert.False((await new MyProfileValidator(false).ValidateAsync(profile)).IsValid);
        }
    }
}
