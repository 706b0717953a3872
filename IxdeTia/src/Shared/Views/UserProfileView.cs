/*
 * Public profile data for a user, with the logbook, ranking and last-session summaries attached.
 * The display strings are computed on each read from the name and location fields. They are
 * JsonIgnore, so they are never serialised.
 */
using IxdeTia.Extensions;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxdeTia.Shared.Views
{
    public class UserProfileView
    {
        public UserProfileView()
        {
        }

        public string Id { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Nickname { get; set; }
        public string BiographicalInfo { get; set; }
        public string Country { get; set; }
        public string City { get; set; }
        [JsonIgnore]
        public string FullName => $"{Firstname} {Lastname}";
        [JsonIgnore]
        public string FullLocation => $"{City}, {Country}";
        public string ImageUrl { get; set; }
        [JsonIgnore]
        public string LastSessionText => Firstname.IsEmpty() ? null : Firstname.ToUpper() + "'S LAST SESSION";
        public IEnumerable<LogbookTrySummaryView> LogbookTrySummary { get; set; }
        public MoonBoardGlobalRankingView MoonBoardGlobalRanking { get; set; }
        public UserLogbookSummaryView LogbookSummary { get; set; }
        public IEnumerable<TempApiLogbookEntryView> LastSession { get; set; }
    }
}
