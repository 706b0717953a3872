/*
 * Drives the timer list and the create and edit timer page. MoonTimers is loaded lazily from the
 * database for the current hold setup and configuration, and commands create, edit, delete or
 * start timers. Choosing a list loads it from the repository. SplitListIntoSetsCommand divides
 * that list into equal sets, which CreateSplitElements shows in ListSets along with a coloured
 * summary. CreateTimer saves the timer, replaces its stored sets with ListSets and reloads
 * MoonTimers. NewTimerCommand and EditTimerCommand reset or fill this shared state before
 * navigating to the create page.
 */
using GalaSoft.MvvmLight.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using IxdeTia.DataViews;
using IxdeTia.Helpers;
using IxdeTia.Extensions;
using System.Collections.ObjectModel;
using IxdeTia.Data.Entities;

namespace IxdeTia.ViewModels
{
    public class TimersViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts with the create label; EditTimerCommand switches it to the update label.
        /// </summary>
        private string timerButtonText = DefaultButtonText;
        private const string DefaultSetButtonText = "  SELECT LIST  ";
        private const string DefaultUpdateButtonText = "  UPDATE TIMER  ";
        private const string DefaultButtonText = "  CREATE TIMER  ";
        private const string DefaultChangeSetButtonText = "  CHANGE LIST  ";
        private MoonTimerView timer;
        private int sets;
        private string selectedList;
        private bool showListSetText;
        private ObservableCollection<MyListView> listSets;
        private string numberOfProblemsText;
        private string listSetButtonText;
        private FormattedString listSetText;
        private ObservableCollection<MoonTimerView> moonTimers;
        private ICommand newTimerCommand;
        private ICommand editTimerCommand;
        private ICommand splitListIntoSetsCommand;
        private ICommand timerSelectedCommand;
        private ICommand selectListCommand;
        private ICommand createTimerCommand;
        private ICommand deleteTimerCommand;
        private ICommand slideOptionPanelCommand;

        public TimersViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public string SelectedList
        {
            get => selectedList;
            set
            {
                if (value.IsNotNull() && selectedList.IsNotEqualTo(value))
                {
                    // Finds the list by name and the current hold setup's ApiId, and the result
                    // replaces Timer.List. Timer must therefore already be set before a list is
                    // chosen.
                    Timer.List = MyListView.FromEntity(App.Workunit.MyListRepository
                        .FindBySql("select * from mylist where name = ? and HoldsetupId = ?", value, App.MyMoonboard.Holdsetup.ApiId));
                    NumberOfProblemsText = string.Format(TextResources.TimerSetsNumberOfProblemsText, AppSettings.CountToDisplayText(Timer.List.Count), Timer.List.Name);
                    // This runs before selectedList takes the new value, so ResetListsAndSets
                    // still sees the previous name. On a first choice, when that name is null, the
                    // sets are left alone.
                    ResetListsAndSets();
                }
                // A null value skips the lookup above but is still stored, which is how
                // NewTimerCommand clears the choice.
                selectedList = value;
                RaisePropertyChanged(() => SelectedList);
            }
        }

        public string NumberOfProblemsText
        {
            get => numberOfProblemsText;
            set
            {
                numberOfProblemsText = value;
                RaisePropertyChanged(() => NumberOfProblemsText);
            }
        }

        public string TimerButtonText
        {
            get => timerButtonText;
            set
            {
                timerButtonText = value;
                RaisePropertyChanged(() => TimerButtonText);
            }
        }

        public string ListSetButtonText
        {
            get => listSetButtonText;
            set
            {
                listSetButtonText = value;
                RaisePropertyChanged(() => ListSetButtonText);
            }
        }
        public int Sets
        {
            get => sets;
            set
            {
                sets = value;
                RaisePropertyChanged(() => Sets);
            }
        }

        /// <summary>
        /// Queried from the repository on every read; the names are not cached.
        /// </summary>
        public List<string> MyLists => App.Workunit.MyListRepository.GetListNames();

        public ObservableCollection<MyListView> ListSets
        {
            get
            {
                // The collection is recreated empty after being set to null, so ListSets never
                // returns null.
                if (listSets.IsNull())
                {
                    listSets = new ObservableCollection<MyListView>();
                }
                return listSets;
            }

            set
            {
                listSets = value;
                RaisePropertyChanged(() => ListSets);
            }
        }

        public MoonTimerView Timer
        {
            get => timer;
            set
            {
                timer = value;
                RaisePropertyChanged(() => Timer);
            }
        }

        public bool ShowListSetText
        {
            get => showListSetText;
            set
            {
                showListSetText = value;
                RaisePropertyChanged(() => ShowListSetText);
            }
        }

        public FormattedString ListSetText
        {
            get => listSetText;
            set
            {
                listSetText = value;
                RaisePropertyChanged(() => ListSetText);
            }
        }

        public ObservableCollection<MoonTimerView> MoonTimers
        {
            get
            {
                // The first read loads the timers from the database; later reads return the loaded
                // collection until it is replaced.
                if (moonTimers.IsNull())
                {
                    RefreshTimersFromDb();
                }
                return moonTimers;
            }

            set
            {
                moonTimers = value;
                RaisePropertyChanged(() => MoonTimers);
            }
        }


        #region ICommands
        public override ICommand SlideOptionPanelCommand => slideOptionPanelCommand ?? (slideOptionPanelCommand = new RelayCommand<string>(it =>
        {
            ShowOptionPanel = !ShowOptionPanel;
        }));

        public ICommand CreateTimerCommand => createTimerCommand ?? (createTimerCommand = new RelayCommand(() =>
        {
            // An Id above zero marks a timer that already exists, which picks the modify wording
            // instead of the add wording.
            if (Timer.IsValid())
            {
                var message = timer.Id > 0 ? TextResources.ConfirmModifyTimer : TextResources.ConfirmAddTimer;

                ShowConfirmation(string.Format(message, Timer.Name), confirm =>
                {
                    if (confirm)
                    {
                        // The timer is saved and the page closes only after the user confirms;
                        // declining leaves everything unsaved.
                        CreateTimer();
                        NavigateBack();
                    }
                });
            }
            else
            {
                ShowMessage(TextResources.MessageInvalidTimer);
            }
        }));

        public ICommand DeleteTimerCommand => deleteTimerCommand ?? (deleteTimerCommand = new RelayCommand<MoonTimerView>(view =>
        {
            if (view.IsNotNull())
            {
                ShowConfirmation(string.Format(TextResources.ConfirmDeleteTimer, view.Name),
                    confirmDelete =>
                    {
                        if (confirmDelete)
                        {
                            // The stored row is looked up by Id. Only when it is found is it
                            // deleted and the view removed from MoonTimers, which keeps the list
                            // and the database in step.
                            var row = App.Workunit.MoonTimerRepository.First(it => it.Id == view.Id);
                            if (row.IsNotNull())
                            {
                                App.Workunit.MoonTimerRepository.Delete(row);
                                MoonTimers.Remove(view);
                            }
                        }
                    });
            }
        }));

        public ICommand SelectListCommand => selectListCommand ?? (selectListCommand = new RelayCommand(async () =>
        {
            await NavigateToAsync("TimerSets");
        }));

        public ICommand TimerSelectedCommand => timerSelectedCommand ?? (timerSelectedCommand = new RelayCommand<MoonTimerView>(async it =>
        {
            // A timer without a list, or with an empty one, cannot start; the user gets a message
            // instead.
            if (it.List.IsNotNullAndHasItems())
            {
                // The chosen view is handed to the Timer view model and activated before
                // navigating, so that page finds it already set.
                App.Locator.Timer.Timer = it;
                App.Locator.Timer.ActivateTimer();
                await NavigateToAsync(NavigationPages.Timer);
            }
            else
            {
                ShowMessage(TextResources.MessageTimerNoListSelected);
            }
        }));

        public ICommand NewTimerCommand => newTimerCommand ?? (newTimerCommand = new RelayCommand(async () =>
        {
            Timer = new MoonTimerView();
            // Null passes the setter without a lookup, so the previous list choice is simply
            // cleared.
            SelectedList = null;
            ShowListSetText = false;
            // Setting null makes the next read of ListSets return a fresh empty collection.
            ListSets = null;
            NumberOfProblemsText = null;
            Sets = 0;
            ListSetButtonText = DefaultSetButtonText;
            // The create page opens only when at least one list exists; otherwise a message says
            // why.
            if (App.Workunit.MyListRepository.ListsCount() > 0)
            {
                await NavigateToAsync("CreateTimer");
            }
            else
            {
                ShowMessage(TextResources.MessageCreateTimerNoLists);
            }
        }));

        /// <summary>
        /// Sets SelectedList before the split display is rebuilt from the timer's stored sets, so
        /// the reset for a list other than the last one chosen cannot clear them.
        /// </summary>
        public ICommand EditTimerCommand => editTimerCommand ?? (editTimerCommand = new RelayCommand<MoonTimerView>(async view =>
        {
            if (view.IsNotNull())
            {
                Timer = view;
                SelectedList = Timer.List.Name;
                // Rebuilds ListSets and the summary from the timer's stored sets, each wrapped as
                // a list tagged with the current hold setup Id.
                CreateSplitElements(Timer.Sets.Select(it => new MyListView(it) { Name = it.Name, HoldsetupId = App.MyMoonboard.Holdsetup.Id }).ToList());
                TimerButtonText = DefaultUpdateButtonText;
                await NavigateToAsync("CreateTimer");
            }
        }));

        public ICommand SplitListIntoSetsCommand => splitListIntoSetsCommand ?? (splitListIntoSetsCommand = new RelayCommand(() =>
        {
            // More sets than problems is rejected first. For example, 5 problems with Sets = 8
            // shows the greater-than message.
            if (Timer.List.Count < Sets)
            {
                ShowMessage(string.Format(TextResources.MessageInvalidTimerSetGreaterThanProblems, AppSettings.CountToDisplayText(Timer.List.Count), Sets));
            }
            else if (Sets <= 0)
            {
                ShowMessage(TextResources.MessageInvalidTimerSetSplit);
            }
            else
            {
                // For example, 12 problems and Sets = 3 give setCount 4 and itemCount 0, so the
                // split goes ahead. 10 problems and Sets = 3 leave a remainder of 1, which shows a
                // message and splits nothing.
                var numberOfProblems = Timer.List.Count;
                var setCount = numberOfProblems / Sets;
                var itemCount = numberOfProblems % Sets;
                if (itemCount > 0)
                {
                    ShowMessage(string.Format(TextResources.TimerViewConfirmSplitSet, Sets));
                }
                else
                {
                    var list = Timer.List.ToList();
                    var sets = new List<MyListView>();

                    // setCount holds the number of problems per set. The loop then reads the first
                    // Sets pieces of the result and names them "Set 1", "Set 2" and so on.
                    var splittedList = list.SplitInto(setCount);
                    for (int i = 0; i < Sets; i++)
                    {
                        var mounsetList = new MyListView(splittedList[i]) { Name = $"Set {i + 1}", HoldsetupId = App.MyMoonboard.Holdsetup.Id };
                        sets.Add(mounsetList);
                    }

                    // The timer holds its sets as it does when read from the database, so saving checks the set rest.
                    Timer.Sets = sets.Select(it => new TimerSetView(it) { Name = it.Name }).ToList();
                    CreateSplitElements(sets);
                }
            }
        }));

        #endregion ICommands

        private void ResetListsAndSets()
        {
            // The previous split is cleared only when a list is loaded and an earlier name exists;
            // selectedList still holds that earlier name here.
            if (Timer.List.IsNotNull() && selectedList.IsNotNull())
            {
                Sets = 0;
                ListSets = null;
            }
        }

        /// <summary>
        /// Shows the given lists as the current split. It fills ListSets, builds a summary with the
        /// list name and set count in the accent colour, switches the button to the change-list
        /// label and makes Sets match the number of lists.
        /// </summary>
        private void CreateSplitElements(List<MyListView> lists)
        {
            ListSets = new ObservableCollection<MyListView>(lists);
            ListSetText = new FormattedString();
            ListSetText.Spans.Add(new Span { Text = "You have selected the list " });
            // The null-conditional operator leaves this span empty when no list is loaded, instead
            // of throwing.
            ListSetText.Spans.Add(new Span { Text = Timer.List?.Name, ForegroundColor = AppSettings.MoonOrangeColor });
            ListSetText.Spans.Add(new Span { Text = " which has been split into " });
            ListSetText.Spans.Add(new Span { Text = AppSettings.CountToDisplayText(lists.Count, "set"), ForegroundColor = AppSettings.MoonOrangeColor });

            ListSetButtonText = DefaultChangeSetButtonText;
            ShowListSetText = true;
            Sets = lists.Count;
        }

        private bool CreateTimer()
        {
            var mnTimer = MoonTimerView.ToEntity(Timer);
            // An existing timer is updated. A new one is inserted, takes the Id from the inserted
            // entity and is added to MoonTimers.
            if (mnTimer.Id > 0)
            {
                App.Workunit.MoonTimerRepository.Update(mnTimer);
            }
            else
            {
                App.Workunit.MoonTimerRepository.Insert(mnTimer);
                Timer.Id = mnTimer.Id;
                MoonTimers.Add(Timer);
            }
            // The timer's stored sets are deleted and rewritten from ListSets. Each set is
            // inserted before its problems are attached so that it has an identity to link to, and
            // an empty ListSets leaves the timer with no sets.
            App.Workunit.TimerSetRepository.DeleteAll(mnTimer.Id);
            ListSets.ForEach(ls =>
            {
                var timerSet = new TimerSet { Name = ls.Name, TimerId = mnTimer.Id };
                App.Workunit.TimerSetRepository.Insert(timerSet);
                App.Workunit.TimerSetRepository.AddProblems(timerSet, ls.Select(it => EntityHelper.ProblemViewToProblem(it)));
            });
            // MoonTimers is replaced with the database contents in name order, so the list
            // reflects what was just saved.
            RefreshTimersFromDb();
            return Timer.Id > 0;
        }

        private void RefreshTimersFromDb()
        {
            // Only timers for the current hold setup's ApiId and the current board configuration
            // are loaded, sorted by name.
            var timers = App.Workunit.MoonTimerRepository.GetWithRawSql(@"select * from moontimer where holdsetupid = ? and configurationid = ? order by name",
                App.MyMoonboard.Holdsetup.ApiId, App.MyMoonboard.MoonBoardConfigurationId).Select(it => MoonTimerView.FromEntity(it));
            MoonTimers = new ObservableCollection<MoonTimerView>(timers);
        }
    }

    /// <summary>
    /// Pairs a duration with its TimerTimeType.
    /// </summary>
    public class TimerTime
    {
        public TimeSpan Time { get; set; }
        public TimerTimeType TimeType { get; set; }
    }
}
