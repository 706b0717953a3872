/*
 * Lists the user's own problems from the myproblem table for the current hold setup and board
 * configuration, sorted by grade descending and then by name. Count runs a count over the same
 * from and where clauses and sets DataHasLoaded. QueryProblems stores skip and count for the limit
 * before ApplyFilter runs the paged select, while FindIndex and Find locate a single problem. The
 * from clause is built by ResetDefaultQueries, which the constructor calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.Shared;

namespace IxdeTia.DataSources
{
    public class MyProblemsDataSource : BaseNotify
    {
        private int skipProblems;
        private int countOfProblems;


        private static MyProblemsDataSource instance;
        public static object SyncRoot { get; } = new object();
        private string defaultQuery;
        private string defaultFromQuery;
        private string defaultCountQuery;

        /// <summary>
        /// The {0} slot receives the fragment from DatabaseHelper.GetSetupSql, placed directly
        /// after the p alias.
        /// </summary>
        public const string DEFAULTFROM = " from myproblem p {0} ";
        private const string DEFAULTQUERY = @"select p.*";
        private const string DEFAULTCOUNTQUERY = @"select count(*)";

        public string GetSort()
        {
            var sortByColumn = string.Empty;

            sortByColumn = $"p.grade desc, name asc";

            return $"order by {sortByColumn}";
        }

        private string GetFilterSql()
        {
            string sql = string.Empty;
            var filters = new List<string>();
            filters.Add($"setupid = {App.MyMoonboard.Holdsetup.Id}");
            filters.Add($"moonboardconfigurationid = {App.MyMoonboard.MoonBoardConfigurationId}");

            if (filters.Count > 0)
            {
                var filter = string.Join(" and ", filters).Trim();
                sql += $" {filter}";
            }

            return sql.AddWhereIfNotEmpty();
        }

        public static MyProblemsDataSource Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new MyProblemsDataSource();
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
                // Set only after the count query returns, so if CountWithSql throws, the flag
                // stays as it was.
                DataHasLoaded = true;
                return count;
            }
        }

        public bool DataHasLoaded { get; private set; }

        public IEnumerable<ProblemView> ApplyFilter()
        {
            var filterSql = GetFilterSql();

            var sql = defaultQuery + " " + filterSql + " " + GetSort() + " " + GetLimitBy();
            return App.Workunit.MyProblemRepository.GetWithRawSql(sql).Select(it=>ProblemView.FromEntity(it, App.MyMoonboard.UseVGrade));
        }

        public int FindIndex(int Id)
        {
            // Uses the same from, where and order as ApplyFilter but with no limit, so the result
            // is the problem's position across all pages. Example: position 25 with pages of 10
            // falls on the page fetched with skip 20.
            var sql = $"select p.id {defaultFromQuery} {GetFilterSql()} {GetSort()}";
            var index = App.Workunit.MyProblemRepository.GetWithRawSql(sql).FindIndex(it => it.Id == Id);
            return index;
        }

        public ProblemView Find(int apiId)
        {
            // The apiId value is passed straight to the repository's Find.
            return ProblemView.FromEntity(App.Workunit.MyProblemRepository.Find(apiId), App.MyMoonboard.UseVGrade);
        }

        public IEnumerable<ProblemView> QueryProblems(int skip, int count)
        {
            // GetLimitBy reads these fields, so they must be stored before ApplyFilter runs.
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

            // Reached when ApplyFilter throws ArgumentOutOfRangeException, so the caller gets
            // null.
            return null;
        }

        private int GetCount(string sql)
        {
            var result = App.Workunit.MyProblemRepository.CountWithSql(sql);

            return result;
        }

        private string GetLimitBy()
        {
            return $@"limit {skipProblems}, {countOfProblems}";
        }

        public MyProblemsDataSource()
        {
            ResetDefaultQueries();
        }

        public void ResetDefaultQueries()
        {
            // Calling this again recomputes the fragment and both queries; until then, the ones
            // built at construction are used.
            var holdsSql = DatabaseHelper.GetSetupSql(null, forMyProblems: true);
            defaultFromQuery = string.Format(DEFAULTFROM, holdsSql);

            defaultQuery = DEFAULTQUERY + defaultFromQuery;
            defaultCountQuery = DEFAULTCOUNTQUERY + defaultFromQuery;
        }
    }
}
