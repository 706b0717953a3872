/*
 * Timer definition view: name, climb, rest and prepare times, repeats, an optional list and its
 * sets. ToEntity and FromEntity convert to and from the stored MoonTimer, with FromEntity also
 * loading the linked list and the timer's sets from the database. IsValid checks the name and the
 * rest time between sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxdeTia.Data.Entities;
using IxdeTia.Extensions;

namespace IxdeTia.DataViews
{
    public class MoonTimerView
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Recurring { get; set; }
        public MyListView List { get; set; }
        public int HoldsetupId { get; set; }
        public int ConfigurationId { get; set; }
        /// <summary>
        /// HoldsetupId and ConfigurationId come from the current board, not from the view, and
        /// DateCreated is the moment of conversion; Sets and Recurring are not written.
        /// </summary>
        public static MoonTimer ToEntity(MoonTimerView view)
        {
            MoonTimer entity = new MoonTimer
            {
                Id = view.Id,
                Name = view.Name,
                Description = view.Description,
                ClimbTime = view.ClimbTime,
                ProblemRestTime = view.ProblemRestTime,
                SetRestTime = view.SetRestTime,
                Repeats = view.Repeats,
                PrepareTime = view.PrepareTime,
                DateCreated = DateTime.Now,
                HoldsetupId = App.MyMoonboard.Holdsetup.ApiId,
                ConfigurationId = App.MyMoonboard.MoonBoardConfigurationId,
            };
            if (view.List.IsNotNull())
                entity.ListId = view.List.Id;
            return entity;
        }
        public static MoonTimerView FromEntity(MoonTimer timer)
        {
            // Null in, null out; Recurring is not read, and List is set only when ListId is
            // positive and the list row is found.
            if (timer.IsNull())
                return null;
            MoonTimerView moonTimerView = new MoonTimerView
            {
                Id = timer.Id,
                Name = timer.Name,
                Description = timer.Description,
                ClimbTime = timer.ClimbTime,
                ProblemRestTime = timer.ProblemRestTime,
                SetRestTime = timer.SetRestTime,
                PrepareTime = timer.PrepareTime,
                Repeats = timer.Repeats,
                ConfigurationId = timer.ConfigurationId,
                HoldsetupId = timer.HoldsetupId
            };
            if (timer.ListId > 0)
            {
                var list = App.Workunit.MyListRepository.First(it => it.Id == timer.ListId);
                if (list.IsNotNull())
                    moonTimerView.List = MyListView.FromEntity(list);
            }
            moonTimerView.Sets = GetSets(moonTimerView.Id);
            return moonTimerView;
        }
        /// <summary>
        /// Sets of one timer ordered by name, carrying only Id and Name.
        /// </summary>
        static List<TimerSetView> GetSets(int Id)
        {
            string sql = string.Format("select * from timerset ts where ts.timerid = {0} order by name asc", Id);
            var sets = App.Workunit.Context.Query<TimerSet>(sql).Select(it => new TimerSetView
            {
                Id = it.Id,
                Name = it.Name
            }).ToList();
            return sets;
        }
        public TimeSpan ClimbTime { get; set; }
        public TimeSpan ProblemRestTime { get; set; }
        public TimeSpan SetRestTime { get; set; }
        public TimeSpan PrepareTime { get; set; }
        public int Repeats { get; set; }
        public List<TimerSetView> Sets { get; set; }
        /// <summary>
        /// Needs a non-empty Name; with more than one set, SetRestTime must also be non-zero.
        /// Example: two sets with zero set rest is invalid, while one set or null Sets passes.
        /// </summary>
        public bool IsValid()
        {
            if (this.Name.IsNotEmpty())
            {
                if (this.Sets?.Count > 1)
                    return this.SetRestTime != TimeSpan.Zero;
                return true;
            }
            return false;
        }
    }
}
