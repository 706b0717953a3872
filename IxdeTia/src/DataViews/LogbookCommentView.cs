/*
 * Comment another climber left on a problem, with nickname, user id, tries and grade as text;
 * DateConverter handles DateClimbed in JSON.
 */
using System;
using IxdeTia.Data.Entities;
using Newtonsoft.Json;

namespace IxdeTia.DataViews
{
    public class LogbookCommentView: BaseView
    {
        public int ProblemId { get; set; }
        public string Comment { get; set; }
        public string Nickname { get; set; }
        public string UserId { get; set; }
        public string NumberOfTries { get; set; }
        public string Grade { get; set; }
        [JsonConverter(typeof(JsonConvertors.DateConverter))]
        public DateTime DateClimbed { get; set; }
    }
}
