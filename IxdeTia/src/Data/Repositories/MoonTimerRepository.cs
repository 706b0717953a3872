/*
 * Holds three repositories, for timers, timer settings and timer sets. Inserting a timer stamps
 * its creation time. Timer sets are tied to problems through ProblemToTimerSet rows, which store
 * the problem's ApiId and the set's local Id, and deleting a timer's sets clears those links
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxdeTia.Data;
using IxdeTia.Data.Entities;
using IxdeTia.Extensions;
using SQLite;

namespace IxdeTia.Data.Repositories
{

    public class MoonTimerRepository : BaseRepository<MoonTimer>
    {
        public MoonTimerRepository(AppDataContext context) : base(context) { }

        public override void Insert(MoonTimer entity)
        {
            // Uses local time from DateTime.Now and replaces any value the caller set.
            entity.DateCreated = DateTime.Now;
            base.Insert(entity);
        }

        public override void Delete(MoonTimer entityToDelete)
        {
            base.Delete(entityToDelete);
        }
    }

    public class MoonTimerSettingsRepository : BaseRepository<MoonTimerSettings>
    {
        public MoonTimerSettingsRepository(AppDataContext context) : base(context) { }
    }

    public class TimerSetRepository : BaseRepository<TimerSet>
    {
        public TimerSetRepository(AppDataContext context) : base(context) { }


        /// <summary>
        /// Link rows are removed before their timer sets. Every link of each set is deleted.
        /// </summary>
        public void DeleteAll(int timerId)
        {
            // The set ids used in the link query come from these rows, so they must be read before
            // the delete below removes them.
            Context.Query<TimerSet>("select * from timerset where timerid = ?", timerId)
                    .ForEach(it =>
                    {
                        foreach (ProblemToTimerSet pts in Context.Query<ProblemToTimerSet>("select *  from problemtotimerset where setid = ?", it.Id))
                            if (pts.IsNotNull())
                                Context.Delete(pts);
                    });
            Context.CreateCommand("delete from timerset where timerid = ?", timerId).ExecuteNonQuery();
        }

        public void AddProblems(TimerSet entity, IEnumerable<Problem> problems)
        {
            // The entity must already be inserted so that its Id is assigned. Existing links are
            // not checked, so adding a problem twice gives two link rows.
            problems.ForEach(it => {
                ProblemToTimerSet pts = new ProblemToTimerSet()
                {
                    ProblemId = it.ApiId,
                    SetId = entity.Id
                };
                Context.Insert(pts);
            });
        }
    }
}
