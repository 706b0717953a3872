/*
 * Backs the logbook screen. It builds a chart summary of logged problems grouped by grade and
 * number of tries, and it feeds two paged lists of logbook groups. Its commands add, delete,
 * filter, sort and refresh entries through a REST API and the local repository. Filter and sort
 * state lives in two places. The shared LogbookDatasource instance holds the date, data filter,
 * sort and ids that the SQL builder and the paging sources read, and this view model holds the
 * bound UI flags. A change that affects data updates the datasource, rebuilds the chart cache with
 * CreateLogbookCache and clears both paged collections. Remote deletes and refreshes change the
 * local repository first, then go through ClearAndReset on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AlphaChiTech.Virtualization;
using FluentValidation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using IxdeTia.Data.Entities;
using IxdeTia.DataSources;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.Pages;
using IxdeTia.Shared;
using IxdeTia.UI;
using IxdeTia.ViewSources;
using Xamarin.Forms;

namespace IxdeTia.ViewModels
{
    public class LogbookViewModel : BaseViewModel
    {
        /// <summary>
        /// Returns the board name only when the name is non-empty and the board has a positive
        /// directory id. Otherwise it returns a prompt, so a named board with id 0 still shows the
        /// prompt.
        /// </summary>
        public string SelectedMoonBoard
        {
            get
            {
                if (App.MyMoonboard.Name.IsNotEmpty() && App.MyMoonboard.MoonBoardDirectoryId > 0)
                {
                    return App.MyMoonboard.Name ?? string.Empty;
                }
                else
                {
                    return "SELECT MOONBOARD";
                }
            }
        }

        /// <summary>
        /// Set only by TabChangedCommand, so the share option follows the active tab.
        /// </summary>
        private bool showShare;

        #region Properties

        /// <summary>
        /// Reads the app-level hold setup list on each access rather than keeping its own.
        /// </summary>
        public List<HoldsetupView> Holdsetups => App.Holdsetups;

        /// <summary>
        /// The date group last picked in LogbookDateSelectedCommand. GetLogbookEntries reads its
        /// DateClimbed and adds entries to it, so it must be set before GetLogbookEntries runs.
        /// </summary>
        private LogbookSummaryView selectedLogbookSummaryView;

        private HoldsetupView selectedHoldsetup;

        /// <summary>
        /// True only when a hold setup is selected and its configuration list is non-null with at
        /// least one item. A setup with an empty list counts as having no configuration.
        /// </summary>
        public override bool HasMoonBoardConfiguration
        {
            get
            {
                if (SelectedHoldsetup.IsNotNull() && SelectedHoldsetup.MoonBoardConfigurations.IsNotNullAndHasItems())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public List<MoonBoardConfigurationView> MoonBoardConfigurations => SelectedHoldsetup?.MoonBoardConfigurations;

        private MoonBoardConfigurationView selectedMoonBoardConfiguration;

        /// <summary>
        /// Configuration used as the second id passed to GetFilterSql when the chart cache is
        /// built.
        /// </summary>
        public MoonBoardConfigurationView SelectedMoonBoardConfiguration
        {
            get => selectedMoonBoardConfiguration;

            set
            {
                // Compares by reference. Any real change re-queries the chart cache and clears
                // both paged lists, so they reload under the new configuration.
                if (selectedMoonBoardConfiguration != value)
                {
                    selectedMoonBoardConfiguration = value;
                    RaisePropertyChanged("SelectedMoonBoardConfiguration");
                    CreateLogbookCache();
                    LogbookOverview.Clear();
                    LogbookDatesClimbed.Clear();
                }
            }
        }

        public HoldsetupView SelectedHoldsetup
        {
            get => selectedHoldsetup;

            set
            {
                // Compares by Description rather than by reference, so a different instance with
                // the same description is ignored. Null to null is also no change.
                if (selectedHoldsetup?.Description != value?.Description)
                {
                    selectedHoldsetup = value;
                    // Clearing the configuration first keeps the cache query below from filtering
                    // on a configuration of the previous setup. When a configuration was selected,
                    // its own setter also rebuilds the cache and clears the lists before this
                    // setter does the same.
                    SelectedMoonBoardConfiguration = null;
                    CreateLogbookCache();
                    LogbookOverview.Clear();
                    LogbookDatesClimbed.Clear();
                    RaisePropertyChanged("SelectedHoldsetup");
                    // The configuration list and HasMoonBoardConfiguration are computed from the
                    // setup, so they must be re-announced by hand.
                    RaisePropertyChanged("MoonBoardConfigurations");
                    RaisePropertyChanged("HasMoonBoardConfiguration");
                }
            }
        }

        public bool ShowShare
        {
            get => showShare;

            set
            {
                showShare = value;
                RaisePropertyChanged("ShowShare");
            }
        }

        /// <summary>
        /// The three rating flags act as a group: RatingCommand clears all three, then sets at most
        /// one.
        /// </summary>
        private bool isPoor;

        public bool IsPoor
        {
            get => isPoor;

            set
            {
                isPoor = value;
                RaisePropertyChanged("IsPoor");
            }
        }

        private bool isGood;

        public bool IsGood
        {
            get => isGood;

            set
            {
                isGood = value;
                RaisePropertyChanged("IsGood");
            }
        }

        private bool isClassic;

        public bool IsClassic
        {
            get => isClassic;

            set
            {
                isClassic = value;
                RaisePropertyChanged("IsClassic");
            }
        }

        /// <summary>
        /// True when the draft entry's tries text is exactly "Project". Reading it also turns
        /// CanSuggestBenchmark off in that case, so each read can change that flag.
        /// </summary>
        public bool IsAProject
        {
            get
            {
                bool isProject = Logbook?.NumberOfTries == "Project";
                if (isProject)
                {
                    CanSuggestBenchmark = false;
                }

                return isProject;
            }
        }

        public bool IsNotFirstAscent
        {
            get
            {
                // Compares trimmed, upper-cased ids, so " abc" and "ABC" match. If both sides are
                // null the result is false, so a missing problem with no user id counts as the
                // user's own set.
                bool notFirstAscent = CurrentProblem?.SetbyId?.Trim().ToUpper() != App.Climber.UserId?.Trim().ToUpper();
                // When the user set the problem, benchmark suggestions are switched off as a side
                // effect of reading this property.
                if (!notFirstAscent)
                {
                    CanSuggestBenchmark = false;
                }

                return notFirstAscent;
            }
        }

        /// <summary>
        /// Set from CurrentProblem's setter and cleared by the IsAProject and IsNotFirstAscent
        /// getters, so its value depends on which of these ran last.
        /// </summary>
        private bool canSuggestBenchmark = false;

        public bool CanSuggestBenchmark
        {
            get
            {
                return canSuggestBenchmark;
            }

            set
            {
                if (value != canSuggestBenchmark)
                {
                    canSuggestBenchmark = value;
                    RaisePropertyChanged("CanSuggestBenchmark");
                }
            }
        }

        /// <summary>
        /// Starts true to match the initial "no data filter" state. ApplyFilterBy sets this flag
        /// again whenever the cache has rows.
        /// </summary>
        private bool isFilteredByNone = true;

        public bool IsFilteredByNone
        {
            get
            {
                return isFilteredByNone;
            }

            set
            {
                if (value != isFilteredByNone)
                {
                    isFilteredByNone = value;
                    RaisePropertyChanged("IsFilteredByNone");
                }
            }
        }

        private bool isFilteredByBenchmark;

        public bool IsFilteredByBenchmark
        {
            get
            {
                return isFilteredByBenchmark;
            }

            set
            {
                if (value != isFilteredByBenchmark)
                {
                    isFilteredByBenchmark = value;
                    RaisePropertyChanged("IsFilteredByBenchmark");
                }
            }
        }

        /// <summary>
        /// Writing this field directly skips the change notification that SortedBy raises.
        /// </summary>
        public Sort sortedBy;

        public Sort SortedBy
        {
            get
            {
                return sortedBy;
            }

            set
            {
                if (value != sortedBy)
                {
                    sortedBy = value;
                    RaisePropertyChanged("SortedBy");
                }
            }
        }

        /// <summary>
        /// This flag and IsSortedByOldest form a pair. ApplySortToUI clears both, then sets exactly
        /// one.
        /// </summary>
        private bool isSortedByNewest = true;

        public bool IsSortedByNewest
        {
            get
            {
                return isSortedByNewest;
            }

            set
            {
                if (value != isSortedByNewest)
                {
                    isSortedByNewest = value;
                    RaisePropertyChanged("IsSortedByNewest");
                }
            }
        }

        private bool isSortedByOldest = false;

        public bool IsSortedByOldest
        {
            get
            {
                return isSortedByOldest;
            }

            set
            {
                if (value != isSortedByOldest)
                {
                    isSortedByOldest = value;
                    RaisePropertyChanged("IsSortedByOldest");
                }
            }
        }

        /// <summary>
        /// Axis step for the summary chart. ApplyFilterBy sets it to 50, 5 or 2 from SummaryMax.
        /// </summary>
        private double chartInterval = 5d;

        public double ChartInterval
        {
            get => chartInterval;

            set
            {
                chartInterval = value;
                RaisePropertyChanged("ChartInterval");
            }
        }

        private bool showLabels = true;

        /// <summary>
        /// Chart grouping chosen by FilterCommand. Grade selects the grade summary, and every other
        /// value selects the tries summary.
        /// </summary>
        private Shared.Filter filteredBy;

        /// <summary>
        /// Data filter, either None or Benchmark. FilterCommand mirrors it into
        /// LogbookDatasource.FilterBy, which the queries read.
        /// </summary>
        private Shared.Filter dataFilteredBy;

        private Shared.Filter DataFilteredBy
        {
            get => dataFilteredBy;

            set
            {
                dataFilteredBy = value;
                RaisePropertyChanged("DataFilteredBy");
            }
        }

        private bool showCalendarPanel;

        public bool ShowCalendarPanel
        {
            get => showCalendarPanel;

            set
            {
                showCalendarPanel = value;
                RaisePropertyChanged("ShowCalendarPanel");
            }
        }

        private string selectedLogbookEntryDate;

        public string SelectedLogbookEntryDate
        {
            get => selectedLogbookEntryDate;

            set
            {
                selectedLogbookEntryDate = value;
                RaisePropertyChanged("SelectedLogbookEntryDate");
            }
        }

        /// <summary>
        /// True only while the cache field is still null, before CreateLogbookCache assigns it. An
        /// empty list returned by the query counts as not empty here.
        /// </summary>
        public bool CacheIsEmpty
        {
            get => logbookcache.IsNull();
        }

        private bool noLogbookEntries = true;

        public bool NoLogbookEntries
        {
            get => noLogbookEntries;

            set
            {
                if (value != noLogbookEntries)
                {
                    noLogbookEntries = value;
                    RaisePropertyChanged("NoLogbookEntries");
                }
            }
        }

        /// <summary>
        /// Rows of upper-cased grade, tries text and count produced by CreateLogbookCache.
        /// ApplyFilterBy reads them to render the chart.
        /// </summary>
        private List<LogbookDataChartView> logbookcache;

        private LogbookEntryView logbook;

        /// <summary>
        /// Created on first read with today's date as DateClimbed. Cleanup sets it to null, so the
        /// next read starts a fresh draft entry.
        /// </summary>
        public LogbookEntryView Logbook
        {
            get
            {
                if (logbook.IsNull())
                {
                    logbook = new LogbookEntryView { DateClimbed = DateTime.Now };
                }

                return logbook;
            }
            set
            {
                logbook = value;
            }
        }

        /// <summary>
        /// Every change also sets the chart title. For example, Grade gives "Summary by Grade".
        /// </summary>
        public Shared.Filter FilteredBy
        {
            get
            {
                return filteredBy;
            }

            set
            {
                if (value != filteredBy)
                {
                    filteredBy = value;
                    SummaryTitle = $"Summary by {value}";
                    RaisePropertyChanged("FilteredBy");
                }
            }
        }

        private string filterMessage;

        public string FilterMessage
        {
            get
            {
                return filterMessage;
            }

            set
            {
                if (filterMessage != value)
                {
                    filterMessage = value;
                    RaisePropertyChanged("FilterMessage");
                }
            }
        }

        public bool ShowLabels
        {
            get
            {
                return showLabels;
            }

            set
            {
                if (value != showLabels)
                {
                    showLabels = value;
                    RaisePropertyChanged("ShowLabels");
                }
            }
        }

        private bool showSummaryLabels = false;

        public bool ShowSummaryLabels
        {
            get
            {
                return showSummaryLabels;
            }

            set
            {
                if (value != showSummaryLabels)
                {
                    showSummaryLabels = value;
                    RaisePropertyChanged("ShowSummaryLabels");
                }
            }
        }

        public bool isFilteredByGrade = false;

        public bool IsFilteredByGrade
        {
            get
            {
                return isFilteredByGrade;
            }

            set
            {
                if (value != isFilteredByGrade)
                {
                    isFilteredByGrade = value;
                    RaisePropertyChanged("IsFilteredByGrade");
                }
            }
        }

        public bool isFilteredByTries = false;

        public bool IsFilteredByTries
        {
            get
            {
                return isFilteredByTries;
            }

            set
            {
                if (value != isFilteredByTries)
                {
                    isFilteredByTries = value;
                    RaisePropertyChanged("IsFilteredByTries");
                }
            }
        }

        public bool isFilteredByDate = false;

        public bool IsFilteredByDate
        {
            get
            {
                return isFilteredByDate;
            }

            set
            {
                if (value != isFilteredByDate)
                {
                    isFilteredByDate = value;
                    RaisePropertyChanged("IsFilteredByDate");
                }
            }
        }

        private bool refreshLogbook = false;

        public bool RefreshLogbook
        {
            get
            {
                return refreshLogbook;
            }

            set
            {
                if (refreshLogbook != value)
                {
                    refreshLogbook = value;
                    RaisePropertyChanged("RefreshLogbook");
                }
            }
        }

        private bool showSummary;

        public bool ShowSummary
        {
            get
            {
                return showSummary;
            }

            set
            {
                if (showSummary != value)
                {
                    showSummary = value;
                    RaisePropertyChanged("ShowSummary");
                }
            }
        }

        private VirtualizingObservableCollection<LogbookSummaryView> logbookDatesClimbed;

        /// <summary>
        /// Created on first read, backed by a pagination manager over LogbookDateViewSource.
        /// Callers Clear it after filter, date or sort changes.
        /// </summary>
        public VirtualizingObservableCollection<LogbookSummaryView> LogbookDatesClimbed
        {
            get
            {
                if (logbookDatesClimbed.IsNull())
                {
                    logbookDatesClimbed = new VirtualizingObservableCollection<LogbookSummaryView>(new AlphaChiTech.Virtualization.Pageing.PaginationManager<LogbookSummaryView>(new LogbookDateViewSource()));
                }

                return logbookDatesClimbed;
            }
        }

        private IList<Color> chartColors;

        public IList<Color> ChartColors
        {
            get { return chartColors; }

            set
            {
                if (chartColors != value)
                {
                    chartColors = value;
                    RaisePropertyChanged("ChartColors");
                }
            }
        }

        #endregion Properties

        /// <summary>
        /// Single-colour palettes. The grade branch of ApplyFilterBy assigns colors to ChartColors.
        /// </summary>
        private readonly IList<Color> tryColors = new List<Color> { AppSettings.MoonLightOrangeColor };
        private readonly IList<Color> colors = new List<Color> { AppSettings.MoonLightOrangeColor };

        /// <summary>
        /// Renders the cached rows into LogbookSummary. It does nothing but hide the progress
        /// indicator when the cache is null or empty.
        /// </summary>
        private void ApplyFilterBy()
        {
            if (logbookcache.IsNotNull() && logbookcache.Count > 0)
            {
                // SummaryMax is zeroed before rendering and read after the render call to choose
                // the axis interval.
                SummaryMax = 0;
                IEnumerable<ChartView> results = null;
                // All filter flags are cleared first, so only the ones set below stay true. A data
                // filter other than None or Benchmark leaves both data flags false.
                ResetFilters();

                switch (DataFilteredBy)
                {
                    case Shared.Filter.None:
                        IsFilteredByNone = true;
                        break;

                    case Shared.Filter.Benchmark:
                        IsFilteredByBenchmark = true;
                        break;
                }

                // Any grouping other than Grade, including the Clear value set in the constructor,
                // renders the tries summary.
                if (FilteredBy == Shared.Filter.Grade)
                {
                    IsFilteredByGrade = true;
                    ChartColors = colors;
                    results = RenderGradeSummary(logbookcache);
                }
                else
                {
                    IsFilteredByTries = true;
                    results = RenderTrySummary(logbookcache);
                }

                LogbookSummary = results.ToObservableCollection();
                // Worked values: a maximum of 120 gives a step of 50, 10 or 8 gives 2, and 40
                // gives 5. Exactly 100 falls into the first branch.
                if (SummaryMax >= 100)
                {
                    ChartInterval = 50;
                }
                else if (SummaryMax <= 10)
                {
                    ChartInterval = 2;
                }
                else
                {
                    ChartInterval = 5;
                }
            }

            // Runs even when there was nothing to render, so a pending progress indicator is
            // always cleared here.
            ShowProgress = false;
        }

        /// <summary>
        /// Re-queries the local database for chart rows and then re-renders. Setters and commands
        /// call it after any change to setup, configuration, date or filter.
        /// </summary>
        public void CreateLogbookCache()
        {
            List<LogbookDataChartView> result;
            // DateTime.MinValue means no date is selected. A real date is passed to the query as
            // an argument, and otherwise the SQL text is the same.
            if (LogbookDatasource.Instance.SelectedDate != DateTime.MinValue)
            {
                // Counts problems per upper-cased grade and tries text. The join to the lowest
                // entry id per problem counts each problem once, by its first entry. That subquery
                // runs over the whole table before the appended filter, so a problem whose first
                // entry falls outside the filter is not counted.
                result = App.Workunit.Context.Query<LogbookDataChartView>(@"select upper(p.grade) as Grade, lbe.NumberOfTries, count(p.apiid) as Total from logbookentry lbe inner join problem p on lbe.problemid = p.apiid inner join (select min(lb.Id) as id from logbookentry lb group by problemid) as t on lbe.id = t.id " + LogbookDatasource.Instance.GetFilterSql(SelectedHoldsetup?.Id, SelectedMoonBoardConfiguration?.Id) + " group by upper(p.grade), lbe.numberoftries", LogbookDatasource.Instance.SelectedDate);
            }
            else
            {
                result = App.Workunit.Context.Query<LogbookDataChartView>(@"select upper(p.grade) as Grade, lbe.NumberOfTries, count(p.apiid) as Total from logbookentry lbe inner join problem p on lbe.problemid = p.apiid inner join (select min(lb.Id) as id from logbookentry lb group by problemid) as t on lbe.id = t.id " + LogbookDatasource.Instance.GetFilterSql(SelectedHoldsetup?.Id, SelectedMoonBoardConfiguration?.Id) + " group by upper(p.grade), lbe.numberoftries");
            }

            logbookcache = result;

            // The count text follows LogbookCount. For example, 1 gives "1 ENTRY" and 5 gives "5
            // ENTRIES", followed by the total text from SummaryTotal.
            if (result.Count > 0)
            {
                ApplyFilterBy();
                SummaryText = $"{LogbookDatasource.Instance.LogbookCount} {(LogbookDatasource.Instance.LogbookCount > 1 ? "ENTRIES" : "ENTRY")}, {AppSettings.CountToDisplayText(SummaryTotal).ToUpper()}";
            }
            else
            {
                SummaryText = "YOU HAVE 0 ENTRIES";
            }

            // Set last, after the summary text, from the same row count.
            NoLogbookEntries = result.Count == 0;
        }

        private void ResetFilters()
        {
            IsFilteredByBenchmark = false;
            IsFilteredByGrade = false;
            IsFilteredByTries = false;
            IsFilteredByDate = false;
            IsFilteredByNone = false;
        }

        /// <summary>
        /// Each new problem decides whether a benchmark grade can be suggested. It needs a problem
        /// that is not a benchmark and an earlier logged benchmark of the same grade. A null
        /// problem leaves the previous flag unchanged.
        /// </summary>
        public override ProblemView CurrentProblem
        {
            get { return base.CurrentProblem; }

            set
            {
                base.CurrentProblem = value;
                if (value.IsNotNull())
                {
                    CanSuggestBenchmark = !CurrentProblem.IsBenchmark && App.Workunit.LogbookRepository.HasClimbedBenchmarkOfGrade(CurrentProblem.Grade);
                }
            }
        }

        /// <summary>
        /// Only discards the draft entry. The filters, cache and lists are kept.
        /// </summary>
        public override void Cleanup()
        {
            Logbook = null;
        }

        private IEnumerable<LogbookEntryView> logbookEntries;

        public IEnumerable<LogbookEntryView> LogbookEntries
        {
            get => logbookEntries;

            set
            {
                logbookEntries = value;
                RaisePropertyChanged("LogbookEntries");
            }
        }

        private VirtualizingObservableCollection<LogbookSummaryView> logbookOverview;

        public VirtualizingObservableCollection<LogbookSummaryView> LogbookOverview
        {
            get
            {
                if (logbookOverview.IsNull())
                {
                    logbookOverview = new VirtualizingObservableCollection<LogbookSummaryView>(new AlphaChiTech.Virtualization.Pageing.PaginationManager<LogbookSummaryView>(new LogbookSummaryViewSource()));
                    CreateLogbookCache();
                }

                return logbookOverview;
            }
        }

        public LogbookViewModel(INavigationService navigationService) : base(navigationService)
        {
            // Clear is not Grade, so the tries summary is rendered until the user picks a
            // grouping. The title becomes "Summary by Clear".
            FilteredBy = Shared.Filter.Clear;
        }

        /// <summary>
        /// Attached to RestApi's failure event only while AddToLogbookCommand's request runs. A
        /// failure hides progress, shows the error, drops the draft and leaves the page.
        /// </summary>
        private void API_RequestDidFail(object sender, string e)
        {
            ShowProgress = false;
            ShowMessage(e);
            Cleanup();
            NavigateBack();
        }

        #region Commands

        private ICommand addToLogbookCommand;
        private ICommand ratingCommand;
        private ICommand homeCommand;
        private ICommand refreshLogbookCommand;
        private ICommand resetLogbookCommand;
        private ICommand slideOptionPanelCommand;
        private ICommand filterCommand;
        private ICommand problemSelectedCommand;
        private ICommand shareCommand;
        private ICommand logbookDateSelectedCommand;
        private ICommand closeCommand;
        private ICommand filterLogbookDateCommand;
        private ICommand sortCommand;
        private ICommand clearCommand;
        private ICommand tabChangedCommand;
        private ICommand deleteFromLogbookCommand;
        private ICommand deleteItemFromLogbookCommand;

        /// <summary>
        /// Asks for confirmation and passes the local function as the callback, so nothing happens
        /// unless the user agrees. The server delete must succeed before the local row is removed.
        /// </summary>
        public ICommand DeleteItemFromLogbookCommand => deleteItemFromLogbookCommand ?? (deleteItemFromLogbookCommand = new RelayCommand<LogbookEntryView>(view =>
        {
            if (view.IsNotNull())
            {
                async void remove(bool remove)
                {
                    if (remove)
                    {
                        if (App.IsConnected)
                        {
                            ShowProgress = true;
                            try
                            {
                                var result = await RestApi.Instance.RemoveProblemFromLogbookAsync(view);

                                if (result != null && result.Status == ApiStatus.Ok)
                                {
                                    // The local row is removed by the same ApiId sent to the
                                    // server, and the stored last-insert date is refreshed
                                    // afterward.
                                    App.Workunit.LogbookRepository.DeleteByApiId(view.ApiId);
                                    App.Settings.SetLogbookLastInsertedDate();
                                    App.Settings.Update();
                                    // ClearAndReset queues its rebuild on the main thread, while
                                    // GetLogbookEntries runs at once and reloads the open date
                                    // group.
                                    ClearAndReset();
                                    GetLogbookEntries();
                                    // If the Moonboard screen is showing the deleted problem, its
                                    // current problem is cleared so it is not shown as still
                                    // logged.
                                    if (App.IsLoaded<MoonboardViewModel>() && App.Locator.Moonboard.CurrentProblem.IsNotNull() && view.ApiId == App.Locator.Moonboard.CurrentProblem?.ApiId)
                                    {
                                        App.Locator.Moonboard.CurrentProblem = null;
                                    }

                                    ShowMessage(result.Message);
                                }
                                else if (result.IsNotNull() && result.Message.IsNotEmpty())
                                {
                                    ShowMessage(result.Message);
                                }
                                else
                                {
                                    ShowMessage(TextResources.MessageUnknownError);
                                }
                            }
                            finally
                            {
                                ShowProgress = false;
                            }
                        }
                        else
                        {
                            ShowNoConnectionMessage();
                        }
                    }
                }

                ShowConfirmation(string.Format(TextResources.MessageRemoveProblemFromLogbook, view.Problem.Name), remove);
            }
        }));

        /// <summary>
        /// Deletes every entry of one climbed date, on the server first and then locally by the
        /// same date.
        /// </summary>
        public ICommand DeleteFromLogbookCommand => deleteFromLogbookCommand ?? (deleteFromLogbookCommand = new RelayCommand<LogbookSummaryView>(view =>
        {
            if (view.IsNotNull())
            {
                async void remove(bool remove)
                {
                    if (remove)
                    {
                        if (App.IsConnected)
                        {
                            ShowProgress = true;
                            try
                            {
                                var result = await RestApi.Instance.RemoveLogbookEntryAsync(view.DateClimbed);

                                if (result != null && result.Status == ApiStatus.Ok)
                                {
                                    App.Workunit.LogbookRepository.DeleteAllByDate(view.DateClimbed);
                                    App.Settings.SetLogbookLastInsertedDate();
                                    App.Settings.Update();
                                    ClearAndReset();
                                    ShowMessage(result.Message);
                                }
                                else if (result.IsNotNull() && result.Message.IsNotEmpty())
                                {
                                    ShowMessage(result.Message);
                                }
                                else
                                {
                                    ShowMessage(TextResources.MessageUnknownError);
                                }
                            }
                            finally
                            {
                                ShowProgress = false;
                            }
                        }
                        else
                        {
                            ShowNoConnectionMessage();
                        }
                    }
                }

                ShowConfirmation(string.Format(TextResources.MessageRemoveLogbookEntry, view.DateClimbedAsString), remove);
            }
        }));

        public ICommand TabChangedCommand => tabChangedCommand ?? (tabChangedCommand = new RelayCommand<MoonTabItemHeader>(it =>
        {
            // The share option is shown only on the tab whose header text is exactly "SUMMARY".
            ShowShare = it.Text == "SUMMARY" ? true : false;
        }));

        public ICommand SortCommand => sortCommand ?? (sortCommand = new RelayCommand<string>(it =>
        {
            // Enum.Parse is case-sensitive and throws for a name that is not a Sort member.
            Sort sort = (Sort)Enum.Parse(typeof(Sort), it);

            // Choosing the current sort does nothing. Otherwise the datasource sort changes and
            // both paged lists are cleared so they reload in the new order.
            if (sort != SortedBy)
            {
                try
                {
                    ShowHUD = true;
                    FilterMessage = $"Sorting by {sort}...";
                    SortedBy = sort;
                    DeviceHelper.Execute(() =>
                    {
                        LogbookDatasource.Instance.SortBy = SortedBy;
                        LogbookOverview.Clear();
                        LogbookDatesClimbed.Clear();
                    });

                    // Marks exactly one sort flag for the UI. The HUD is hidden in finally even if
                    // a step throws.
                    ApplySortToUI();
                }
                finally
                {
                    ShowHUD = false;
                }
            }
        }));

        /// <summary>
        /// Returns every filter to its default: no setup, no configuration, no date and no data
        /// filter, with the chart grouping set to Clear.
        /// </summary>
        public ICommand ClearCommand => clearCommand ?? (clearCommand = new RelayCommand<LogbookSummaryView>(it =>
        {
            LogbookDatasource.Instance.SetupId = 0;
            LogbookDatasource.Instance.MoonboardConfigurationId = 0;
            LogbookDatasource.Instance.SelectedDate = DateTime.MinValue;
            LogbookDatasource.Instance.FilterBy = Shared.Filter.None;
            DataFilteredBy = Shared.Filter.None;
            FilteredBy = Shared.Filter.Clear;
            // When a setup was selected, this setter already rebuilds the cache and clears the
            // lists. The explicit calls below cover the case where nothing was selected.
            SelectedHoldsetup = null;
            SelectedMoonBoardConfiguration = null;
            CreateLogbookCache();
            LogbookOverview.Clear();
            LogbookDatesClimbed.Clear();
        }));

        /// <summary>
        /// Narrows both the chart and the paged lists to one climbed date through the datasource,
        /// then closes the calendar.
        /// </summary>
        public ICommand FilterLogbookDateCommand => filterLogbookDateCommand ?? (filterLogbookDateCommand = new RelayCommand<LogbookSummaryView>(it =>
        {
            LogbookDatasource.Instance.SelectedDate = it.DateClimbed;

            LogbookOverview.Clear();
            LogbookDatesClimbed.Clear();
            CreateLogbookCache();

            ShowCalendarPanel = false;
        }));

        public ICommand CloseCommand => closeCommand ?? (closeCommand = new RelayCommand<string>(it =>
        {
            // "Calendar" closes the calendar panel. Any other parameter closes the option panel.
            if (it == "Calendar")
            {
                ShowCalendarPanel = false;
            }
            else
            {
                ShowOptionPanel = false;
            }
        }));

        public override ICommand ShareCommand => shareCommand ?? (shareCommand = new RelayCommand<MoonChart>(it =>
        {
            // The chart is saved to this fixed file name, and sharing runs only if the save
            // reports success.
            string path = "logbooksummary.jpg";
            if (DependencyService.Get<IChartDependencyService>().SaveAsImage(path, it))
            {
                DependencyService.Get<ISocialSystem>().Share($"{App.Climber.Nickname}'s MoonBoard summary.", path);
            }
        }));

        /// <summary>
        /// Remembers the tapped date group, loads its entries into it and opens the option panel to
        /// show them.
        /// </summary>
        public ICommand LogbookDateSelectedCommand => logbookDateSelectedCommand ?? (logbookDateSelectedCommand = new RelayCommand<LogbookSummaryView>(view =>
        {
            if (view.IsNotNull())
            {
                SelectedLogbookEntryDate = view.DateClimbedAsString;
                selectedLogbookSummaryView = view;
                GetLogbookEntries();
                ShowOptionPanel = true;
            }
        }));

        /// <summary>
        /// Loads every entry of the selected date group and links each new view to that group.
        /// </summary>
        private void GetLogbookEntries()
        {
            // Mirrors the datasource's Benchmark filter, so the entry list matches the filtered
            // summary.
            string filter = LogbookDatasource.Instance.FilterBy == Shared.Filter.Benchmark ? " and p.isbenchmark = 1" : string.Empty;
            // The date is bound as a parameter, not concatenated into the SQL.
            var list = App.Workunit.LogbookRepository.GetWithRawSqlAsEnumerable(@"select lbe.* from logbookentry lbe inner join problem p on lbe.problemid = p.apiid where dateclimbed = ?" + filter, selectedLogbookSummaryView.DateClimbed);
            // The Select is materialised once, so repeat enumerations of LogbookEntries reuse the
            // same entries. The BelongsToList null check keeps the same entry from being added to
            // the summary twice.
            LogbookEntries = list.Select(it =>
            {
                // Grade text follows the board's V-grade setting.
                var entry = LogbookEntryView.FromEntity(it, App.MyMoonboard.UseVGrade);
                if (entry.Problem.IsNotNull() && entry.BelongsToList.IsNull())
                {
                    entry.BelongsToList = selectedLogbookSummaryView;
                    selectedLogbookSummaryView.Add(entry);
                }

                return entry;
            }).ToList();
        }

        /// <summary>
        /// Opens a logged problem on the Moonboard screen, with its date group as the list to step
        /// through. The problem must use the user's hold setup and need no holdset the board lacks.
        /// </summary>
        public ICommand ProblemSelectedCommand => problemSelectedCommand ?? (problemSelectedCommand = new RelayCommand<LogbookEntryView>(async entry =>
        {
            if (entry.IsNotNull())
            {
                if (HoldsetupView.EqualsHoldsetup(entry.Problem.Holdsetup.Description))
                {
                    ObservableCollection<ProblemView> list;

                    var holdsets = App.Workunit.HoldsetRepository.GetHoldsetsForProblem(entry.Problem.Id);
                    // Set difference on descriptions. For example, a problem needing A and B on a
                    // board with only A leaves B, which blocks opening and is named in the
                    // message.
                    var missingHoldsets = holdsets.Select(it => it.Description).Except(App.MyMoonboard.Holdsets.Select(it => it.Description));
                    if (!missingHoldsets.Any())
                    {
                        // The list starts with every problem of the date group. Problems whose
                        // holdsets the board lacks are then removed, and kept problems are linked
                        // to the list only if they have no list yet.
                        list = new ObservableCollection<ProblemView>(entry.BelongsToList.Select(p => p.Problem));
                        entry.BelongsToList.ForEach(e =>
                        {
                            holdsets = App.Workunit.HoldsetRepository.GetHoldsetsForProblem(e.Problem.Id);
                            missingHoldsets = holdsets.Select(it => it.Description).Except(App.MyMoonboard.Holdsets.Select(it => it.Description));
                            if (!missingHoldsets.Any())
                            {
                                if (e.Problem.BelongsToList.IsNull())
                                {
                                    e.Problem.BelongsToList = list;
                                }
                            }
                            else
                            {
                                list.Remove(e.Problem);
                            }
                        });

                        // The problem is displayed before navigating, so the Moonboard screen
                        // already holds it when it appears.
                        App.Locator.Moonboard.DisplayProblem(entry.Problem, true);

                        // Goes back when the previous page is the Moonboard page and its view
                        // model is not loaded. In every other case it pushes the Moonboard page.
                        if (!App.IsLoaded<MoonboardViewModel>() && PreviousPage.GetType() == typeof(Pages.Moonboard))
                        {
                            NavigateBack();
                        }
                        else
                        {
                            await NavigateToAsync(NavigationPages.Moonboard).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        ShowMessage(string.Format(TextResources.MessageLogbookHoldsetError, string.Join(", ", missingHoldsets.Select(it => it)), App.MyMoonboard.Holdsetup.Description));
                    }
                }
                else
                {
                    ShowMessage(string.Format(TextResources.MessageLogbookProblemSelectedError, entry.Problem.Name, entry.Problem.Holdsetup.Description, App.MyMoonboard.Holdsetup.Description));
                }
            }
        }));

        public ICommand RatingCommand => ratingCommand ?? (ratingCommand = new RelayCommand<string>(it =>
        {
            // Parses the rating text to a number. 1 marks Poor, 2 Good and 3 Classic, and any
            // other number leaves all three flags false.
            Logbook.Rating = it.ToInt16();
            IsPoor = false;
            IsGood = false;
            IsClassic = false;

            switch (Logbook.Rating)
            {
                case 1:
                    IsPoor = true;
                    break;

                case 2:
                    IsGood = true;
                    break;

                case 3:
                    IsClassic = true;
                    break;
            }
        }));

        /// <summary>
        /// Wipes the stored last-insert date and every local entry before downloading. If the
        /// download returns nothing, the local logbook stays empty and the view is not rebuilt.
        /// </summary>
        public ICommand ResetLogbookCommand => resetLogbookCommand ?? (resetLogbookCommand = new RelayCommand(async () =>
        {
            if (App.IsConnected)
            {
                ShowRefreshHud();
                IsRefreshing = true;
                App.Settings.LogbookEntryLastInserted = null;
                App.Settings.Update();
                App.Workunit.LogbookRepository.DeleteAll();
                try
                {
                    await CallRefreshLogbookAsync();
                }
                finally
                {
                    IsRefreshing = false;
                    ShowHUD = false;
                }
            }
            else
            {
                ShowNoConnectionMessage();
            }
        }
        ));

        /// <summary>
        /// Same as reset but keeps local entries. The HUD and refreshing flag are cleared in
        /// finally whatever the download does.
        /// </summary>
        public ICommand RefreshLogbookCommand => refreshLogbookCommand ?? (refreshLogbookCommand = new RelayCommand<string>(async viaButton =>
        {
            if (App.IsConnected)
            {
                ShowRefreshHud();
                IsRefreshing = true;
                try
                {
                    await CallRefreshLogbookAsync();
                }
                finally
                {
                    IsRefreshing = false;
                    ShowHUD = false;
                }
            }
            else
            {
                ShowNoConnectionMessage();
            }
        }));

        private void ApplySortToUI()
        {
            ResetSort();

            // Any sort other than Oldest marks Newest.
            if (SortedBy == Sort.Oldest)
            {
                IsSortedByOldest = true;
            }
            else
            {
                IsSortedByNewest = true;
            }
        }

        private void ResetSort()
        {
            IsSortedByNewest = false;
            IsSortedByOldest = false;
        }

        private void ShowRefreshHud()
        {
            FilterMessage = "Refreshing logbook...";
            ShowHUD = true;
        }

        /// <summary>
        /// The continuation may run off the UI thread because of ConfigureAwait(false).
        /// ClearAndReset marshals its UI work to the main thread. A null or empty list leaves the
        /// view as it is.
        /// </summary>
        public async Task CallRefreshLogbookAsync()
        {
            var list = await App.Locator.API.CallGetUserLogbookAsync(false).ConfigureAwait(false);

            if (list?.Count > 0)
            {
                ClearAndReset();
            }
        }

        /// <summary>
        /// Both blocks are queued with BeginInvokeOnMainThread, so callers continue before the
        /// cache and lists are rebuilt.
        /// </summary>
        private void ClearAndReset()
        {
            if (App.IsLoaded<MoonboardViewModel>())
            {
                // The Moonboard problem list is cleared only when that view model is loaded, so
                // stale problems are not kept after the logbook changes.
                Device.BeginInvokeOnMainThread(() => App.Locator.Moonboard.CurrentProblemList.Clear());
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                CreateLogbookCache();

                // LogbookSummary is re-announced after the cache rebuild assigns it.
                RaisePropertyChanged("LogbookSummary");

                LogbookOverview.Clear();
                LogbookDatesClimbed.Clear();
            });
        }

        public ICommand FilterCommand => filterCommand ?? (filterCommand = new RelayCommand<string>(async it =>
        {
            // Enum.Parse throws for an unknown or differently cased name. Picking the current
            // grouping does nothing.
            Shared.Filter filter = (Shared.Filter)Enum.Parse(typeof(Shared.Filter), it);
            if (filter != FilteredBy)
            {
                try
                {
                    ShowRefreshHud();
                    FilterMessage = $"Filter by {filter}...";
                    // FilteredBy is set for every choice, so choosing None or Benchmark also
                    // switches the chart to the tries summary.
                    FilteredBy = filter;
                    await DeviceHelper.Execute(() =>
                    {
                        // Only None and Benchmark change the data itself. They go to the
                        // datasource, and the paged lists are cleared. Other values only change
                        // how the chart groups, though the cache is re-queried in every case.
                        if (new[] { Shared.Filter.None, Shared.Filter.Benchmark }.Contains(filter))
                        {
                            DataFilteredBy = filter;
                            LogbookDatasource.Instance.FilterBy = filter;
                            LogbookOverview.Clear();
                            LogbookDatesClimbed.Clear();
                        }

                        CreateLogbookCache();
                    });
                }
                finally
                {
                    ShowHUD = false;
                }
            }
        }));

        public override ICommand HomeCommand => homeCommand ?? (homeCommand = new RelayCommand<string>(it =>
        {
            // Drops the draft entry before leaving, so a later visit starts fresh.
            Cleanup();
            NavigateBack();
        }));

        public override ICommand SlideOptionPanelCommand => slideOptionPanelCommand ?? (slideOptionPanelCommand = new RelayCommand<string>(it =>
        {
            if (it == "Calendar")
            {
                ShowCalendarPanel = !ShowCalendarPanel;
            }
            else
            {
                // Reading LogbookOverview may create it and build the cache. The summary panel is
                // refused while the overview has no items.
                if (LogbookOverview.Count == 0)
                {
                    ShowMessage(TextResources.MessageAddToLogbookSummaryInvalid);
                    return;
                }

                ShowSummary = !ShowSummary;
            }
        }));

        /// <summary>
        /// Builds and sends the draft entry for the current problem. On success it updates the
        /// Moonboard's copy of the problem, stores the entry locally and leaves the page.
        /// </summary>
        public ICommand AddToLogbookCommand => addToLogbookCommand ?? (addToLogbookCommand = new RelayCommand(async () =>
        {
            Logbook.Problem = new ProblemView { ApiId = CurrentProblem.ApiId };

            // When the user set the problem, the grade is fixed to the problem's own grade and the
            // entry is marked as first ascent.
            if (!IsNotFirstAscent)
            {
                Logbook.Grade = CurrentProblem.Grade;
                Logbook.FirstAscender = true;
            }
            // Attempts are kept only for "more than 3 tries" and "Project". For example, any other
            // tries text with Attempts 5 is reset to 0.
            if (Logbook.NumberOfTries != "more than 3 tries" && Logbook.NumberOfTries != "Project" && Logbook.Attempts > 0)
            {
                Logbook.Attempts = 0;
            }

            // Reading IsAProject also turns benchmark suggestions off for projects. A project
            // always takes the problem's grade.
            if (IsAProject)
            {
                Logbook.Grade = CurrentProblem.Grade;
            }
            if (Logbook.IsValid)
            {
                try
                {
                    if (App.IsConnected)
                    {
                        ShowProgress = true;
                        // Subscribed only for this request and removed in finally, so a failure
                        // elsewhere never triggers this page's back navigation.
                        RestApi.Instance.RequestDidFail += API_RequestDidFail;
                        Logbook.MoonBoard = new MoonBoardView { ApiId = App.MyMoonboard.MoonBoardDirectoryId };
                        var result = await RestApi.Instance.AddToLogbookAsync(Logbook);
                        if (result.IsNotNull())
                        {
                            // Copies the server's values onto the Moonboard's current problem.
                            // Update runs while NumberOfTries still holds the raw value, and the
                            // display text replaces it afterward.
                            await Task.Factory.StartNew(() =>
                            {
                                App.Locator.Moonboard.CurrentProblem.Repeats = result.Problem.Repeats;
                                App.Locator.Moonboard.CurrentProblem.UserRating = result.Problem.UserRating;
                                App.Locator.Moonboard.CurrentProblem.Grade = result.Problem.Grade;
                                App.Locator.Moonboard.CurrentProblem.NumberOfTries = result.NumberOfTries;
                                App.Locator.Moonboard.CurrentProblem.MyGrade = result.Grade;
                                App.Locator.Moonboard.CurrentProblem.FirstAscender = App.Climber.UserId == App.Locator.Moonboard.CurrentProblem.SetbyId;
                                App.Locator.Moonboard.CurrentProblem.Attempts = result.Attempts;
                                App.Locator.Moonboard.CurrentProblem.HasBetaVideo = result.Problem.HasBetaVideo;
                                App.Locator.Moonboard.CurrentProblem.Upgraded = result.Problem.Upgraded;
                                App.Locator.Moonboard.CurrentProblem.Downgraded = result.Problem.Downgraded;
                                App.Locator.Moonboard.CurrentProblem.Update();
                                App.Locator.Moonboard.CurrentProblem.NumberOfTries = AppSettings.AscentToDisplayText(false, result.NumberOfTries, result.Attempts);
                                App.Locator.Moonboard.RaisePropertyChanged("CurrentProblem");
                                App.Locator.Moonboard.UpdatedProblem = App.Locator.Moonboard.CurrentProblem;
                                // The returned view is stored locally and the last-insert date is
                                // refreshed, so the logbook shows it without a download.
                                var entry = EntityHelper.LogbookViewToLogbookEntry(result);
                                App.Workunit.LogbookRepository.Insert(entry);
                                App.Settings.SetLogbookLastInsertedDate();
                                App.Settings.Update();
                            });

                            ShowProgress = false;
                            // Leaves only after the background update finishes. A null result
                            // keeps the draft and shows an error instead.
                            Cleanup();
                            NavigateBack();
                        }
                        else
                        {
                            ShowProgress = false;
                            ShowMessage(TextResources.MessageAddLogbookError + " " + CurrentProblem.Name);
                        }
                    }
                    else
                    {
                        ShowMessage(TextResources.MessageNoConnection);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception shows its message and leaves the draft in place for another
                    // try.
                    ShowProgress = false;
                    ShowMessage(ex.Message);
                }
                finally
                {
                    RestApi.Instance.RequestDidFail -= API_RequestDidFail;
                }
            }
            else
            {
                ShowMessage(TextResources.MessageAddLogbookInvalid);
            }
        }
        ));

        #endregion Commands
    }
}
