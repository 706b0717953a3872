/*
 * View of one logbook entry for a problem: tries label, attempts, grade, rating, comment and climb
 * dates, plus flags for the UI. FromEntity turns a stored LogbookEntry into a view, converting
 * grades and swapping in the full local problem when one exists. IsInLogbook looks up the latest
 * stored entry for a problem, and IsValid decides whether an entry is complete. LogbookSummaryView
 * groups entries under one climb date.
 */
using System;
using IxdeTia.Data.Entities;
using IxdeTia.Extensions;
using IxdeTia.UI;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using IxdeTia.JsonConvertors;
namespace IxdeTia.DataViews
{
    public class LogbookEntryView: BaseView, IExpandable, IBelongsToList<LogbookEntryView>
    {
        /// <summary>
        /// Tries labels stored in NumberOfTries; TryTypes maps each of them to an ordinal.
        /// </summary>
        public const string Flashed = "Flashed";
        public const string SecondTry = "2nd try";
        public const string ThirdTry = "3rd try";
        public const string MoreThanThreeTries = "more than 3 tries";
        public const string Project = "Project";
        DateTime dateClimbed;
        bool canAddAttempts;
        static Dictionary<string, int> tryTypes;
        string numberOfTries;

        [JsonIgnore]
        public ObservableCollection<LogbookEntryView> BelongsToList { get; set; }

        [JsonIgnore]
        public static Dictionary<string, int> TryTypes
        {
            get
            {
                // Built on first read: a single-space key maps to -1, then Flashed 0 through
                // Project 4.
                if (tryTypes.IsNull())
                    tryTypes = new Dictionary<string, int> { {" ",-1}, { Flashed, 0 }, { SecondTry, 1 }, { ThirdTry, 2 }, { MoreThanThreeTries, 3 }, { Project, 4 } };
                return tryTypes;
            }
        }

        public MoonBoardView MoonBoard { get; set; }
        public ProblemView Problem { get; set; }
        [JsonConverter(typeof(JsonBoolConverter))]
        public bool FirstAscender { get; set; }
        [JsonIgnore]
        public bool HasRepeated { get; set; }
        [JsonIgnore]
        public string MyNumberOfTries { get; set; }
        [JsonIgnore]
        public int MyAttempts { get; set; }
        public string NumberOfTries
        {
            get
            {
                return numberOfTries;
            }
            set
            {
                numberOfTries = value;
                // Only the exact text "more than 3 tries" enables attempt counting; "3rd try" or
                // null turns it off, and the CanAddAttempts setter raises its change notification.
                if (value.IsNotEmpty() && value == MoreThanThreeTries)
                    CanAddAttempts = true;
                else
                    CanAddAttempts = false;
            }
        }
        [JsonConverter(typeof(JsonShortConverter))]
        public short Rating { get; set; }
        public int Attempts { get; set; }
        public bool IsSuggestedBenchmark { get; set; }
        public string Grade { get; set; }
        public string Comment { get; set; }
        [JsonConverter(typeof(DateConverter))]
        public DateTime DateClimbed
        {
            get
            {
                return dateClimbed;
            }
            set
            {
                // Keeps the date and replaces the time with the current local clock time in whole
                // seconds; this also runs when JSON is read, so a loaded time of day is not kept.
                dateClimbed = new DateTime(value.Year, value.Month, value.Day,
                    DateTime.Now.TimeOfDay.Hours,
                    DateTime.Now.TimeOfDay.Minutes,
                    DateTime.Now.TimeOfDay.Seconds);
            }
        }

        [JsonConverter(typeof(DateConverter))]
        public DateTime EntryDate { get; set; }

        [JsonIgnore]
        public bool IsValid
        {
            get
            {
                // Needs a problem, a tries label and a grade, plus one of first ascent, Project,
                // or a rating above zero. Example: a Flashed entry with rating 0 and no first
                // ascent is invalid.
                if (Problem.IsNotNull() && (FirstAscender || NumberOfTries == Project || Rating > 0) 
                    && NumberOfTries.IsNotEmpty())
                    return Grade.IsNotEmpty();
                return false;
            }
        }

        [JsonIgnore]
        public bool IsExpanded { get; set; }
        [JsonIgnore]
        public bool IsOthers { get; set; }

        [JsonIgnore]
        public bool IsAProject
        {
            get
            {
                // Substring match, so any label containing Project counts.
                return NumberOfTries.IsNotEmptyAndContains(Project);
            }
        }

        [JsonIgnore]
        public bool CanAddAttempts
        {
            get
            {
                return canAddAttempts;
            }
            set
            {
                canAddAttempts = value;
                SetPropertyChanged("CanAddAttempts");
            }
        }

        /// <summary>
        /// The problem starts as a stub holding only the API id, and grades are converted before it
        /// is replaced. When a local problem row has that id, the stub becomes a full view graded
        /// by the board's UseVGrade setting rather than by convertToVGrade.
        /// </summary>
        public static LogbookEntryView FromEntity(LogbookEntry e, bool convertToVGrade = false)
        {
            var tryView = new LogbookEntryView
            {
                ApiId = e.ApiId,
                Grade = e.Grade?.ToUpper(),
                Problem = new ProblemView { ApiId = e.ProblemId },
                Comment = e.Comment,
                NumberOfTries = e.NumberOfTries,
                Rating = e.Rating,
                FirstAscender = e.FirstAscender,
                DateInserted = e.DateInserted.ToCurrentDateTimeIfNull(),
                DateClimbed = e.DateClimbed,
                Attempts = e.Attempts
            };
            tryView = GradeView.ConvertGrades(tryView, convertToVGrade);
            var existingProblem = App.Workunit.ProblemRepository.FindBySql("select * from problem where apiid = ? limit 1", e.ProblemId);
            if (existingProblem.IsNotNull())
                tryView.Problem = ProblemView.FromEntity(existingProblem, App.MyMoonboard.UseVGrade, true);
            return tryView;
        }
        /// <summary>
        /// Returns whether any entry exists for the problem; if so, the highest-apiid entry's tries
        /// and attempts are copied into MyNumberOfTries and MyAttempts, otherwise those are left as
        /// they were.
        /// </summary>
        public bool IsInLogbook(int apiId)
        {
            const string sql = "select count(*) from logbookentry lbe where lbe.problemid = {0}";
            var count = App.Workunit.LogbookRepository.CountWithSql(string.Format(sql, apiId));
            if (count > 0)
            {
                var entity = App.Workunit.Context.FindWithQuery<LogbookEntry>("select * from logbookentry where problemid = ? order by apiid desc limit 1", apiId);
                if (entity.IsNotNull())
                {
                    MyNumberOfTries = entity.NumberOfTries;
                    MyAttempts = entity.Attempts;
                }
            }
            return count > 0;
        }
        public override string ToString()
        {
            // JSON text with null values and JsonIgnore properties left out.
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            return JsonConvert.SerializeObject(this, settings);
        }
    }
    /// <summary>
    /// Entries climbed on one date with a total, the date shown as day, abbreviated month and
    /// four-digit year in the current culture.
    /// </summary>
    public class LogbookSummaryView : ObservableCollection<LogbookEntryView>, IExpandable
    {
        public DateTime DateClimbed { get; set; }
        public int Total { get; set; }
        public string DateClimbedAsString { get { return DateClimbed.ToString("dd MMM yyyy"); } }
        public bool IsExpanded { get; set; }
    }
}
