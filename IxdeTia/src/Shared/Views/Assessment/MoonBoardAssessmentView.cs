/*
 * A climber's assessment answers: body measures, training, years climbing and hardest grades. It
 * also holds three nested AssessmentProblemView entries and the outcome fields. Stage,
 * ExpectedRepetitions, GradeOffset, NumberOfProblems and Message are JsonIgnore, so they live only
 * in memory. AssessmentResultView copies the last four from this object.
 */
using IxdeTia.Extensions;
using Newtonsoft.Json;
using System;

namespace IxdeTia.Shared.Views.Assessment
{
    public class MoonBoardAssessmentView : BaseView
    {
        public int HoldsetupId { get; set; }
        public int MoonBoardConfigurationId { get; set; }
        public string Gender { get; set; }
        public string Height { get; set; }
        public string TrainingDays { get; set; }
        public string ClimbingFocus { get; set; }
        public string Weight { get; set; }
        public string ApeIndex { get; set; }
        public short Age { get; set; }
        public short YearsClimbing { get; set; }
        public string HardestRedpoint { get; set; }
        public string HardestBoulder { get; set; }
        public int HardestMoonBoardProblem { get; set; }
        public DateTime? HardestMoonBoardProblemDate { get; set; }

        public bool IsValid()
        {
            // Only Gender decides validity, and every other answer may be blank.
            return Gender.IsNotEmpty();
        }

        public string Measurement { get; set; }

        public override string ToString()
        {
            var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            return JsonConvert.SerializeObject(this, settings);
        }

        public AssessmentProblemView MaxProblem { get; set; }
        public AssessmentProblemView AntiMaxProblem { get; set; }
        public AssessmentProblemView RepetitionProblem { get; set; }
        /// <summary>
        /// These JsonIgnore properties are neither written nor read by Newtonsoft. A deserialised
        /// copy has them at 0 or null, and ToString never shows them.
        /// </summary>
        [JsonIgnore]
        public int Stage { get; set; }
        [JsonIgnore]
        public int ExpectedRepetitions { get; set; }
        [JsonIgnore]
        public int GradeOffset { get; set; }
        [JsonIgnore]
        public int NumberOfProblems { get; set; }
        [JsonIgnore]
        public string Message { get; set; }
        public string AddedWeight { get; set; }
        public string StrengthToWeightRatio { get; set; }
    }
}
