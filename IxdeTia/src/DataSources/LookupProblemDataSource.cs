/*
 * Searches benchmark problems for the current hold setup and board configuration, optionally
 * narrowed to names that contain the last search text. ProblemSearch stores the text, and Count
 * runs a count with the same filter. QueryProblems records skip and count, then ApplyFilter builds
 * a paged select sorted by grade and maps each row to a ProblemView. The constructor builds the
 * from clause once through ResetDefaultQueries.
 */
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxdeTia.DataSources
{
    public class LookupProblemDataSource : BaseNotify
    {
        private int skipProblems;
        private int countOfProblems;
        private static LookupProblemDataSource instance;
        public static object SyncRoot { get; } = new object();
        private string defaultQuery;
        private string defaultFromQuery;
        private string defaultCountQuery;

        /// <summary>
        /// The left join adds one row for each logbook entry of a problem, which is why the select
        /// uses distinct p.* and the count uses count(distinct p.id). ResetDefaultQueries fills the
        /// {0} slot with an empty string.
        /// </summary>
        public const string DEFAULTFROM =
            " from problem p {0} left join logbookentry le on p.apiid = le.problemid ";
        private const string DEFAULTQUERY = @"select distinct p.*";
        private const string DEFAULTCOUNTQUERY = @"select count(distinct p.id)";

        public string LastQuery { get; set; }

        public string GetSort()
        {
            var sortByColumn = "p.grade asc";

            return $"order by {sortByColumn}";
        }

        private string GetFilterSql()
        {
            string sql = string.Empty;
            var filters = new List<string>();
            filters.Add($"setupid = {App.MyMoonboard.Holdsetup.Id}");
            filters.Add($"moonboardconfigurationid = {App.MyMoonboard.MoonBoardConfigurationId}");
            filters.Add("isbenchmark = 1");


            // Both sides are lowered and matched with instr, so "Moon" finds any name that
            // contains "moon" at any position.
            if (LastQuery.IsNotEmpty())
            {
                filters.Add("instr(lower(name), " + ToTextLiteral(LastQuery.ToLower()) + ") > 0");
            }


            if (filters.Count > 0)
            {
                var filter = string.Join(" and ", filters).Trim();
                sql += $" {filter}";
            }

            return sql.AddWhereIfNotEmpty();
        }

        /// <summary>
        /// Writes the text as a hex blob cast back to text, so quotes or other characters in the
        /// search never appear inside the SQL string. Example: "ab" is UTF-8 bytes 61 and 62, which
        /// gives cast(x'6162' as text).
        /// </summary>
        private static string ToTextLiteral(string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value);
            var hex = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                hex.Append(b.ToString("x2"));
            }

            return $"cast(x'{hex}' as text)";
        }

        public static LookupProblemDataSource Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new LookupProblemDataSource();
                        }
                    }
                }

                return instance;
            }
        }

        public int Count
        {
            get
            {
                var filterSql = GetFilterSql();

                var sql = defaultCountQuery + " " + filterSql;
                var count = GetCount(sql);
                return count;
            }
        }

        public void ProblemSearch(string query)
        {
            // Only a case-insensitive change replaces LastQuery, so retyping the same text in a
            // different case keeps the stored value.
            if (!string.Equals(LastQuery?.ToLower(),query?.ToLower()))
            {
                LastQuery = query;
            }
        }

        public IEnumerable<ProblemView> QueryProblems(int skip, int count)
        {
            // GetLimitBy reads these fields, so they must be set before ApplyFilter runs. Calling
            // ApplyFilter directly reuses the last stored page, or 0, 0 before any call.
            this.skipProblems = skip;
            this.countOfProblems = count;
            try
            {
                return ApplyFilter();
            }
            catch (ArgumentOutOfRangeException)
            {
                //ignore this.
            }

            // Reached when building the query throws ArgumentOutOfRangeException, so the caller
            // gets null instead of a sequence.
            return null;
        }

        public IEnumerable<ProblemView> ApplyFilter()
        {
            var filterSql = GetFilterSql();

            var sql = defaultQuery + " " + filterSql + " " + GetSort() + " " + GetLimitBy();
            // Select maps lazily, so each row takes App.MyMoonboard.UseVGrade as it is when the
            // caller enumerates.
            return App.Workunit.ProblemRepository.GetWithRawSql(sql).Select(it=>ProblemView.FromEntity(it, App.MyMoonboard.UseVGrade, true));
        }

        private int GetCount(string sql)
        {
            return App.Workunit.ProblemRepository.CountWithSql(sql);
        }

        private string GetLimitBy()
        {
            return $@"limit {skipProblems}, {countOfProblems}";
        }

        public LookupProblemDataSource()
        {
            ResetDefaultQueries();
        }

        public void ResetDefaultQueries()
        {
            defaultFromQuery = string.Format(DEFAULTFROM, string.Empty);

            defaultQuery = DEFAULTQUERY + defaultFromQuery;
            defaultCountQuery = DEFAULTCOUNTQUERY + defaultFromQuery;
        }
    }
}
