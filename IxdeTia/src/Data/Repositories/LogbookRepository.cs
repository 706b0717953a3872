/*
 * Reads and deletes logbook entries with raw SQL and relates them to problem rows, where an
 * entry's problemid holds the problem's ApiId. Benchmark queries are limited to the board in
 * App.MyMoonboard, and some methods query through App.Workunit.Context rather than the
 * repository's own Context. A problem's first climb date follows one rule in two places: take the
 * earliest entry, but if it is a "Project" entry use the earliest non-Project entry instead, and
 * keep the Project entry when there is none.
 */
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using System;
using System.Collections.Generic;

namespace IxdeTia.Data.Repositories
{
    public class LogbookRepository : BaseRepository<LogbookEntry>
    {
        public LogbookRepository(AppDataContext context) : base(context) { }

        public override void Insert(LogbookEntry entity)
        {
            base.Insert(entity);
        }

        public override void Update(LogbookEntry entityToUpdate)
        {
            base.Update(entityToUpdate);
        }

        public void DeleteAll()
        {
            Context.CreateCommand("delete from logbookentry").ExecuteNonQuery();
        }

        public void DeleteAllByDate(DateTime date)
        {
            // The match is by equality, so an entry whose stored value has a different time of day
            // is not removed.
            Context.CreateCommand("delete from logbookentry where dateclimbed = ?",date).ExecuteNonQuery();
        }


        /// <summary>
        /// Removes by the entry's own ApiId, not by the problem id.
        /// </summary>
        public void DeleteByApiId(int Id)
        {
            Context.CreateCommand("delete from logbookentry where apiid = ?", Id).ExecuteNonQuery();
        }


        public bool IsProblemARepeat(int apiid)
        {
            // Counts the problem's entries that are not marked Project. With "Project" and "Flash"
            // entries the count is 1, so the result is true. With only "Project" entries, or none,
            // it is false. A NULL numberoftries compares as unknown in SQL, so that row is not
            // counted.
            string sql = $"select count(*) from logbookentry lbe where lbe.problemid = {apiid} and lbe.numberoftries != 'Project'";
            return Context.CreateCommand(sql).ExecuteScalar<int>() > 0;
        }


        public LogbookEntry GetFirstEntryByProblemApiId(int apiid)
        {
            // Returns the earliest entry by climb date, or null when the problem has none.
            return Context.FindWithQuery<LogbookEntry>("select * from logbookentry where problemid = ? order by dateclimbed asc limit 1", apiid);
        }


        public ProblemView GetMaxBenchmarkClimbed()
        {
            // Grades are sorted as text, so the top grade is the largest in string order. The
            // inner join means only benchmarks that have a logbook entry qualify.
            Entities.Problem problem = Context.FindWithQuery<Entities.Problem>($"select p.* from problem p inner join logbookentry le on p.apiid = le.problemid where p.setupid = {App.MyMoonboard.Holdsetup.Id} and p.moonboardconfigurationid = {App.MyMoonboard.MoonBoardConfigurationId} and p.isbenchmark = 1 order by grade desc limit 1");
            if (problem.IsNotNull())
            {
                ProblemView view = ProblemView.FromEntity(problem, convertToVGrade: false, includeLogbook: true);
                // This cannot be null here, because the problem was found through an inner join on
                // an entry with this problemid.
                LogbookEntry lgbe = App.Workunit.Context.FindWithQuery<LogbookEntry>("select * from logbookentry where problemid = ? order by dateclimbed asc limit 1", problem.ApiId);
                if (lgbe.NumberOfTries == "Project")
                {
                    LogbookEntry lbe = App.Workunit.Context.FindWithQuery<LogbookEntry>("select * from logbookentry where problemid = ? and numberoftries != 'Project' order by dateclimbed asc limit 1", problem.ApiId);
                    if (lbe != null)
                        lgbe = lbe;
                }
                view.LogbookDateClimbed = lgbe.DateClimbed;
                return view;
            }
            return null;
        }


        /// <summary>
        /// Example: a Project entry on day 3 and a Flash on day 7 give day 7. A lone Project entry
        /// on day 3 gives day 3. No entries give null.
        /// </summary>
        public DateTime? GetLogbookEntryDateClimbed(int problemApiId)
        {
            LogbookEntry lbe = App.Workunit.Context.FindWithQuery<LogbookEntry>("select * from logbookentry where problemid = ? order by dateclimbed asc limit 1", problemApiId);
            if (lbe.IsNotNull())
            {
                if (lbe.NumberOfTries == "Project")
                {
                    LogbookEntry x = App.Workunit.Context.FindWithQuery<LogbookEntry>("select * from logbookentry where problemid = ? and numberoftries != 'Project' order by dateclimbed asc limit 1", problemApiId);
                    if (x.IsNotNull())
                        lbe = x;
                }
                return lbe.DateClimbed;
            }
            return null;
        }


        public bool HasClimbedBenchmarkOfGrade(string grade)
        {
            // GetFilterSql yields a single ? placeholder, bound here to the grade. If conditions
            // are added, the arguments must still match the placeholders.
            string sql = "select count(*) from logbookentry lbe inner join problem p on lbe.problemid = p.apiid " + GetFilterSql();
            // When the board shows V grades, the given grade is converted to its font form before
            // binding.
            string gradeValue = App.MyMoonboard.UseVGrade ? GradeView.VGradeToFontGrade(grade) : grade;
            return Context.CreateCommand(sql, gradeValue).ExecuteScalar<int>() > 0;
        }

        /// <summary>
        /// Joins the grade condition and the benchmark flag with "and", giving "p.grade = ? and
        /// p.isbenchmark = 1" before AddWhereIfNotEmpty. The list always holds two items, so the
        /// Count check always passes.
        /// </summary>
        private string GetFilterSql()
        {
            string sql = string.Empty;
            string condition = string.Empty; 
            condition += " p.grade = ?";
            List<string> conditions = new List<string>() { condition , "p.isbenchmark = 1" };
            if (conditions.Count > 0)
            {
                string thickSql = string.Join(" and ", conditions).Trim();
                sql += $" {thickSql}";
            }
            return sql.AddWhereIfNotEmpty();
        }
    }
}
