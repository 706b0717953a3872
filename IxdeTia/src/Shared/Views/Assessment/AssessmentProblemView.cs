/*
 * One problem climbed during a MoonBoard assessment, with its tries and repetitions. It is
 * serialised through Newtonsoft, and ToString drops null properties. DateClimbed goes through
 * DateConverter.
 */
using IxdeTia.JsonConvertors;
using Newtonsoft.Json;
using System;

namespace IxdeTia.Shared.Views.Assessment
{
    public class AssessmentProblemView
    {
        private DateTime dateClimbed;

        public int ApiId { get; set; }
        public int Id { get; set; }
        public int ProblemId { get; set; }
        public string Comment { get; set; }

        [JsonConverter(typeof(DateConverter))]
        public DateTime DateClimbed { get => dateClimbed; set
            {
                // Only the date part of the assigned value is kept. The time becomes the current
                // local hour, minute and second, milliseconds are dropped, and Kind is
                // Unspecified, so midnight on a day reads back as that day at the current clock
                // time.
                dateClimbed = new DateTime(value.Year, value.Month, value.Day,
                    DateTime.Now.TimeOfDay.Hours, DateTime.Now.TimeOfDay.Minutes, DateTime.Now.TimeOfDay.Seconds);
            } 
        }

        public AssessmentProblemType AssessmentProblemType { get; set; }
        public string ProblemType { get; set; }
        public string NumberOfTries { get; set; }

        public short Attempts { get; set; }
        public short Repetitions { get; set; }

        /// <summary>
        /// Only ProblemId is checked. Zero or a negative id fails, and the other fields are not
        /// looked at.
        /// </summary>
        public bool IsValid() => ProblemId > 0;

        public override string ToString()
        {
            var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            return JsonConvert.SerializeObject(this, settings);
        }
    }
}
