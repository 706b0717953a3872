/*
 * Builds and runs the logbook queries, where each result row is one climbing date with the number
 * of logbook entries on it, read from logbookentry joined to problem. A single lazily created
 * instance holds the filter state: FilterBy, SortBy, SelectedDate, SetupId and
 * MoonboardConfigurationId. GetFilterSql turns that state into a where clause, and LogbookCount
 * and QueryLogbook wrap that clause in a count or in a paged, grouped select.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Shared;

namespace IxdeTia.DataSources
{
    public class LogbookDatasource
    {
        /// <summary>
        /// Created on the first read of Instance and then shared by every caller, including
        /// LogbookDateDatasource.
        /// </summary>
        private static LogbookDatasource instance;
        static object syncRoot = new object();
        private Sort sortBy;
        private Filter filterBy;

        public int SetupId { get; set; }

        public int MoonboardConfigurationId { get; set; }

        /// <summary>
        /// Only Sort.Oldest gives oldest first; every other Sort value gives newest first.
        /// </summary>
        private string GetSort()
        {
            var sortByColumn = string.Empty;
            if (SortBy == Sort.Oldest)
                sortByColumn = $"lbe.dateclimbed asc";
            else
            {
                sortByColumn = $"lbe.dateclimbed desc";
            }

            return $"order by {sortByColumn}";
        }

        public static LogbookDatasource Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // The null check is repeated inside the lock so that two threads that both
                        // saw null still create only one instance.
                        if (instance == null)
                        {
                            instance = new LogbookDatasource();
                        }
                    }
                }

                return instance;
            }
        }

        public DateTime SelectedDate { get; set; }

        public Filter FilterBy
        {
            get => filterBy;
            set => filterBy = value;
        }

        public Sort SortBy
        {
            get => sortBy;
            set => sortBy = value;
        }


        public int LogbookCount
        {
            get
            {
                // A selected date limits the grouped result to that one date, so the count is 1
                // without running a query; this also keeps the "?" placeholder from GetFilterSql
                // out of a query that would get no argument for it.
                if (this.SelectedDate != DateTime.MinValue)
                    return 1;

                // count(distinct dateclimbed) matches the one-row-per-date grouping in
                // QueryLogbook, so the count agrees with the pages.
                var filterSql = $"select count(distinct dateclimbed) from logbookentry lbe inner join problem p on lbe.problemid = p.apiid " + GetFilterSql(SetupId, MoonboardConfigurationId);
                return App.Workunit.LogbookRepository.CountWithSql(filterSql);
            }
        }

        /// <summary>
        /// Besides building the clause, it writes the passed ids back into SetupId and
        /// MoonboardConfigurationId, storing 0 for null or non-positive values. Example: Benchmark
        /// filter, no date, setupId 15 and a null configuration give " p.isbenchmark = 1 and
        /// p.setupid = 15" before AddWhereIfNotEmpty, and MoonboardConfigurationId becomes 0.
        /// </summary>
        public string GetFilterSql(int? setupId, int? moonBoardConfigurationId)
        {
            string sql = string.Empty;
            var filters = new List<string>();
            if (FilterBy != Filter.None)
            {
                switch (FilterBy)
                {
                    case Filter.Benchmark:
                        filters.Add("p.isbenchmark = 1");
                        break;
                }
            }
            if (this.SelectedDate != DateTime.MinValue)
            {
                // The date goes in as a parameter, and QueryLogbook supplies SelectedDate as its
                // value.
                filters.Add("lbe.dateclimbed = ?");
            }

            // A lifted comparison with null is false, so a null id falls into the else branch.
            if (setupId > 0)
            {
                SetupId = setupId.Value;
                filters.Add($"p.setupid = {setupId}");
            }
            else
                SetupId = 0;

            if (moonBoardConfigurationId > 0)
            {
                MoonboardConfigurationId = moonBoardConfigurationId.Value;
                filters.Add($"p.moonboardconfigurationid = {moonBoardConfigurationId}");
            }
            else
                MoonboardConfigurationId = 0;

            if (filters.Count > 0)
            {
                var filter = string.Join(" and ", filters).Trim();
                sql += $" {filter}";
            }



            return sql.AddWhereIfNotEmpty();
        }

        public IEnumerable<LogbookSummaryView> QueryLogbook(int skip, int count)
        {


            // Passing the stored ids leaves them unchanged, because GetFilterSql writes them
            // straight back.
            var filterSql = GetFilterSql(SetupId, MoonboardConfigurationId);

            if (this.SelectedDate != DateTime.MinValue)
            {
                // This is the same statement as the other branch, but here the filter holds the
                // "?" date placeholder, so SelectedDate is passed as its argument. In limit skip,
                // count the first number is the rows skipped: skip 20 and count 10 return the 21st
                // to 30th dates.
                var sql =
                    $"select lbe.dateclimbed, count(*) as Total from logbookentry lbe inner join problem p on lbe.problemid = p.apiid {filterSql} group by lbe.dateclimbed {GetSort()} limit {skip}, {count}";

                return App.Workunit.Context.Query<LogbookSummaryView>(sql,
                    SelectedDate);
            }
            else
            {
                var sql =
                    $"select lbe.dateclimbed, count(*) as Total from logbookentry lbe inner join problem p on lbe.problemid = p.apiid {filterSql} group by lbe.dateclimbed {GetSort()} limit {skip}, {count}";

                return App.Workunit.Context.Query<LogbookSummaryView>(sql);
            }
        }
    }
}
