/*
 * Drives the problem browser: it holds the filter, sort and search values shown on screen, pushes
 * each change into the data source that the selected tab picks (the main problem source or the
 * bookmarked one), and then clears the matching virtualized list so it reloads under the new
 * settings. Commands bound to the page route taps, menu actions and panel toggles through that
 * same pattern, usually with a HUD message shown while the work runs. Swipe events from the board
 * system step ProblemIndex through the list in view and light up the chosen problem. The data
 * source saves the filter state, and LoadFilterState reads it back at construction and after each
 * tab change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AlphaChiTech.Virtualization;
using AlphaChiTech.Virtualization.Pageing;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using IxdeTia.DataSources;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.Pages;
using IxdeTia.Shared;
using IxdeTia.Shared.Views;
using IxdeTia.UI;
using IxdeTia.ViewModels;
using IxdeTia.ViewSources;
using Xamarin.Forms;
using static IxdeTia.Moonboard.MoonboardSystem;
using ICommand = System.Windows.Input.ICommand;

namespace IxdeTia.ViewModels
{
    public class ProblemsViewModel : BaseViewModel
    {
        /// <summary>
        /// Tab header text that switches DatasourceFilter, CurrentProblemList and DataSource over
        /// to the bookmarked source. Any other text, including a null selectedTab before the first
        /// tab change, selects the main problem source.
        /// </summary>
        private const string BookmarkedTab = "BOOKMARKED";
        private Sort sortedBy;
        private bool showProblems;
        /// <summary>
        /// When true, swipe navigation ignores both ProblemList and the current My List and walks
        /// the whole list in view instead.
        /// </summary>
        private bool swipeThroughAllProblems;
        private string selectedList;
        private ProblemView updatedProblem;
        private bool refreshProblemList;
        private string filterMessage;
        private string setterQuery;
        private string problemQuery;
        private Filter filteredBy;
        private bool showSummary;
        private bool shouldResetToStart;
        /// <summary>
        /// Position of the current problem in the list that swipes walk. A value of -1, set by
        /// ResetProblemListVars, means no problem has been picked yet, and RefreshProblemsCommand
        /// checks for it before shifting the index.
        /// </summary>
        private int problemIndex;
        private ProblemView scrollToProblem;
        private bool shouldResetSettersToStart;
        private bool resetHoldsetButtons;
        private bool showComments;
        private string climbMethod;
        private string logbookFilter;
        private List<string> myLists;
        private bool usingMyProblems;
        /// <summary>
        /// Text of the last tab header passed to TabChangedCommand. The properties that pick a
        /// source compare it against BookmarkedTab.
        /// </summary>
        private string selectedTab;
        private MyListView bookmarkedList;
        private List<string> allGrades;
        private VirtualizingObservableCollection<ProblemView> bookmarkedProblems;
        private VirtualizingObservableCollection<ProblemView> problems;
        private ICommand clearFilterCommand;
        private ICommand problemSelectedCommand;
        private ICommand myProblemSelectedCommand;
        private ICommand sortCommand;
        private ICommand betaVideoCommand;
        private ICommand deleteAllBookmarkedCommand;
        private ICommand refreshProblemsCommand;
        private ICommand addToMyListCommand;
        private ICommand tabChangedCommand;
        private ICommand filterCommand;
        private ICommand slideOptionPanelCommand;
        private ICommand rangeChangedCommand;
        private ICommand queryProblemsCommand;
        private ICommand resetQueryProblemsCommand;
        private ICommand titleTapCommand;
        private ICommand setterSelectedCommand;
        private ICommand querySettersCommand;
        private ICommand resetQuerySettersCommand;
        private ICommand popupMenuCommand;
        private ICommand logbookCommentCommand;
        private ICommand removeFromBookmarkedCommand;
        private ICommand removeProblemCommand;
        private ICommand filterHoldsetCommand;
        private ICommand viewLogbookCommentsCommand;

        public DataSourceFilter DatasourceFilter
        {
            get
            {
                // TabChangedCommand reads this to decide whether BookmarkedProblems also needs a
                // change notification after a switch.
                return selectedTab != BookmarkedTab ? DataSourceFilter.Problems : DataSourceFilter.BookmarkedProblems;
            }
        }

        private MyListView BookmarkedList
        {
            get
            {
                // The list is created on first read through GetOrCreateBookmarkedList and then
                // kept, so every bookmark command updates the same MyListView instance.
                if (bookmarkedList.IsNull())
                {
                    bookmarkedList = App.Workunit.MyListRepository.GetOrCreateBookmarkedList();
                }

                return bookmarkedList;
            }
        }

        public List<string> MyLists
        {
            get
            {
                // The names are loaded once from the repository. A single-space entry goes in at
                // index 0 ahead of them, so the first choice is blank. Assigning null makes the
                // next read load the names again.
                if (myLists.IsNull())
                {
                    myLists = App.Workunit.MyListRepository.GetListNames();
                    myLists.Insert(0, " ");
                }

                return myLists;
            }
            set
            {
                myLists = value;
                RaisePropertyChanged();
            }
        }

        public bool UsingMyProblems
        {
            get { return usingMyProblems; }
            set
            {
                usingMyProblems = value;
                RaisePropertyChanged();
            }
        }

        public override List<string> ClimbMethods
        {
            get
            {
                // Builds a new list on every read, with a single-space entry first and then the
                // base methods; for example, base [A, B] gives the blank entry, A and B.
                var list = new List<string> { " " };
                list.AddRange(base.ClimbMethods);
                return list;
            }
        }

        public override List<string> TryTypes
        {
            get
            {
                var list = new List<string> { " " };
                // Uses the same blank first entry as ClimbMethods, but drops every try type equal
                // to "Project"; for example, base [X, Project, Y] gives the blank entry, X and Y.
                list.AddRange(base.TryTypes.Where(it => it != "Project"));
                return list;
            }
        }

        public string LogbookFilter
        {
            get { return logbookFilter; }
            set
            {
                if (value != logbookFilter)
                {
                    logbookFilter = value?.Trim();
                    // Setting a logbook filter while Exclude My Repeats is on is refused. A
                    // message names both options, the field goes back to null and the change is
                    // raised so the bound control clears. Setting null or empty text skips this
                    // check.
                    if (ExcludeMyRepeats && logbookFilter.IsNotEmpty())
                    {
                        ShowMessage(string.Format(TextResources.MessageExcludeRepeatsError, "Exclude My Repeats", "Logbook"));
                        logbookFilter = null;
                        RaisePropertyChanged();
                    }
                    else
                    {
                        // The HUD is shown only for the synchronous push to the data source and
                        // the clear. Clearing the current list makes it fetch rows again under the
                        // new logbook filter.
                        try
                        {
                            FilterMessage = "Applying filter...";
                            ShowHUD = true;
                            DataSource.LogbookFilter = value;
                            CurrentProblemList.Clear();
                        }
                        finally
                        {
                            ShowHUD = false;
                        }
                        RaisePropertyChanged();
                    }
                }
            }
        }

        public string ClimbMethod
        {
            get { return climbMethod; }
            set
            {
                // Follows the same apply pattern as LogbookFilter, with no conflict check against
                // other filters.
                if (value != climbMethod)
                {
                    climbMethod = value?.Trim();
                    try
                    {
                        FilterMessage = "Applying filter...";
                        ShowHUD = true;
                        DataSource.ClimbMethod = value;
                        CurrentProblemList.Clear();
                    }
                    finally
                    {
                        ShowHUD = false;
                    }
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Optional subset that swipe navigation walks first when it has items. Both selection
        /// commands set it to null, so swipes then fall back to the current My List or to the whole
        /// list. This property raises no change notification.
        /// </summary>
        public ObservableCollection<ProblemView> ProblemList { get; set; }

        public List<string> AllGrades
        {
            get
            {
                // The getter copies GradeView.All into the field on every read, so a value given
                // to the setter is replaced at the next read.
                allGrades = GradeView.All;
                return allGrades;
            }
            set
            {
                allGrades = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Kept true while ClearFilterCommand runs and set back to false in its finally block.
        /// </summary>
        public bool ResetHoldsetButtons
        {
            get { return resetHoldsetButtons; }
            set
            {
                resetHoldsetButtons = value;
                RaisePropertyChanged();
            }
        }

        public bool ShouldResetSettersToStart
        {
            get { return shouldResetSettersToStart; }
            set
            {
                shouldResetSettersToStart = value;
                RaisePropertyChanged();
            }
        }

        public ProblemView ScrollToProblem
        {
            get { return scrollToProblem; }
            set
            {
                scrollToProblem = value;
                RaisePropertyChanged();
            }
        }

        public bool ShouldResetToStart
        {
            get { return shouldResetToStart; }
            set
            {
                shouldResetToStart = value;
                RaisePropertyChanged();
            }
        }

        public VirtualizingObservableCollection<ProblemView> BookmarkedProblems
        {
            get
            {
                if (bookmarkedProblems.IsNull())
                {
                    // Created lazily: a virtualizing collection paged by PaginationManager over
                    // BookmarkedProblemViewSource, with 20 items per page and up to 100 pages. The
                    // constructor's OnQueryComplete handler raises this property each time the
                    // bookmarked source finishes a query.
                    bookmarkedProblems =
                        new VirtualizingObservableCollection<ProblemView>(
                            new PaginationManager<ProblemView>(new BookmarkedProblemViewSource(), null, null, 20, 100));
                }

                return bookmarkedProblems;
            }
        }

        public VirtualizingObservableCollection<ProblemView> Problems
        {
            get
            {
                if (problems.IsNull())
                {
                    // Built the same way as BookmarkedProblems, but over ProblemViewSource with 30
                    // items per page.
                    problems =
                        new VirtualizingObservableCollection<ProblemView>(new PaginationManager<ProblemView>(
                            new ProblemViewSource(), null, null, 30, 100));
                }

                return problems;
            }
        }

        public VirtualizingObservableCollection<ProblemView> CurrentProblemList
        {
            // Filter changes clear this list, so the clear always hits the collection for the tab
            // in view and leaves the other tab's loaded pages alone.
            get { return selectedTab != BookmarkedTab ? Problems : BookmarkedProblems; }
        }

        public IxdeTia.DataSources.IDataSourceBase<ProblemView> DataSource
        {
            get
            {
                // Returns one of two singleton sources, each with its own filter state. After a
                // tab switch, TabChangedCommand reloads that state into this view model so the
                // controls match the new source.
                return selectedTab != BookmarkedTab
                           ? (IxdeTia.DataSources.IDataSourceBase<ProblemView>)ProblemsDataSource.Instance
                           : (IxdeTia.DataSources.IDataSourceBase<ProblemView>)BookmarkedProblemDataSource.Instance;
            }
        }

        public Filter FilteredBy
        {
            get { return filteredBy; }
            set
            {
                filteredBy = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowComments
        {
            get { return showComments; }
            set
            {
                showComments = value;
                // Closing comments drops LogbookComments, and opening them closes the summary.
                // With ShowSummary's setter doing the reverse, at most one of the two panels is
                // open at once.
                if (!value)
                {
                    LogbookComments = null;
                }

                if (value && ShowSummary)
                {
                    ShowSummary = false;
                }

                RaisePropertyChanged();
            }
        }

        public bool ShowSummary
        {
            get { return showSummary; }
            set
            {
                showSummary = value;
                RaisePropertyChanged();
                // The change is raised before comments are closed. Closing them here runs
                // ShowComments' setter, which also drops LogbookComments.
                if (value && ShowComments)
                {
                    ShowComments = false;
                }
            }
        }

        public bool ExcludeMyRepeats
        {
            // Backed by the data source, not by a field, so the value follows the tab's source.
            get { return DataSource.ExcludeMyRepeats; }
            set
            {
                if (DataSource.ExcludeMyRepeats != value)
                {
                    // Turning this on is refused while a logbook filter is active, either
                    // FilteredBy is Logbook or LogbookFilter has text, and also while FilteredBy
                    // is SetbyMe. Turning it off always goes through.
                    if ((FilteredBy == Filter.Logbook || logbookFilter.IsNotEmpty()) && value)
                    {
                        ShowMessage(TextResources.MessageAddExcludeAscentsError);
                    }
                    else if (FilteredBy == Filter.SetbyMe && value)
                    {
                        ShowMessage(string.Format(TextResources.MessageExcludeRepeatsError, "Set by Me",
                                                  "Exclude My Repeats"));
                    }
                    else
                    {
                        try
                        {
                            FilterMessage = "Applying filter...";
                            ShowHUD = true;
                            DataSource.ExcludeMyRepeats = value;
                            CurrentProblemList.Clear();
                        }
                        finally
                        {
                            ShowHUD = false;
                        }
                    }
                    // Raised even when the change was refused, so a bound toggle re-reads the
                    // unchanged data source value and flips back.
                    RaisePropertyChanged();
                }
            }
        }

        public string ProblemQuery
        {
            get { return problemQuery; }
            set
            {
                if (problemQuery != value)
                {
                    problemQuery = value;
                    RaisePropertyChanged();
                }
            }
        }

        public string SetterQuery
        {
            get { return setterQuery; }
            set
            {
                if (setterQuery != value)
                {
                    setterQuery = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Text shown in the HUD. Each filtering step sets it before showing the HUD, and
        /// API_OnUpdateProgress rewrites it during a refresh.
        /// </summary>
        public string FilterMessage
        {
            get { return filterMessage; }
            set
            {
                if (filterMessage != value)
                {
                    filterMessage = value;
                    RaisePropertyChanged();
                }
            }
        }

        public bool RefreshProblemList
        {
            get { return refreshProblemList; }
            set
            {
                refreshProblemList = value;
                RaisePropertyChanged();
            }
        }

        public ProblemView UpdatedProblem
        {
            get { return updatedProblem; }
            set
            {
                updatedProblem = value;
                RaisePropertyChanged();
            }
        }


        public bool SwipeThroughAllProblems
        {
            get { return swipeThroughAllProblems; }
            set
            {
                swipeThroughAllProblems = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// Writers include the selection commands, the swipe handler (which clamps it to the list
        /// bounds) and RefreshProblemsCommand (which shifts it after new problems arrive).
        /// </summary>
        public int ProblemIndex
        {
            get { return problemIndex; }
            set
            {
                problemIndex = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowProblems
        {
            get { return showProblems; }
            set
            {
                if (value != showProblems)
                {
                    showProblems = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// This setter has no equality check, so assigning the same list again still pushes it to
        /// the data source and clears the list. LoadFilterState and ClearFilterCommand both assign
        /// through it.
        /// </summary>
        public string SelectedList
        {
            get { return selectedList; }
            set
            {
                selectedList = value;
                try
                {
                    FilterMessage = "Applying filter...";
                    ShowHUD = true;
                    DataSource.SelectedList = value;
                    CurrentProblemList.Clear();
                }
                finally
                {
                    ShowHUD = false;
                }
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// This only stores the value and notifies. SortCommand is what pushes the sort into the
        /// data source and saves it.
        /// </summary>
        public Sort SortedBy
        {
            get { return sortedBy; }
            set
            {
                if (value != sortedBy)
                {
                    sortedBy = value;
                    RaisePropertyChanged();
                }
            }
        }

        public ICommand ViewLogbookCommentsCommand
        {
            // Needs a connection and a published problem. A problem with at least one repeat opens
            // its details page, built from ApiId, SetbyId and the climber's user id. Zero repeats
            // gets a message naming the problem. A null CurrentProblem makes the Repeats == 0 test
            // false, so it falls through to the no-problem message.
            get { return viewLogbookCommentsCommand ?? (viewLogbookCommentsCommand = new RelayCommand(() => { if (App.IsConnected) { if (UsingMyProblems) { ShowMessage(TextResources.MessageInvalidActionForNonPublish); return; } if (CurrentProblem.IsNotNull() && CurrentProblem.Repeats > 0) { OpenUrl($"{TextResources.MoonBoardProblemDetailsUrl}{CurrentProblem.ApiId}/{CurrentProblem.SetbyId}?ui={App.Climber.UserId}", CurrentProblem.ProblemString); } else if (CurrentProblem?.Repeats == 0) { ShowMessage(string.Format(TextResources.MessageProblemUnrepeatedComments, CurrentProblem.Name)); } else { ShowMessage(TextResources.MessageNoProblemForComments); } } else { ShowNoConnectionMessage(); } })); }
        }

        public ICommand FilterHoldsetCommand
        {
            // Toggles the holdset's id in DataSource.ExcludeHoldsets. If the id was there it is
            // removed and the message reads "Adding ..."; if not, it is added and the message
            // reads "Excluding ...". The data source then reapplies the holdset filter, the list
            // reloads and the view scrolls back to the start.
            get { return filterHoldsetCommand ?? (filterHoldsetCommand = new RelayCommand<HoldsetView>(async view =>
            {
                var shouldAdd = true;
                var defaultHoldsetLayout = DataSource.ExcludeHoldsets.Contains(view.Id);
                if (defaultHoldsetLayout)
                {
                    DataSource.ExcludeHoldsets.Remove(view.Id);
                    shouldAdd = false;
                }
                else
                {
                    DataSource.ExcludeHoldsets.Add(view.Id);
                }

                try
                {
                    ShowHUD = true;
                    FilterMessage = (shouldAdd ? "Excluding" : "Adding") + " " + view.Description + "...";
                    await DeviceHelper.Execute(() =>
                    {
                        DataSource.ApplyFilterByHoldset();
                        CurrentProblemList.Clear();
                        ShouldResetToStart = true;
                    });
                }
                finally
                {
                    ShowHUD = false;
                }
            })); }
        }

        public ICommand RemoveProblemCommand
        {
            get { return removeProblemCommand ?? (removeProblemCommand = new RelayCommand<ProblemView>((view) => { RemoveProblem(view); })); }
        }

        public ICommand PopupMenuCommand
        {
            get
            {
                // Handles the per-problem context menu. Logbook opens the details page without the
                // climber id, Setters filters by the problem's setter, and Profile opens the
                // setter's profile. Either grade option pins both grade bounds to the problem's
                // grade.
                return popupMenuCommand ?? (popupMenuCommand = new RelayCommand<MenuAction<ProblemView, Filter>>(async menuAction =>
                {
                    switch (menuAction.Value)
                    {
                        case Filter.Logbook:
                            OpenUrl($"{TextResources.MoonBoardProblemDetailsUrl}{menuAction.Item.ApiId}/{menuAction.Item.SetbyId}", menuAction.Item.ProblemString);
                            break;
                        case Filter.Setters:
                            await ApplyFilterBySetterAsync(SetterView.FromUserId(menuAction.Item.SetbyId));
                            break;
                        case Filter.Profile:
                            UserProfileCommand.Execute(new MoonBoardUserView { Id = menuAction.Item.SetbyId });
                            break;
                        case Filter.GradeExact:
                        case Filter.Grade:
                            // The grade's position in GradeView.All becomes both bounds. For
                            // example, if the grade sits at index 5, low = high = 5 and only that
                            // grade passes. GradeExact then switches FilteredBy, while Grade keeps
                            // the current filter and only reapplies the range.
                            var gradeIndex = GradeView.All.IndexOf(menuAction.Item.Grade);
                            DataSource.LowGrade = gradeIndex;
                            DataSource.HighGrade = gradeIndex;
                            if (menuAction.Value == Filter.GradeExact)
                            {
                                await ApplyFilterAsync(Filter.GradeExact);
                            }
                            else
                            {
                                await ApplyGradeChangedAsync();
                            }

                            break;
                    }
                }));
            }
        }

        public ICommand DeleteAllBookmarkedCommand
        {
            get
            {
                // The tapped problem is used only to check for null and to compare with
                // CurrentProblem. The whole bookmarked list is emptied after the user confirms.
                return deleteAllBookmarkedCommand ?? (deleteAllBookmarkedCommand = new RelayCommand<ProblemView>(view =>
                {
                    if (view.IsNotNull())
                    {
                        ShowConfirmation(string.Format(TextResources.ConfirmDeleteListBookmarked, AppSettings.RecentProblemListName), async confirmDelete =>
                        {
                            if (confirmDelete)
                            {
                                // The repository delete is followed by marking the list Updated
                                // and saving it, so the change is recorded on the list itself. The
                                // current list is cleared so the emptied bookmarks show.
                                App.Workunit.MyListRepository.DeleteProblems(BookmarkedList.Id);
                                BookmarkedList.State = State.Updated;
                                BookmarkedList.Update();
                                CurrentProblemList.Clear();
                                if (view.ApiId == CurrentProblem?.ApiId)
                                {
                                    CurrentProblem = null;
                                }

                                // Resets MyListsViewModel's MyLists only when that view model is
                                // already loaded, and pushes the lists to the server only when
                                // connected.
                                if (App.IsLoaded<MyListsViewModel>())
                                {
                                    App.Locator.MyLists.MyLists = null;
                                }
                                if (App.IsConnected)
                                {
                                    await App.Locator.API.PushMyListsAsync().ConfigureAwait(false);
                                }
                            }
                        });
                    }
                }));
            }
        }

        public ICommand RemoveFromBookmarkedCommand
        {
            get
            {
                // Removes one problem from the bookmarked list with no confirmation. It then
                // reloads the list, drops CurrentProblem if it was the removed one (matched by
                // ApiId), resets the loaded My Lists view model and pushes the lists when
                // connected.
                return removeFromBookmarkedCommand ?? (removeFromBookmarkedCommand = new RelayCommand<ProblemView>(async view =>
                {
                    if (view.IsNotNull())
                    {
                        BookmarkedList.State = State.Updated;
                        BookmarkedList.Update();
                        BookmarkedList.RemoveProblem(view);
                        CurrentProblemList.Clear();
                        if (view.ApiId == CurrentProblem?.ApiId)
                        {
                            CurrentProblem = null;
                        }

                        if (App.IsLoaded<MyListsViewModel>())
                        {
                            App.Locator.MyLists.MyLists = null;
                        }
                        if (App.IsConnected)
                        {
                            await App.Locator.API.PushMyListsAsync().ConfigureAwait(false);
                        }
                    }
                }));
            }
        }

        public ICommand LogbookCommentCommand
        {
            // Entries without a user id do nothing. Otherwise the command navigates first and then
            // sets UserId on the profile view model.
            get { return logbookCommentCommand ?? (logbookCommentCommand = new RelayCommand<LogbookCommentView>(async view => { if (view.IsNotNull() && view.UserId.IsNotEmpty()) { await NavigateToAsync("UserProfile"); App.Locator.UserProfile.UserId = view.UserId; } })); }
        }

        public ICommand TitleTapCommand
        {
            // Toggles the summary panel only for a published problem. A null CurrentProblem also
            // gets the non-publish message.
            get { return titleTapCommand ?? (titleTapCommand = new RelayCommand(() => { if (CurrentProblem.IsNotNull() && !UsingMyProblems) { ShowSummary = !ShowSummary; } else { ShowMessage(TextResources.MessageInvalidActionForNonPublish); } })); }
        }

        public ICommand ClearFilterCommand
        {
            get
            {
                return clearFilterCommand ?? (clearFilterCommand = new RelayCommand(async () =>
                {
                    // Does nothing when the source already reports default filters.
                    if (!DataSource.FiltersAreDefault)
                    {
                        try
                        {
                            ResetHoldsetButtons = true;
                            ShowHUD = true;
                            FilterMessage = "Clearing filters...";

                            // Each of these assignments runs its own property setter. For the ones
                            // whose value changes, that setter pushes the value into the data
                            // source and clears the list. ExcludeMyRepeats is also written to the
                            // data source directly before ResetFilters runs.
                            SetterQuery = null;
                            ProblemQuery = null;
                            ClimbMethod = null;
                            LogbookFilter = null;
                            SelectedList = null;
                            ExcludeMyRepeats = false;
                            DataSource.ExcludeMyRepeats = false;
                            DataSource.ResetFilters();
                            await DeviceHelper.ExecuteAsync(() =>
                            {
                                CurrentProblemList.Clear();
                            });
                            // Reading the filter state back after ResetFilters brings the sort and
                            // filter controls into line with the reset source.
                            LoadFilterState();
                            ShouldResetToStart = true;
                        }
                        finally
                        {
                            ResetHoldsetButtons = false;
                            ShowHUD = false;
                        }
                    }
                }));
            }
        }

        public ICommand SetterSelectedCommand
        {
            get { return setterSelectedCommand ?? (setterSelectedCommand = new RelayCommand<SetterView>(async it => { await ApplyFilterBySetterAsync(it); })); }
        }

        /// <summary>
        /// A null view means no setter filter, and the message then reads "Set by ALL". SetterQuery
        /// mirrors the setter's name. Source, list and HUD are left alone when the view matches the
        /// current DataSource.Setby.
        /// </summary>
        public async Task ApplyFilterBySetterAsync(SetterView view)
        {
            SetterQuery = view?.SetBy;
            if (view != DataSource.Setby)
            {
                DataSource.Setby = view;
                FilterMessage = "Set by " + (view.IsNull() ? "ALL" : view.SetBy);
                ShowHUD = true;
                try
                {
                    await DeviceHelper.ExecuteAsync(() =>
                    {
                        CurrentProblemList.Clear();
                    });
                }
                finally
                {
                    ShowHUD = false;
                }
            }
        }

        public ICommand QuerySettersCommand
        {
            get
            {
                return querySettersCommand ?? (querySettersCommand = new RelayCommand(async () =>
                {
                    // A query of 1 to 25 characters passes. A null or empty query fails, because
                    // the ?. chain yields null, which is not equal to true. With SetbyMe the
                    // setter is fixed, so a valid query is ignored.
                    if (SetterQuery?.IsBetweenMinAndMaxLength(1, 25) == true)
                    {
                        if (FilteredBy != Filter.SetbyMe)
                        {
                            try
                            {
                                FilterMessage = "Filtering setters...";
                                ShowHUD = true;
                                await DeviceHelper.Execute(() =>
                                {
                                    DataSource.SetterSearch(SetterQuery);
                                    // After the search, the cached setter list and the problem
                                    // list are cleared on the main thread, so the next reads pick
                                    // up the new results.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        DataSource.Setters.Clear();
                                        CurrentProblemList.Clear();
                                    });
                                });
                            }
                            finally
                            {
                                ShowHUD = false;
                            }
                        }
                    }
                    else
                    {
                        ShowMessage(string.Format(TextResources.MessageSetterQueryInvalid, 1, 25));
                    }
                }));
            }
        }

        public ICommand ResetQuerySettersCommand
        {
            get
            {
                return resetQuerySettersCommand ?? (resetQuerySettersCommand = new RelayCommand(async () =>
                {
                    if (FilteredBy != Filter.SetbyMe)
                    {
                        // Runs only when a setter search or a chosen setter is in place. It clears
                        // both, empties the cached setters and flags the setter list to scroll
                        // back to its start.
                        if (DataSource.LastSetterQuery.IsNotEmpty() || DataSource.Setby.IsNotNull())
                        {
                            try
                            {
                                FilterMessage = "Refreshing...";
                                ShowHUD = true;
                                await DeviceHelper.Execute(() =>
                                {
                                    DataSource.LastSetterQuery = null;
                                    DataSource.Setters.Clear();
                                    ShouldResetSettersToStart = true;
                                    if (DataSource.Setby.IsNotNull())
                                    {
                                        DataSource.Setby = null;
                                    }
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        CurrentProblemList.Clear();
                                    });
                                });
                            }
                            finally
                            {
                                ShowHUD = false;
                            }
                        }
                    }
                }));
            }
        }

        public ICommand ResetQueryProblemsCommand
        {
            get
            {
                return resetQueryProblemsCommand ?? (resetQueryProblemsCommand = new RelayCommand(async () =>
                {
                    // Runs only when a problem search is active. It drops the search and reloads
                    // the list without it.
                    if (DataSource.LastQuery.IsNotEmpty())
                    {
                        try
                        {
                            FilterMessage = "Refreshing...";
                            ShowHUD = true;
                            await DeviceHelper.Execute(() =>
                            {
                                DataSource.LastQuery = null;
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    CurrentProblemList.Clear();
                                });
                            });
                        }
                        finally
                        {
                            ShowHUD = false;
                        }
                    }
                }));
            }
        }

        public ICommand QueryProblemsCommand
        {
            get
            {
                return queryProblemsCommand ?? (queryProblemsCommand = new RelayCommand(async () =>
                {
                    // Uses the same 1-to-25 character rule as the setter search. For example, a
                    // 3-letter name passes and a 30-letter one shows the message with both limits
                    // filled in.
                    if (ProblemQuery?.IsBetweenMinAndMaxLength(1, 25) == true)
                    {
                        try
                        {
                            FilterMessage = "Filtering...";
                            ShowHUD = true;
                            await DeviceHelper.Execute(() =>
                            {
                                DataSource.ProblemSearch(ProblemQuery);
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    CurrentProblemList.Clear();
                                });
                            });
                        }
                        finally
                        {
                            ShowHUD = false;
                        }
                    }
                    else
                    {
                        ShowMessage(string.Format(TextResources.MessageProblemQueryInvalid, 1, 25));
                    }
                }));
            }
        }

        public ICommand RangeChangedCommand
        {
            // ApplyGradeChangedAsync reads the range from DataSource.LowGrade and HighGrade, so
            // those must already hold the new bounds when this runs.
            get { return rangeChangedCommand ?? (rangeChangedCommand = new RelayCommand<MoonRangeSlider>(async it => { await ApplyGradeChangedAsync(); })); }
        }

        public override ICommand SlideOptionPanelCommand
        {
            get
            {
                // The command argument is a fixed key. Any key not listed here toggles the option
                // panel.
                return slideOptionPanelCommand ?? (slideOptionPanelCommand = new RelayCommand<string>(async it =>
                {
                    switch (it)
                    {
                        case "Problems":
                            ShowProblems = !ShowProblems;
                            break;
                        case "Toggle":
                            ShowMenuPanel = !ShowMenuPanel;
                            break;
                        case "AddToLogbook":
                            // The checks run in order: a problem must be showing, it must be
                            // published, and the user must be logged in. A user who is not logged
                            // in goes to the pre-authorisation page.
                            if (CurrentProblem.IsNull())
                            {
                                ShowMessage(TextResources.MessageAttemptAddLogbook);
                            }
                            else if (UsingMyProblems)
                            {
                                ShowMessage(TextResources.MessageInvalidActionForNonPublish);
                            }
                            else if (App.Settings.HasLoggedIn)
                            {
                                App.Locator.Logbook.CurrentProblem = CurrentProblem;
                                await NavigateToAsync("AddToLogbook");
                            }
                            else
                            {
                                NavigateTo("PreAuthorisation");
                            }

                            break;
                        case "ViewLogbook":
                            if (App.Settings.HasLoggedIn)
                            {
                                ProgressMessage = TextResources.ProgressLoadingLogbook;
                                ShowProgress = true;
                                await NavigateToAsync("Logbook");
                            }
                            else
                            {
                                NavigateTo("PreAuthorisation");
                            }

                            break;
                        case "Edit":
                            App.Locator.ManageProblem.CurrentProblem = CurrentProblem;
                            await NavigateToAsync("ManageProblem");
                            break;
                        case "MyLists":
                            App.Locator.MyLists.CanAddToList = false;
                            ProgressMessage = TextResources.ProgressLoadingLists;
                            ShowProgress = true;
                            await NavigateToAsync(NavigationPages.MyLists);
                            break;
                        case "Comments":
                            // Closing comments through ShowComments already sets LogbookComments
                            // to null, so the null-conditional Clear that follows is skipped.
                            ShowComments = false;
                            LogbookComments?.Clear();
                            break;
                        default:
                            ShowOptionPanel = !ShowOptionPanel;
                            break;
                    }
                }));
            }
        }

        public ICommand TabChangedCommand
        {
            // A header of "MY PROBLEMS" turns on UsingMyProblems and skips the reload. For any
            // other tab, the list variables are reset and both the source's and this view model's
            // filter state are reloaded. The tab-dependent properties are raised, and the page's
            // holdset filter buttons are rebuilt. DataSource is raised for every tab.
            get { return tabChangedCommand ?? (tabChangedCommand = new RelayCommand<MoonTabItemHeader>(it => { UsingMyProblems = it.Text == "MY PROBLEMS"; selectedTab = it.Text; if (!UsingMyProblems) { try { FilterMessage = "Filtering..."; ShowHUD = true; ResetProblemListVars(); DataSource.LoadFilterState(); LoadFilterState(); RaisePropertyChanged(() => ExcludeMyRepeats); RaisePropertyChanged(() => CurrentProblemList); if (DatasourceFilter == DataSourceFilter.BookmarkedProblems) { RaisePropertyChanged(() => BookmarkedProblems); } var page = App.Locator.Moonboard.NavigationService.GetPage(typeof(IxdeTia.Pages.Moonboard)) as IxdeTia.Pages.Moonboard; page?.ReInitializeHoldsetFilters(); } finally { ShowHUD = false; } } RaisePropertyChanged(() => DataSource); })); }
        }

        public ICommand AddToMyListCommand
        {
            get { return addToMyListCommand ?? (addToMyListCommand = new RelayCommand<ProblemView>(async it => { if (!UsingMyProblems) { await ProcessAddToMyListCommandAsync(it); } else { ShowMessage(TextResources.MessageInvalidActionForNonPublish); } })); }
        }

        private async Task ProcessAddToMyListCommandAsync(ProblemView it)
        {
            // Refused only when there is neither a tapped problem nor a current one. The tapped
            // problem takes priority over CurrentProblem.
            if (it.IsNull() && CurrentProblem.IsNull())
            {
                ShowMessage(TextResources.MessageAddToListInvalid);
            }
            else
            {
                App.Locator.MyLists.CanAddToList = true;
                App.Locator.MyLists.CurrentProblem = it.IsNull() ? CurrentProblem : it;
                ProgressMessage = TextResources.ProgressLoadingLists;
                ShowProgress = true;
                await NavigateToAsync(NavigationPages.MyLists);
            }
        }

        public ICommand RefreshProblemsCommand
        {
            // IsRefreshing blocks overlapping runs. The progress handler is attached for the
            // download and detached in finally, so repeated refreshes never stack handlers. After
            // new problems arrive, a picked ProblemIndex is shifted by the count of entries
            // flagged true; for example, index 3 with two flagged entries becomes 5. A current
            // problem in the download with a positive ApiId and no owning list is then reloaded
            // with its moves, or cleared if that fails. Any exception ends the refresh quietly.
            get { return refreshProblemsCommand ?? (refreshProblemsCommand = new RelayCommand(async () => { try { if (App.IsConnected && !IsRefreshing) { IsRefreshing = true; FilterMessage = "Updating problems..."; ShowHUD = true; App.Locator.API.OnUpdateProgress += API_OnUpdateProgress; var problems = await App.Locator.API.GetProblemsAsync(false); if (problems?.Count > 0) { if (ProblemIndex > -1) { var modified = problems.Where(it => it.Value); ProblemIndex += modified.Count(); try { if (CurrentProblem.IsNotNull() && problems.FirstOrDefault(it => it.Item.ApiId == CurrentProblem.ApiId).IsNotNull() && CurrentProblem.ApiId > 0 && CurrentProblem.BelongsToList.IsNull()) { var fetched = ProblemView.FromApiId(CurrentProblem.ApiId); fetched.Moves = GetMovesByProblemId(fetched.Id, false); CurrentProblem = fetched; } } catch (Exception) { CurrentProblem = null; } } await DeviceHelper.Execute(() => { DependencyService.Get<INotifications>().Reset(); ShouldResetToStart = true; IsRefreshing = false; ShowHUD = false; }); } } else { ShowNoConnectionMessage(); } } catch (Exception) { } finally { App.Locator.API.OnUpdateProgress -= API_OnUpdateProgress; await DeviceHelper.Execute(() => { IsRefreshing = false; ShowHUD = false; refreshProblemList = false; }); } })); }
        }

        private void API_OnUpdateProgress(object sender, ProgressEventArgs e)
        {
            // For example, 40 done out of 200 gives "40 of 200 problems".
            FilterMessage = $"{e.Done} of {e.Total} problems";
        }

        public ICommand FilterCommand
        {
            // The string must name a Filter member exactly, since Enum.Parse throws
            // ArgumentException for any other text.
            get { return filterCommand ?? (filterCommand = new RelayCommand<string>(async filterType => { var filter = (Filter)Enum.Parse(typeof(Filter), filterType); await ApplyFilterAsync(filter); })); }
        }

        public ICommand BetaVideoCommand
        {
            // Does nothing without a current problem. The video address is
            // TextResources.MoonVideoUrl with the problem's ApiId appended.
            get { return betaVideoCommand ?? (betaVideoCommand = new RelayCommand(() => { if (CurrentProblem.IsNotNull()) { if (App.IsConnected) { App.Locator.Browser.UrlTitle = "100% CLIMBING"; App.Locator.Browser.Source = TextResources.MoonVideoUrl + CurrentProblem.ApiId.ToString(); NavigateTo("Browser"); } else { ShowNoConnectionMessage(); } } })); }
        }

        public ICommand SortCommand
        {
            get
            {
                return sortCommand ?? (sortCommand = new RelayCommand<string>((it) =>
                {
                    // Selecting the current sort again does nothing. A new sort is stored, saved
                    // with the rest of the filter state and applied by reloading the list from the
                    // top.
                    var sortBy = (Sort)Enum.Parse(typeof(Sort), it);
                    if (sortBy != SortedBy)
                    {
                        try
                        {
                            ShowHUD = true;
                            FilterMessage = string.Format("Sorting by {0}...", sortBy.ToString());
                            SortedBy = sortBy;
                            DeviceHelper.Execute(() =>
                            {
                                DataSource.SortBy = SortedBy;
                                DataSource.SaveFilterState();
                                CurrentProblemList.Clear();
                                ShouldResetToStart = true;
                            });
                        }
                        finally
                        {
                            ShowHUD = false;
                            ShouldResetToStart = false;
                        }
                    }
                }));
            }
        }

        public ICommand MyProblemSelectedCommand
        {
            get
            {
                return myProblemSelectedCommand ?? (myProblemSelectedCommand = new RelayCommand<ProblemView>(it =>
                                                                                               {
                                                                                                   // The index is taken within MyProblems, and
                                                                                                   // ProblemList is dropped. Swipes then walk
                                                                                                   // MyProblems, because UsingMyProblems picks it as
                                                                                                   // the swipe list.
                                                                                                   if (it.IsNotNull())
                                                                                                   {
                                                                                                       ProblemList = null;
                                                                                                       ProblemIndex = MyProblems.IndexOf(it);
                                                                                                       DisplayMyProblem(it, false);
                                                                                                       CloseAllPanels();
                                                                                                   }
                                                                                               }));
            }
        }

        public ICommand ProblemSelectedCommand
        {
            get
            {
                return problemSelectedCommand ?? (problemSelectedCommand = new RelayCommand<ProblemView>((it) =>
                {
                    // The index is taken within the list the tab shows, and ProblemList is
                    // dropped, so later swipes step through that same list.
                    if (it.IsNotNull())
                    {
                        ProblemList = null;
                        ProblemIndex = CurrentProblemList.IndexOf(it);
                        AssignProblemToCurrent(it);
                        CloseAllPanels();
                    }
                }));
            }
        }

        private void RemoveProblem(ProblemView view)
        {
            if (view.IsNotNull())
            {
                // After confirmation and only when connected, the server removal runs first. The
                // local copy is deleted by ApiId only on an Ok response. A removed current problem
                // (matched by Id) is cleared and its summary closed. Other responses show their
                // own message when they have one, and the unknown-error text otherwise.
                ShowConfirmation(string.Format(TextResources.MessageRemoveProblem, view.Name),
                                       async remove =>
                                        {
                                            if (remove)
                                            {
                                                if (App.IsConnected)
                                                {
                                                    ProgressMessage = TextResources.MessagePleaseWait;
                                                    ShowProgress = true;
                                                    try
                                                    {
                                                        var response = await RestApi.Instance.RemoveProblemAsync(view);
                                                        if (response != null && response.Status == ApiStatus.Ok)
                                                        {
                                                            App.Workunit.ProblemRepository.DeleteByApiId(view.ApiId);
                                                            CurrentProblemList.Clear();
                                                            if (CurrentProblem.IsNotNull() && view.Id == CurrentProblem.Id)
                                                            {
                                                                CurrentProblem = null;
                                                                if (ShowSummary)
                                                                {
                                                                    ShowSummary = false;
                                                                }
                                                            }
                                                            ShowMessage(response.Message);
                                                        }
                                                        else if (response.IsNotNull() && response.Message.IsNotEmpty())
                                                        {
                                                            ShowMessage(response.Message);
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
                                        });
            }
        }

        public void ClearCurrentList(bool raiseBookmarkedPropertyChanged = true)
        {
            CurrentProblemList.Clear();
        }

        private void AddProblemToRecentList(bool swipe = false)
        {
            // Posted to the main thread. A false return from AddProblem takes the added path and a
            // true return the already-present path, which shows its toast only for a swipe.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (CurrentProblem.IsNotNull())
                {
                    ToastText = string.Empty;
                    if (!BookmarkedList.AddProblem(CurrentProblem))
                    {
                        BookmarkedList.State = State.Updated;
                        BookmarkedList.Update();
                        if (App.IsLoaded<MyListsViewModel>())
                        {
                            App.Locator.MyLists.MyLists = null;
                        }

                        // Only a swipe shows the toast, reloads the bookmarked list and pushes
                        // lists to the server. Other callers update the stored list silently.
                        if (swipe)
                        {
                            ToastText = "Added " + CurrentProblem.Name + " to bookmarked problems";
                            ShowToast = true;
                            BookmarkedProblems.Clear();
                            if (App.IsConnected)
                            {
                                await App.Locator.API.PushMyListsAsync().ConfigureAwait(false);
                            }
                        }
                    }
                    else if (swipe)
                    {
                        ToastText = CurrentProblem.Name + " is already in the bookmarked problems list";
                        ShowToast = true;
                    }
                }
            });
        }

        #region Constructor
        public ProblemsViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            // Old lists are fixed before the filter state loads. selectedTab is still null here,
            // so LoadFilterState and the reset queries act on the main problem source.
            FixUpOldLists();
            ResetProblemListVars();
            LoadFilterState();
            // Raising BookmarkedProblems whenever the bookmarked source finishes a query lets
            // bound views re-read the collection.
            BookmarkedProblemDataSource.Instance.OnQueryComplete += (sender, args) => { RaisePropertyChanged("BookmarkedProblems"); };
            if (App.Settings.HasPerformedSetup && App.MyMoonboard.Holdsetup.IsNotNull())
            {
                DataSource.ResetDefaultQueries();
            }

            App.MoonboardSystem.DidRequestToChangeProblem += (sender, e) =>
            {
                // Whether MyProblems or the tab's list is chosen depends on UsingMyProblems;
                // MyProblemSelectedCommand picks MyProblems.
                var listSource = UsingMyProblems ? MyProblems : CurrentProblemList;
                try
                {
                    var shouldNavigate = true;
                    switch (e)
                    {
                        case ChangeProblemRequest.Previous:
                            // Previous moves forward in the list and Next moves back. Both clamp at
                            // the ends and then skip navigating, so a swipe past either end stays
                            // on the end problem.
                            ProblemIndex++;
                            // Bounds are checked against ProblemList, then the current My List,
                            // then the fallback list. For example, with 5 items and ProblemIndex
                            // 4, a Previous request makes it 5, which clamps back to 4 and cancels
                            // the move.
                            if (ProblemList.IsNotNullAndHasItems() && !SwipeThroughAllProblems)
                            {
                                if (ProblemIndex >= ProblemList.Count)
                                {
                                    ProblemIndex = ProblemList.Count - 1;
                                    shouldNavigate = false;
                                }
                            }
                            else if (App.Locator.MyLists.CurrentList.IsNotNullAndHasItems() && !SwipeThroughAllProblems)
                            {
                                if (ProblemIndex >= App.Locator.MyLists.CurrentList.Count)
                                {
                                    ProblemIndex = App.Locator.MyLists.CurrentList.Count - 1;
                                    shouldNavigate = false;
                                }
                            }
                            else
                            {
                                if (ProblemIndex >= listSource.Count)
                                {
                                    ProblemIndex = listSource.Count - 1;
                                    shouldNavigate = false;
                                }
                            }
                            break;
                        case ChangeProblemRequest.Next:
                            // For example, index 0 becomes -1, which clamps to 0 and cancels the
                            // move, so the first problem stays shown.
                            ProblemIndex--;
                            if (ProblemIndex < 0)
                            {
                                ProblemIndex = 0;
                                shouldNavigate = false;
                            }
                            break;
                    }
                    
                    // Navigation checks ProblemList before the current My List, the same order
                    // as the bounds above.
                    if (!SwipeThroughAllProblems && ProblemList.IsNotNullAndHasItems() && shouldNavigate)
                    {
                        DisplayProblem(ProblemList[ProblemIndex], true);
                    }
                    else if (!SwipeThroughAllProblems && App.Locator.MyLists.CurrentList.IsNotNullAndHasItems() && shouldNavigate)
                    {
                        AssignAndLightUp(App.Locator.MyLists.CurrentList[ProblemIndex], App.Locator.MyLists.CurrentList);
                    }
                    else if (shouldNavigate)
                    {
                        // ScrollToProblem is set only in this whole-list case, so only that list
                        // scrolls to follow a swipe.
                        AssignAndLightUp(listSource.ElementAt(ProblemIndex), null, UsingMyProblems);
                        ScrollToProblem = CurrentProblem;
                    }
                }
                catch (IndexOutOfRangeException)
                {
                }
            };
            // A swipe up bookmarks the current problem and shows a toast. A swipe down opens the
            // problems panel.
            IxdeTia.Moonboard.MoonboardSystem.DidRequestSwipeUp += (sender, e) => { AddProblemToRecentList(true); };
            IxdeTia.Moonboard.MoonboardSystem.DidRequestSwipeDown += (sender, e) => { ShowProblems = true; };
        }
        #endregion

        private async Task ApplyFilterAsync(Filter filter)
        {
            // Choosing the filter already in force does nothing.
            if (filter != FilteredBy)
            {
                try
                {
                    ShowHUD = true;
                    FilterMessage = $"Filter by {filter.ToString()}...";
                    await DeviceHelper.Execute(() =>
                    {
                        var originalFilter = FilteredBy;
                        FilteredBy = filter;
                        // Leaving SetbyMe drops its fixed setter. Entering SetbyMe fixes the
                        // setter to the signed-in climber and clears the setter search text.
                        if (originalFilter == Filter.SetbyMe && originalFilter != FilteredBy)
                        {
                            DataSource.Setby = null;
                        }
                        else if (filter == Filter.SetbyMe)
                        {
                            DataSource.Setby = SetterView.FromUserId(App.Climber.UserId);
                            SetterQuery = null;
                        }

                        // Logbook and Exclude My Repeats conflict, so choosing Logbook turns
                        // exclusion off in the source; the ExcludeMyRepeats setter blocks the
                        // opposite order.
                        if (filter == Filter.Logbook && DataSource.ExcludeMyRepeats)
                        {
                            DataSource.ExcludeMyRepeats = false;
                        }

                        if (filter == Filter.None && originalFilter == Filter.SetbyMe)
                        {
                            SetterQuery = null;
                        }
                        // The new filter is saved with the rest of the state before the list is
                        // cleared and scrolled back to the start.
                        DataSource.FilterBy = filter;
                        DataSource.SaveFilterState();
                        CurrentProblemList.Clear();
                        ShouldResetToStart = true;
                    });
                }
                finally
                {
                    ShowHUD = false;
                }
            }
        }

        /// <summary>
        /// The grade bounds must already be set on the data source. This saves them and reloads the
        /// list from its start.
        /// </summary>
        public async Task FilterByGradeAsync()
        {
            await DeviceHelper.Execute(() => { DataSource.SaveFilterState(); CurrentProblemList.Clear(); ShouldResetToStart = true; });
        }

        /// <summary>
        /// Returns selection to its starting state: no problem picked (index -1), no ProblemList
        /// subset and nothing to scroll to.
        /// </summary>
        public void ResetProblemListVars()
        {
            UsingMyProblems = false;
            ProblemIndex = -1;
            ProblemList = null;
            ScrollToProblem = null;
        }

        public void CloseAllPanels()
        {
            ShowProblems = false;
            ShowMenuPanel = false;
            ShowOptionPanel = false;
            ShowComments = false;
            ShowSummary = false;
        }

        private void AssignAndLightUp(ProblemView problemView, MyListView myListView = null, bool isMyProblem = false)
        {
            // Passes App.Settings.LightOnSwipe, so swipe-driven selections light the board only
            // when that setting is on.
            AssignProblemToCurrent(problemView, myListView, App.Settings.LightOnSwipe, isMyProblem);
        }

        private async Task ApplyGradeChangedAsync()
        {
            await Task.Factory.StartNew(async () =>
                                        {
                                            try
                                            {
                                                // The grade names for the HUD message are looked up
                                                // by the stored indexes. For example, low 0 and high
                                                // 3 give the first and fourth names in
                                                // GradeView.All. HUD changes are posted to the main
                                                // thread.
                                                var lowGrade = GradeView.All[DataSource.LowGrade];
                                                var highGrade = GradeView.All[DataSource.HighGrade];
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    ShowHUD = true;
                                                    FilterMessage = $"Filter by {lowGrade} to {highGrade}";
                                                });
                                                await FilterByGradeAsync();
                                            }
                                            finally
                                            {
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    ShowHUD = false;
                                                });
                                            }
                                        });
        }

        /// <summary>
        /// Puts the setter, sort, filter and grade range back to their defaults. The range spans
        /// all of GradeView.All; with ten grades, for example, that is 0 to 9.
        /// </summary>
        public void ResetFiltersAndSortToDefault()
        {
            DataSource.Setby = null;
            SortedBy = Sort.Newest;
            FilteredBy = Filter.None;
            DataSource.LowGrade = 0;
            DataSource.HighGrade = GradeView.All.Count - 1;
        }

        public void LoadFilterState()
        {
            var filterState = DataSource.FilterState;
            if (filterState.HasState)
            {
                // Each value goes through its property setter, so climb method, list and logbook
                // filter are also pushed into the data source, where they may clear and reload the
                // list. Filter and sort are stored as enum names and parsed back.
                SetterQuery = SetterView.FromUserId(filterState.SetbyId)?.SetBy;
                FilteredBy = (Filter)Enum.Parse(typeof(Filter), filterState.Filter);
                SortedBy = (Sort)Enum.Parse(typeof(Sort), filterState.SortedBy);
                ClimbMethod = filterState.ClimbMethod;
                SelectedList = filterState.SelectedList;
                LogbookFilter = filterState.LogbookFilter;
            }
            else
            {
                // With no saved state, only sort and filter are set, to Newest and None.
                SortedBy = Sort.Newest;
                FilteredBy = Filter.None;
            }
        }

        private void FixUpOldLists()
        {
            try
            {
                // Selects lists that are not deleted (a null state counts as 0), that belong to
                // the fixed holdset-up id given here and that have no configuration id (null
                // counts as 0). Each one gets a configuration saved, and the lists are pushed to
                // the server when connected. Any exception is ignored.
                var appLists = App.Workunit.MyListRepository.GetWithRawSql("select * from mylist where ifnull(state, 0) != ? and HoldsetupId = ? and ifnull(configurationid,0) = 0", State.Deleted, 15);
                if (appLists.Count > 0)
                {
                    foreach (var list in appLists)
                    {
                        MyListView.SaveConfiguration(list);
                    }
                    if (App.IsConnected)
                    {
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            await App.Locator.API.PushMyListsAsync();
                        });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Names the two sources a tab can map to, as reported by DatasourceFilter.
        /// </summary>
        public enum DataSourceFilter
        {
            BookmarkedProblems,
            Problems
        }
    }
}
