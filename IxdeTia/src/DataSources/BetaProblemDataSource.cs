/*
 * Builds raw SQL for pages of problems joined to their logbook entries, filtered to the current
 * board's hold setup and configuration and, optionally, by a name search. The constructor calls
 * ResetDefaultQueries, which fixes the select and count prefixes. GetFilterSql adds the where
 * clause, and ApplyFilter then appends the sort and the limit. QueryProblems stores skip and count
 * in fields that GetLimitBy reads, so it has to run before ApplyFilter for paging to apply. Count
 * uses the same filter, so the total agrees with the pages.
 */
using IxdeTia.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using IxdeTia.DataViews;
using IxdeTia.Helpers;
using IxdeTia.Extensions;
using IxdeTia.Shared;

namespace IxdeTia.DataSources
{
    public class BetaProblemDataSource : BaseNotify
    {
        private int skipProblems;
        private int countOfProblems;
        /// <summary>
        /// The {0} slot takes SQL placed between the problem table and the left join;
        /// ResetDefaultQueries fills it with an empty string. The left join keeps problems that
        /// have no logbook entry.
        /// </summary>
        public const string DEFAULTFROM = " from problem p {0} left join logbookentry le on p.apiid = le.problemid ";

        /// <summary>
        /// Distinct is needed because the left join yields one row per logbook entry, so a problem
        /// logged several times would otherwise repeat.
        /// </summary>
        private const string DEFAULTQUERY = "select distinct p.*";
        /// <summary>
        /// Counts distinct problem ids for the same reason, so the total matches the deduplicated
        /// page query.
        /// </summary>
        private const string DEFAULTCOUNTQUERY = "select count(distinct p.id)";

        public BetaProblemDataSource()
        {
            ResetDefaultQueries();
        }

        /// <summary>
        /// The outer null test skips the lock once the instance exists; the inner test stops two
        /// threads that both saw null from each creating an instance.
        /// </summary>
        public static BetaProblemDataSource Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (instance == null)
                            instance = new BetaProblemDataSource();
                    }
                }
                return instance;
            }
        }

        public string LastQuery { get; set; }
        public  string GetSort()
        {
            // The sort is fixed: the highest api id comes first.
            string sort = "p.apiid desc";
            return "order by " + sort;
        }
        /// <summary>
        /// The two board filters are always present, so the joined string is never empty. For
        /// example, setup 3, configuration 2 and the search "Crimp" give " setupid = 3 and
        /// moonboardconfigurationid = 2 and instr(lower(name), 'crimp') &gt; 0". Lowering both
        /// sides makes the match ignore case.
        /// </summary>
        private string GetFilterSql()
        {
            var filterSql = string.Empty;
            var sqlFilters = new List<string>();
            sqlFilters.Add($"setupid = {App.MyMoonboard.Holdsetup.Id}");
            sqlFilters.Add($"moonboardconfigurationid = {App.MyMoonboard.MoonBoardConfigurationId}");

            if (LastQuery.IsNotEmpty())
            {
                sqlFilters.Add($"instr(lower(name), '{LastQuery.ToLower().ToValidSql()}') > 0");
            }

            if (sqlFilters.Count > 0)
            {
                string filters = string.Join(" and ", sqlFilters).Trim();
                filterSql += " " + filters;
            }

           
            filterSql = filterSql.AddWhereIfNotEmpty();
            return filterSql;
        }

        public int Count
        {
            get
            {
                var filterSql = GetFilterSql();
                var sql = defaultCountQuery + " " + filterSql;
                return GetCount(sql);
            }
        }

        public void ProblemSearch(string query)
        {
            // Only a change that ignores case replaces the stored text, which is harmless because
            // the filter lowers it anyway.
            if (this.LastQuery?.ToLower() != query?.ToLower())
            {
                this.LastQuery = query;
            }
        }

        public IEnumerable<ProblemView> QueryProblems(int skip, int count)
        {
            // These fields must be set before ApplyFilter because GetLimitBy reads them. An
            // ArgumentOutOfRangeException makes the method return null, so callers must handle
            // null.
            this.skipProblems = skip;
            this.countOfProblems = count;
            try
            {
                return this.ApplyFilter();
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            return null;
        }

        public IEnumerable<ProblemView> ApplyFilter()
        {
            var filterSql = this.GetFilterSql();
            // The pieces follow the order SQL requires: select and from, where, order by, then
            // limit.
            var sql = defaultQuery + " " + filterSql + " " + GetSort() + " " + this.GetLimitBy();
            return App.Workunit.ProblemRepository.GetWithRawSql(sql).Select(it => ProblemView.FromEntity(it, App.MyMoonboard.UseVGrade, true));
        }

        private int GetCount(string sql)
        {
            return App.Workunit.ProblemRepository.CountWithSql(sql);
        }

        private string GetLimitBy()
        {
            // The first number is the offset. Skip 40 and count 20 return rows 41 to 60.
            return $"limit {skipProblems}, {countOfProblems}";
        }

        private string defaultQuery;
        private string defaultFromQuery;
        private string defaultCountQuery;
        private static BetaProblemDataSource instance;
        public static object SyncRoot { get; } = new object();

        public void ResetDefaultQueries()
        {
            defaultFromQuery = string.Format(DEFAULTFROM, string.Empty);
            defaultQuery = DEFAULTQUERY + this.defaultFromQuery;
            defaultCountQuery = DEFAULTCOUNTQUERY + this.defaultFromQuery;
        }
    }
}
