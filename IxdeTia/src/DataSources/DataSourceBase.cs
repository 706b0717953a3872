/*
 * Turns user-chosen filters into raw SQL for the problem list and for the list of setters, runs it
 * through the app's repositories, and saves or restores those filters under the name of
 * CurrentFilterState. ResetDefaultQueries builds select and count prefixes around a from clause
 * that holds DatabaseHelper's setup SQL for the excluded holdsets. GetFilterSql turns the filter
 * properties into one where clause. InsertDynamicLinks then adds the my-list and logbook joins
 * after "problem p", but only when a filter needs them. Page queries, counts, setter queries and
 * FindIndex all go through these same steps, so totals and pages agree. QueryProblems stores the
 * paging window that GetLimitBy reads, so it must come before ApplyFilter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AlphaChiTech.Virtualization;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.Shared;
using IxdeTia.ViewSources;
using AlphaChiTech.Virtualization.Pageing;

namespace IxdeTia.DataSources
{
    public class DataSourceBase : BaseNotify, IDataSourceBase<ProblemView>
    {
        /// <summary>
        /// These hold the paging window; QueryProblems writes them and GetLimitBy reads them.
        /// </summary>
        private int skipProblems;
        private int countOfProblems;
        private string climbMethod;
        private Shared.Filter filterBy;
        private SetterView setby;
        private VirtualizingObservableCollection<SetterView> setters;
        /// <summary>
        /// The inner subquery keeps only the logbook row with the highest apiid for each problem.
        /// Joining through it gives each problem at most one logbook row. InsertLogbookQuery adds
        /// this join as either inner or left.
        /// </summary>
        public const string FROMLOGBOOK = " join (select le.numberoftries,le.problemid from logbookentry le inner join(select max(logbookentry.apiid) as apiid from logbookentry group by logbookentry.problemid) t on t.apiid = le.apiid) le on p.apiid = le.problemid ";
        /// <summary>
        /// This join is added only when SelectedList is set; the ml.mylistid condition in
        /// GetFilterSql then narrows it to one list.
        /// </summary>
        public const string MYLISTSQUERY = " inner join mylisttoproblem ml on p.apiid = ml.problemid ";
        public const string DEFAULTFROM = " from problem p {0} ";

        private const string DEFAULTQUERY = "select p.*";
        private const string DEFAULTCOUNTQUERY = "select count(*)";

        /// <summary>
        /// The aliases Id, setby and problemcount are the columns mapped into SetterView. Setter
        /// names are upper-cased, and each setter counts the distinct problems that match the
        /// filters.
        /// </summary>
        private const string DEFAULTSETTERQUERY = "select  setbyid as Id, upper(setby) as setby, count(distinct p.id) as problemcount";
        /// <summary>
        /// Counts the distinct setters that match the filters, giving the total for setter paging.
        /// </summary>
        private const string DEFAULTSETTERCOUNTQUERY = "select count(distinct setbyid)";

        public FilterState CurrentFilterState { get; set; }

        /// <summary>
        /// Raised after QueryProblems fetches a page, and by Count when a query finds nothing while
        /// setters are loaded.
        /// </summary>
        public event EventHandler OnQueryComplete;
        /// <summary>
        /// The getter creates the list on demand, so readers never get null even after null is
        /// assigned.
        /// </summary>
        public List<int> ExcludeHoldsets 
        {
            get
            {
                if (excludeHoldsets.IsNull())
                {
                    excludeHoldsets = new List<int>();
                }
                return excludeHoldsets;
            }
            set { excludeHoldsets = value; } 
        }

        /// <summary>
        /// While CurrentFilterState is Bookmarked, null or empty values are ignored, so that view
        /// keeps its list even through ResetFilters. In any other state, every value, null
        /// included, is stored.
        /// </summary>
        public string SelectedList
        {
            get
            {
                return selectedList;
            }
            set
            {
                if(this.CurrentFilterState == Shared.FilterState.Bookmarked && value.IsNotEmpty())
                {
                    selectedList = value;
                }
                else if (this.CurrentFilterState != Shared.FilterState.Bookmarked)
                {
                    selectedList = value;
                }
            }   
        }
        /// <summary>
        /// The excluded holdsets are written into the from clause only when the default queries are
        /// rebuilt. Rebuilding them is what makes a change to ExcludeHoldsets take effect.
        /// </summary>
        public void ApplyFilterByHoldset()
        {
            ResetDefaultQueries();
        }
        /// <summary>
        /// This value must equal le.numberoftries exactly, and setting it forces an inner logbook
        /// join.
        /// </summary>
        public string LogbookFilter { get; set; }
        public string ClimbMethod
        {
            get
            {
                return climbMethod;
            }
            set
            {
                if (value != climbMethod)
                {
                    climbMethod = value;
                    this.SetPropertyChanged("ClimbMethod");
                }
            }
        }

        public SetterView Setby
        {
            get
            {
                return setby;
            }
            set
            {
                if (value != this.setby)
                {
                    setby = value;
                    this.SetPropertyChanged("Setby");
                }
            }
        }

        public string LastQuery { get; set; }
        public string LastSetterQuery { get; set; }
        /// <summary>
        /// Each read loads the stored state and applies it to the filter properties, so reading
        /// this property changes state.
        /// </summary>
        public ProblemFilterView FilterState
        {
            get { return this.LoadFilterState(); }
        }

        /// <summary>
        /// The collection is created on first use and pages setters 40 at a time from
        /// SetterViewSource. ApplyFilter and Count clear it when the problem filter changes.
        /// </summary>
        public VirtualizingObservableCollection<SetterView> Setters
        {
            get
            {
                if (setters.IsNull())
                {
                    setters = new VirtualizingObservableCollection<SetterView>(new PaginationManager<SetterView>(new SetterViewSource(), null, null, 40));
                }
                return setters;
            }
        }

        /// <summary>
        /// Returns one page of setters under the current problem filters, ordered by most matching
        /// problems first. An ArgumentOutOfRangeException returns null.
        /// </summary>
        public IEnumerable<SetterView> QuerySetters(int skip, int count)
        {
            try
            {
                // The where clause goes in {1} because "group by" must follow where and precede
                // "order by" and "limit". The joins are inserted after the string is complete
                // because they are placed relative to "problem p".
                var sql = InsertDynamicLinks(string.Format("{0} {1} group by setbyid order by problemcount desc limit {2}, {3}", defaultSetterQuery, GetFilterSql(), skip, count));
                return App.Workunit.Context.Query<SetterView>(sql);
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            return null;
        }

        public int SetterCount
        {
            get
            {
                var filterSql = GetFilterSql();
                var sql = InsertDynamicLinks(defaultSetterCountQuery + " " + filterSql);
                return GetCount(sql);
            }
        }

        private int lowGrade;
        /// <summary>
        /// LowGrade and HighGrade are indexes into GradeView.All. Setting either one recomputes
        /// gradesForQuery through FilterGrades before notifying. Code that writes the backing field
        /// directly skips both steps.
        /// </summary>
        public int LowGrade 
        { 
            get => lowGrade;
            set
            {
                if (lowGrade != value)
                {
                    lowGrade = value;
                    this.FilterGrades();
                    this.SetPropertyChanged("LowGrade");
                }
            }
        }

        private int highGrade;
        public int HighGrade
        {
            get => highGrade;
            set
            {
                if (highGrade != value)
                {
                    highGrade = value;
                    this.FilterGrades();
                    this.SetPropertyChanged("HighGrade");
                }
            }
        }
        private List<int> excludeHoldsets;

        /// <summary>
        /// Holds the previous FilterBy value, which the FilterBy setter records.
        /// </summary>
        private Shared.Filter oldFilter;

        /// <summary>
        /// Newest, and any value without a case, falls to the default of descending apiid. The
        /// secondary keys order ties within the primary key.
        /// </summary>
        public string GetSort()
        {         
            string sort;
            switch (this.SortBy)
            {
                case Sort.Hardest:
                    sort = "p.grade desc, p.apiid desc, name asc";
                    break;
                case Sort.Easiest:
                    sort = " p.grade, p.apiid desc, name";
                    break;
                case Sort.MostRepeats:
                    sort = "p.repeats desc, name desc";
                    break;
                case Sort.LeastRepeats:
                    sort = "p.repeats, name";
                    break;
                case Sort.Rating:
                    sort = " userrating desc, p.repeats desc, name asc";
                    break;
                case Sort.Oldest:
                    sort = " p.apiid asc";
                    break;
                default:
                    sort = "p.apiid desc";
                    break;
            }
            return "order by " + sort;
        }

        /// <summary>
        /// Clearing Setters makes the setter list reload under the new filters. SaveFilterState
        /// stores the filters that were just applied.
        /// </summary>
        public IEnumerable<ProblemView> ApplyFilter()
        {
            var filterSql = this.GetFilterSql();
            var sql = InsertDynamicLinks(defaultQuery + " " + filterSql + " " + GetSort() + " " + this.GetLimitBy());
           
            var data = App.Workunit.ProblemRepository.GetWithRawSql(sql).Select(it => ProblemView.FromEntity(it, App.MyMoonboard.UseVGrade, true));
            Setters.Clear();
            this.SaveFilterState();   

            return data;
        }


        /// <summary>
        /// A null list means no grade condition is added.
        /// </summary>
        private List<GradeView> gradesForQuery;
        /// <summary>
        /// The setup and configuration conditions are always added, and every other condition is
        /// joined to them with "and". Conditions that use le.* depend on InsertLogbookQuery adding
        /// the logbook join for the same filter values.
        /// </summary>
        private string GetFilterSql()
        {
            var filterSql = string.Empty;
            var sqlFilters = new List<string>();
            sqlFilters.Add($"setupid = {App.MyMoonboard.Holdsetup.Id}");
            sqlFilters.Add($"moonboardconfigurationid = {App.MyMoonboard.MoonBoardConfigurationId}");

            // Once the filter has moved away from SetbyMe, the remembered previous filter is
            // cleared to None.
            if (this.oldFilter == Shared.Filter.SetbyMe && this.oldFilter != this.FilterBy)
            {
                this.oldFilter = Shared.Filter.None;
            }
            // The Logbook filter takes a separate branch: it keeps only problems that have a
            // logbook entry, and only the Setby condition still applies within it.
            if (FilterBy != Shared.Filter.Logbook)
            {
                if (FilterBy == Shared.Filter.Benchmark)
                {
                    sqlFilters.Add($"isbenchmark = 1");
                }

                if (FilterBy == Shared.Filter.Master)
                {
                    sqlFilters.Add($"ismaster = 1");
                }

                if (FilterBy == Shared.Filter.BetaVideo)
                {
                    sqlFilters.Add($"hasbetavideo = 1");
                }

                if (FilterBy == Shared.Filter.Projects)
                {
                    sqlFilters.Add($"le.numberoftries = 'Project'");
                }

                if (FilterBy == Shared.Filter.UnRepeated)
                {
                    sqlFilters.Add($"repeats = 0");
                }

                // SetbyMe takes precedence over an explicitly chosen Setby.
                if (FilterBy == Shared.Filter.SetbyMe)
                {
                    sqlFilters.Add($"setbyid = '{App.Climber.UserId}'");
                }
                else if (Setby.IsNotNull())
                {
                    sqlFilters.Add($"setbyid = '{Setby.Id?.ToValidSql()}'");
                }
                // Keeps problems that have no logbook entry or only a project entry, and drops the
                // user's own problems. It is skipped under Projects, which already restricts to
                // project entries.
                if (ExcludeMyRepeats &&  FilterBy != Shared.Filter.Projects) 
                {
                    sqlFilters.Add($"(le.numberoftries is null or le.numberoftries = 'Project')");
                    sqlFilters.Add($"setbyid != '{App.Climber.UserId}'");
                }
            }
            else
            {
                sqlFilters.Add($"le.numberoftries is not null");
                if (Setby.IsNotNull())
                {
                    sqlFilters.Add($"setbyid = '{Setby.Id?.ToValidSql()}'");
                }
            }

            // No condition is added when the list is null or empty, or when it covers every grade.
            // For two grades A and B, joining with "', '" inside the outer quotes gives p.grade IN
            // ('A', 'B').
            if (gradesForQuery.IsNotNull() && gradesForQuery.Count > 0 && gradesForQuery.Count != GradeView.All.Count)
            {
                if (gradesForQuery.Count == 1)
                {
                    sqlFilters.Add($"p.grade = '{gradesForQuery[0].Description}'");
                }
                else
                {
                    var grades = string.Join("', '", gradesForQuery.Select(it => it.Description));
                    sqlFilters.Add($"p.grade IN ('{grades}')");
                }
            }
            if (LastQuery.IsNotEmpty()) 
            {
                sqlFilters.Add($"instr(lower(name), '{LastQuery.ToLower().ToValidSql()}') > 0");
            }

            if (LastSetterQuery.IsNotEmpty())
            {
                sqlFilters.Add($"instr(lower(setby), '{LastSetterQuery.ToLower().ToValidSql()}') > 0");
            }

            // An explicit climb method wins. Otherwise, when footholds are turned off, only the
            // two methods listed here are allowed.
            if (ClimbMethod.IsNotEmpty())
            {
                sqlFilters.Add($"method = '{ClimbMethod.ToValidSql()}'");
            }
            else if (!App.MyMoonboard.UseFootHolds)
            {
                sqlFilters.Add("method in ('Feet follow hands' ,'Footless + kickboard')");
            }

            if (LogbookFilter.IsNotEmpty())
            {
                sqlFilters.Add($"le.numberoftries = '{LogbookFilter.ToValidSql()}'");
            }
            
            if (SelectedList.IsNotEmpty())
            {
                // The list name is passed as a lowercase parameter. Deleted lists are skipped,
                // with a null state counting as 0, and the list must match the board's hold setup
                // ApiId and configuration.
                var list = App.Workunit.MyListRepository.FindBySql($"select * from mylist where lower(name) = ? and ifnull(state, 0) != {(int)Shared.State.Deleted} and HoldsetupId = {App.MyMoonboard.Holdsetup.ApiId} and configurationid = {App.MyMoonboard.MoonBoardConfigurationId} order by name", SelectedList.ToLower());
                if (list.IsNotNull())
                {
                    sqlFilters.Add($"ml.mylistid = {list.Id}");
                }
                else if(SelectedList == AppSettings.RecentProblemListName)
                {
                    var bookmarkList = App.Workunit.MyListRepository.CreateBookmarkedList();
                    sqlFilters.Add($"ml.mylistid = {bookmarkList.Id}");
                }
            }

            if (sqlFilters.Count > 0)
            {
                string filters = string.Join(" and ", sqlFilters).Trim();
                filterSql += " " + filters;
            }
            filterSql = filterSql.AddWhereIfNotEmpty();
            return filterSql;
        }
        public bool ExcludeMyRepeats { get; set; }
        /// <summary>
        /// Runs the full filtered, sorted query without a limit, fetching only apiid. It returns
        /// the position of Id in that ordering.
        /// </summary>
        public int FindIndex(int Id)
        {
            string sql = InsertDynamicLinks("select p.apiid " + defaultFromQuery + " " + this.GetFilterSql() + " " + this.GetSort());
            var results = App.Workunit.ProblemRepository.GetWithRawSql(sql);
            return results.FindIndex(it => it.ApiId == Id);
        }

        /// <summary>
        /// Looks up a single problem by api id alone and ignores every filter.
        /// </summary>
        public ProblemView Find(int Id)
        {
            return ProblemView.FromEntity(App.Workunit.ProblemRepository.FindBySql("select * from problem where apiid = ? limit 1", Id), App.MyMoonboard.UseVGrade, true);
        }

        public int Count 
        { 
            get
            {
                var filterSql = GetFilterSql();
                var sql = InsertDynamicLinks(defaultCountQuery + " " + filterSql);
                int count = GetCount(sql);
                // When the filters match nothing but setters are still loaded, the stale setters
                // are cleared and listeners are notified. The state is saved only if a stored
                // state was loaded earlier.
                if (count == 0  && this.Setters.Count > 0)
                {
                    this.Setters.Clear();
                    this.OnQueryComplete?.Invoke(this, EventArgs.Empty);
                    if (this.statedLoaded)
                    {
                        this.SaveFilterState();
                    }
                }
                DataHasLoaded = true;
                return count;
            }
        }

        public Sort SortBy { get; set; }

        public Shared.Filter FilterBy { 
            get 
            {
                return this.filterBy;
            } 
            set
            {
                // The previous value is recorded on every assignment, even when the value does not
                // change.
                this.oldFilter = this.filterBy;
                this.filterBy = value;
            }
        }
        string selectedList;
        public void ProblemSearch(string query)
        {
            // Only a change that ignores case replaces the stored text; the filter lowers it
            // anyway.
            if (this.LastQuery?.ToLower() != query?.ToLower())
            {
                this.LastQuery = query;
            }
        }

        public void SetterSearch(string query)
        {
            if (this.LastSetterQuery?.ToLower() != query?.ToLower())
            {
                this.LastSetterQuery = query;
            }
        }

        public bool FiltersAreDefault
        {
            get 
            {
                // These checks mirror the values that ResetFilters sets.
                return  this.gradesForQuery.IsNull() && 
                        this.lowGrade == 0 &&
                        this.highGrade == GradeView.All.Count - 1 &&
                        this.ExcludeHoldsets.Count == 0 &&
                        this.Setby.IsNull() &&
                        this.FilterBy == Shared.Filter.None &&
                        this.ClimbMethod.IsEmpty() &&
                        this.LogbookFilter.IsEmpty() &&
                        this.ExcludeMyRepeats == false &&
                        this.SortBy == Sort.Newest &&
                        this.LastQuery.IsNull() &&
                        this.LastSetterQuery.IsNull() &&
                        this.SelectedList.IsNull() ;
                        
            }
        }

        public bool DataHasLoaded { get; set; }
        /// <summary>
        /// The grade fields are written directly to avoid FilterGrades, and notifications are then
        /// raised by hand. ExcludeHoldsets is cleared before ResetDefaultQueries, so the rebuilt
        /// from clause has no exclusions.
        /// </summary>
        public void ResetFilters()
        {
            this.gradesForQuery = null;
            this.lowGrade = 0;
            this.highGrade = GradeView.All.Count - 1;
            this.Setby = null;
            this.FilterBy = Shared.Filter.None;
            this.SortBy = Sort.Newest;
            this.ExcludeMyRepeats = false;
            this.LastQuery = null;
            this.LastSetterQuery = null;
            this.ClimbMethod = null;
            this.LogbookFilter = null;
            this.SelectedList = null;
            this.ExcludeHoldsets.Clear();
            this.SaveFilterState();
            this.SetPropertyChanged("LowGrade");
            this.SetPropertyChanged("HighGrade");
            ResetDefaultQueries();
        }

        /// <summary>
        /// Records whether the last LoadFilterState found stored state; Count uses it to decide
        /// whether to save.
        /// </summary>
        private bool statedLoaded = false;
        public ProblemFilterView LoadFilterState()
        {
            // State is stored per CurrentFilterState name, so each view keeps its own filters.
            var state = ProblemFilterView.GetState(this.CurrentFilterState.ToString());
            this.statedLoaded = state.HasState;
            if (state.HasState)
            {
                if (state.SetbyId.IsNotEmpty())
                {
                    // An empty stored setter leaves the current Setby as it is.
                    this.Setby = SetterView.FromUserId(state.SetbyId);
                }
                FilterGrades(state.MinGrade, state.MaxGrade);
                this.ExcludeMyRepeats = state.ExcludeMyRepeats;
                // Enum.Parse throws if the stored text is not a member of the enum.
                this.FilterBy = (Shared.Filter)Enum.Parse(typeof(Shared.Filter), state.Filter);
                this.SortBy = (Sort)Enum.Parse(typeof(Sort), state.SortedBy);
                this.ClimbMethod = state.ClimbMethod;
                this.LogbookFilter = state.LogbookFilter;
                this.SelectedList = state.SelectedList;
                // An empty stored list leaves the current exclusions as they are.
                if (state.ExcludedHoldsets.IsNotNullAndHasItems())
                {
                    this.ExcludeHoldsets = state.ExcludedHoldsets;
                }
            }
            else
            {
                // With no stored state, only the grade indexes are reset, and gradesForQuery is
                // left unchanged.
                this.lowGrade = 0;
                this.highGrade = GradeView.All.Count - 1;
            }
            
            return state;
        }

        public void SaveFilterState()
        {
            // Indexes past the end are clamped through the property setters, so FilterGrades runs
            // again. For example, with 10 grades, a HighGrade of 12 becomes 9.
            if (HighGrade > GradeView.All.Count - 1)
            {
                HighGrade = GradeView.All.Count - 1;
            }
            if (LowGrade > GradeView.All.Count - 1)
            {
                LowGrade = GradeView.All.Count - 1;
            }
            var state = new ProblemFilterView
            {
                Filter = this.FilterBy.ToString(),
                SetbyId = this.Setby?.Id,
                ExcludeMyRepeats = this.ExcludeMyRepeats,
                SortedBy = this.SortBy.ToString(),
                MinGrade = GradeView.All[LowGrade],
                MaxGrade = GradeView.All[HighGrade],
                ClimbMethod = this.ClimbMethod,
                LogbookFilter = this.LogbookFilter,
                SelectedList = this.SelectedList,
                ExcludedHoldsets = this.ExcludeHoldsets
            };
            state.Update(this.CurrentFilterState.ToString());
        }
        /// <summary>
        /// Called with two grade strings, it looks up their indexes, and an unknown low grade falls
        /// back to the full range. Called with no arguments, it reads the grade strings from the
        /// current indexes.
        /// </summary>
        private void FilterGrades(string gradeFrom = null, string gradeTo = null)
        {
            if (gradeFrom.IsNotEmpty() && gradeTo.IsNotEmpty())
            {
                lowGrade = GradeView.All.IndexOf(gradeFrom);
                if (lowGrade < 0)
                {
                    lowGrade = 0;
                    highGrade = GradeView.All.Count - 1;
                }
                else
                {
                    highGrade = GradeView.All.IndexOf(gradeTo);
                }
            }
            else
            {
              gradeFrom = GradeView.All.ElementAt(lowGrade);
                gradeTo = GradeView.All.ElementAt(highGrade);
            }
            // A full range (given or current) means no grade filter, so the list is left null, which
            // FiltersAreDefault relies on.
            if (lowGrade == 0 && (GradeView.All.Count - 1) == highGrade)
            {
                this.gradesForQuery = null;
                return;
            }
            // With V grades, the list starts at the first entry whose VGrade equals gradeFrom and
            // runs through the entry matching gradeTo. Otherwise it is taken by index: low 2 and
            // high 4 give the three entries at 2, 3 and 4.
            if (App.MyMoonboard.UseVGrade)
                gradesForQuery = GradeView.VAndFontGrades.SkipWhile(it => it.VGrade != gradeFrom).TakeUntilInclusive(it => it.VGrade == gradeTo).ToList();
            else
                gradesForQuery = GradeView.VAndFontGrades.GetRange(lowGrade, highGrade - lowGrade + 1);

        }

        public IEnumerable<ProblemView> QueryProblems(int skip, int count)
        {
            this.skipProblems = skip;
            this.countOfProblems = count;
            try
            {
                var data = this.ApplyFilter();

                // Listeners are notified only after ApplyFilter has built the page and saved the
                // state.
                this.OnQueryComplete?.Invoke(this, EventArgs.Empty);

                return data;
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            return null;
        }

        private int GetCount(string sql)
        {
            return App.Workunit.ProblemRepository.CountWithSql(sql);
        }

        private string GetLimitBy()
        {
            return $"limit {skipProblems}, {countOfProblems}";
        }

        private string defaultQuery;
        private string defaultFromQuery;
        private string defaultCountQuery;
        private string defaultSetterQuery;
        private string defaultSetterCountQuery;

        public void ResetDefaultQueries()
        {
            // All five prefixes share this from clause, so they must be rebuilt together whenever
            // ExcludeHoldsets changes.
            var setupSql = DatabaseHelper.GetSetupSql(this.ExcludeHoldsets);
            defaultFromQuery = string.Format(DEFAULTFROM, setupSql);
            defaultQuery = DEFAULTQUERY + this.defaultFromQuery;
            defaultCountQuery = DEFAULTCOUNTQUERY + this.defaultFromQuery;
            defaultSetterQuery = DEFAULTSETTERQUERY + this.defaultFromQuery;
            defaultSetterCountQuery = DEFAULTSETTERCOUNTQUERY + this.defaultFromQuery;
        }

        /// <summary>
        /// Both joins are placed relative to the text "problem p", so this step runs on finished
        /// query strings.
        /// </summary>
        private string InsertDynamicLinks(string sql)
        {
            sql = InsertMyListQuery(sql);
            sql = InsertLogbookQuery(sql);
            return sql;
        }

        private string InsertMyListQuery(string sql)
        {
            if (SelectedList.IsNotEmpty())
            {
                sql = sql.InjectAfter("problem p", MYLISTSQUERY);
            }
            return sql;
        }

        private string InsertLogbookQuery(string sql)
        {
            // The join is inner for Logbook or a LogbookFilter, which keeps only logged problems.
            // It is left for Projects and ExcludeMyRepeats, where "le.numberoftries is null" must
            // still match unlogged problems.
            string join = this.FilterBy == Shared.Filter.Logbook || LogbookFilter.IsNotEmpty() ? "inner" : "left";
            // These four cases are exactly the filters that add le.* conditions in GetFilterSql;
            // without the join, those conditions would have no le table.
            if (this.FilterBy == Shared.Filter.Projects || this.FilterBy == Shared.Filter.Logbook || ExcludeMyRepeats || LogbookFilter.IsNotEmpty())
            {
                sql = sql.InjectAfter("problem p", join + " " + FROMLOGBOOK);
            }
            return sql;
        }
    }
}
