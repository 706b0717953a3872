/*
 * Runs the guided MoonBoard assessment as a step-by-step wizard, from the personal details through
 * a max problem, a practice problem, finger strength and a repetitions problem, to server-computed
 * results and a training list. CurrentStep holds an AssessmentStage number: StepCommand validates
 * and moves it by one, and ProblemSelectedCommand or AssessmentSelectedCommand jump it directly.
 * GotoStepAsync then shows the stage's view, persists the previous stage's input and records the
 * stage. Problem choices flow from a server-fetched cache through RebindProblemToUi into
 * CurrentAssessmentProblem and the board. Saved assessments are rebuilt from the local database so
 * a user can resume at the stored stage.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using IxdeTia.Comparers;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.Moonboard;
using IxdeTia.Pages.ContentViews;
using IxdeTia.Shared;
using IxdeTia.Shared.Views;
using IxdeTia.Shared.Views.Assessment;
using IxdeTia.UI;
using IxdeTia.Validation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Assessment = IxdeTia.Data.Entities.Assessment;
using MoonBoardAssessmentView = IxdeTia.Shared.Views.Assessment.MoonBoardAssessmentView;
using TimerView = IxdeTia.Pages.ContentViews.AssessmentTimer;

namespace IxdeTia.ViewModels
{
    /// <summary>
    /// View model bound as BindingContext by every assessment page it creates, so all steps share
    /// one Assessment, CurrentAssessmentProblem and step counter.
    /// </summary>
    public class AssessementViewModel : BaseViewModel
    {
        private ICommand stepCommand;

        private ICommand problemSelectedCommand;

        private ICommand slideOptionPanelCommand;

        private ICommand assessmentSelectedCommand;

        private ICommand startNewAssessmentCommand;

        private ICommand deleteAssessmentCommand;

        private ICommand addAsListCommand;

        private ICommand addedWeightChangedCommand;

        private ICommand viewChangedCommand;

        private ICommand homeCommand;

        private ICommand tryOtherProblemCommand;

        private ICommand practiceProblemCommand;

        /// <summary>
        /// The page currently shown for the active step; replacing it swaps the wizard content.
        /// </summary>
        private MoonView currentStepView;

        private bool canGoback;

        private bool canGoforward;

        private bool showMenuBar;

        private bool showProblems;

        /// <summary>
        /// Gates the board's previous/next problem requests handled in the constructor; true while
        /// choosing or climbing the max problem, false once the reps problem starts.
        /// </summary>
        private bool CanNavigateProblems { get; set; }

        /// <summary>
        /// Numeric AssessmentStage; ValidateAndChangeStepAsync adds or subtracts one, so the enum
        /// order is the wizard order.
        /// </summary>
        private int currentStep;

        private bool isAssessing;

        private bool isDoingReps;

        private MoonboardSystem moonboardSystem;

        private IEnumerable<ProblemView> assessmentProblems;

        private string titleText;

        private string smallTitleText;

        private string xSmallTitleText;

        private bool showFinish;

        private bool showTimer;

        private ProblemView selectedMaxMoonBoardProblem;

        private AssessmentProblemView currentAssessmentProblem;

        private MoonBoardAssessmentView assessment;

        private ObservableCollection<MoonBoardAssessmentView> assessments;

        private PersonalValidator personalValidator;

        private AssessmentProblemValidator assessmentProblemValidator;

        private FingerStrengthValidator fingerStrengthValidator;

        /// <summary>
        /// Position of the shown problem within AssessmentProblems; moved by board navigation
        /// requests and by SetProblemIndex, and -1 when the problem is not in that list.
        /// </summary>
        public int ProblemIndex { get; set; }

        /// <summary>
        /// Full set of assessment problems from the server, ordered by grade descending; once
        /// non-null, GetAssessmentProblemsAsync returns true without fetching again.
        /// </summary>
        private IEnumerable<ProblemView> AssessmentProblemsCache { get; set; }

        public List<ChartView> ChartDataActualRepetitions { get; set; }

        public List<ChartView> ChartDataExpectedRepetitions { get; set; }

        /// <summary>
        /// Server-computed outcome; when already present (loaded from a saved assessment),
        /// DisplayAssessmentResultsAsync shows it without calling the API.
        /// </summary>
        public AssessmentResultView AssessmentResult { get; set; }

        /// <summary>
        /// Created lazily; hold locations are loaded once from the holdset repository for the
        /// current layout and holdsets when the new system has none.
        /// </summary>
        public MoonboardSystem MoonboardSystem
        {
            get
            {
                if (moonboardSystem == null)
                {
                    moonboardSystem = new MoonboardSystem();
                    if (moonboardSystem.Locations.IsNull())
                    {
                        var locations = App.Workunit.HoldsetRepository.GetlocationsForHoldsets(App.MyMoonboard.Holdsetup.HoldLayoutId,
                            App.MyMoonboard.Holdsets.Select(it => it.Id));
                        moonboardSystem.Locations = new Locations(locations);
                    }
                }

                return moonboardSystem;
            }
        }

        /// <summary>
        /// Fires with the view being left; only leaving the board assessment page triggers the copy
        /// of timer reps below.
        /// </summary>
        public ICommand ViewChangedCommand => viewChangedCommand ?? (viewChangedCommand = new RelayCommand<MoonView>((oldView) =>
        {
            // The full type name is needed because the MoonBoardAssessmentView alias at the top
            // points to the data view of the same name.
            if (oldView.IsNotNull() && oldView.GetType() == typeof(IxdeTia.Pages.ContentViews.MoonBoardAssessmentView))
            {
                ShowTimer = false;

                //Save Repetitions because if you switch to the Timer display 
                //the TimerViewModel get changed so you loose the Repetitions
                CurrentAssessmentProblem.Repetitions = App.Locator.Timer.ActiveTimerReps.ToInt16();
                // Raised explicitly because Repetitions is changed on the existing object, so the
                // setter's own notification does not fire.
                RaisePropertyChanged(() => CurrentAssessmentProblem);

                // Reset Timer
                App.Locator.Timer.ResetTimer();
            }
        }));

        /// <summary>
        /// Tears down this view model and the timer before leaving, so the next visit starts from a
        /// fresh instance.
        /// </summary>
        public override ICommand HomeCommand =>
            homeCommand ?? (homeCommand = new RelayCommand<string>(
                (it) =>
                {
                    Cleanup();
                    NavigateBack();
                }));

        /// <summary>
        /// The parameter "Timer" toggles the timer overlay; any other value toggles the shared
        /// option panel.
        /// </summary>
        public override ICommand SlideOptionPanelCommand => slideOptionPanelCommand ?? (slideOptionPanelCommand =
                                                                new RelayCommand<string>((it) =>
                                                                {
                                                                    if (it == "Timer")
                                                                    {
                                                                        ShowTimer = !ShowTimer;
                                                                    }
                                                                    else
                                                                    {
                                                                        ShowOptionPanel = !ShowOptionPanel;
                                                                    }
                                                                }));

        /// <summary>
        /// Problems the user can page through; this set is replaced on the max-problem list, on
        /// back navigation into MaxProblem and by the final training list.
        /// </summary>
        public IEnumerable<ProblemView> AssessmentProblems
        {
            get => assessmentProblems;
            set
            {
                assessmentProblems = value;
                RaisePropertyChanged(() => AssessmentProblems);
            }
        }

        public PersonalValidator PersonalValidator
        {
            get => personalValidator;
            set
            {
                if (personalValidator != value)
                {
                    personalValidator = value;
                    RaisePropertyChanged();
                }
            }
        }

        public FingerStrengthValidator FingerStrengthValidator
        {
            get => fingerStrengthValidator;
            set
            {
                if (fingerStrengthValidator != value)
                {
                    fingerStrengthValidator = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Created on first read, unlike the personal and finger-strength validators, which the
        /// constructor assigns.
        /// </summary>
        public AssessmentProblemValidator AssessmentProblemValidator
        {
            get => assessmentProblemValidator ?? (assessmentProblemValidator = new AssessmentProblemValidator());
            set
            {
                if (assessmentProblemValidator != value)
                {
                    assessmentProblemValidator = value;
                    RaisePropertyChanged();
                }
            }
        }

        public ObservableCollection<MoonBoardAssessmentView> Assessments
        {
            get => assessments;
            set
            {
                if (assessments != value)
                {
                    assessments = value;
                    RaisePropertyChanged();
                }
            }
        }

        public MoonBoardAssessmentView Assessment
        {
            get => assessment;
            set
            {
                if (assessment != value)
                {
                    assessment = value;
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Never returns null: a blank AssessmentProblemView is created on first read.
        /// </summary>
        public AssessmentProblemView CurrentAssessmentProblem
        {
            get => currentAssessmentProblem ?? (currentAssessmentProblem = new AssessmentProblemView());
            set
            {
                if (currentAssessmentProblem != value)
                {
                    currentAssessmentProblem = value;
                    RaisePropertyChanged();
                }
            }
        }

        public string XSmallTitleText
        {
            get => xSmallTitleText;
            set
            {
                xSmallTitleText = value;
                RaisePropertyChanged();
            }
        }

        public string SmallTitleText
        {
            get => smallTitleText;
            set
            {
                smallTitleText = value;
                RaisePropertyChanged();
            }
        }

        public string TitleText
        {
            get => titleText;
            set
            {
                titleText = value;
                RaisePropertyChanged();
            }
        }

        public bool IsDoingReps
        {
            get => isDoingReps;
            set
            {
                isDoingReps = value;
                RaisePropertyChanged();
            }
        }

        public bool IsAssessing
        {
            get => isAssessing;
            set
            {
                isAssessing = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowTimer
        {
            get => showTimer;
            set
            {
                showTimer = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowFinish
        {
            get => showFinish;
            set
            {
                showFinish = value;
                RaisePropertyChanged();
            }
        }

        public int CurrentStep
        {
            get => currentStep;
            set
            {
                currentStep = value;
                RaisePropertyChanged(() => CurrentStep);
            }
        }

        /// <summary>
        /// Direction of the last step request; GotoStepAsync and TryOtherProblemCommand read it to
        /// decide whether to restore the cached problem list or persist data.
        /// </summary>
        public AssessmentDirection Direction { get; set; }

        /// <summary>
        /// Assessment attempts cannot be logged as projects, so that option is removed from the
        /// base list.
        /// </summary>
        public override List<string> TryTypes => base.TryTypes.Where(it => it != "Project").ToList();

        public bool ShowMenuBar
        {
            get => showMenuBar;
            set
            {
                showMenuBar = value;
                RaisePropertyChanged(() => ShowMenuBar);
            }
        }

        public bool ShowProblems
        {
            get => showProblems;
            set
            {
                showProblems = value;
                RaisePropertyChanged(() => ShowProblems);
            }
        }

        public ProblemView SelectedMaxMoonBoardProblem
        {
            get => selectedMaxMoonBoardProblem;
            set
            {
                selectedMaxMoonBoardProblem = value;
                RaisePropertyChanged(() => SelectedMaxMoonBoardProblem);
            }
        }

        public bool CanGoback
        {
            get => canGoback;
            set
            {
                canGoback = value;
                RaisePropertyChanged(() => CanGoback);
            }
        }

        public bool CanGoforward
        {
            get => canGoforward;
            set
            {
                canGoforward = value;
                RaisePropertyChanged(() => CanGoforward);
            }
        }

        public MoonView CurrentStepView
        {
            get => currentStepView;
            set
            {
                currentStepView = value;
                RaisePropertyChanged(() => CurrentStepView);
            }
        }

        /// <summary>
        /// Blocks synchronously on the async measurement setting each time it is read; "Metric"
        /// gives cm, any other value gives ft/in.
        /// </summary>
        public string LengthText => AppSettings.GetUserMeasurementAsync().GetAwaiter().GetResult() == "Metric" ? "cm" : "ft/in";

        /// <summary>
        /// Same setting lookup as LengthText; "Metric" gives kg, anything else lb.
        /// </summary>
        public string WeightText => AppSettings.GetUserMeasurementAsync().GetAwaiter().GetResult() == "Metric" ? "kg" : "lb";

        /// <summary>
        /// Opens the current problem on the main board for practice, provided the board's holdsetup
        /// matches the problem's and all required holdsets are installed.
        /// </summary>
        public ICommand PracticeProblemCommand => practiceProblemCommand ?? (practiceProblemCommand = new RelayCommand(async () =>
        {
            try
            {
                if (HoldsetupView.EqualsHoldsetup(CurrentProblem.Holdsetup.Description))
                {
                    // When holdsets are missing, the message lists MissingHoldsets, which the
                    // CanDisplayProblem check is expected to have filled.
                    if (CanDisplayProblem(CurrentProblem.Id))
                    {
                        App.ResetAllLists();
                        App.Locator.Moonboard.DisplayProblem(CurrentProblem, true);
                        await NavigateToAsync("Moonboard");
                        // Cleanup runs after navigation so this instance and the timer are
                        // unregistered once the board page is up.
                        Cleanup();
                    }
                    else
                    {
                        ShowMessage(string.Format(TextResources.MessageLogbookHoldsetError, string.Join(", ", MissingHoldsets.Select(it => it)), App.MyMoonboard.Holdsetup.Description));
                    }
                }
                else
                {
                    CannotDisplayProblemMessage(CurrentProblem);
                }
            }
            catch (NullReferenceException)
            {
                UnknownProblemErrorMessage();
            }
        }));

        /// <summary>
        /// Recomputes the strength-to-weight ratio from the body weight and added weight text
        /// fields; unparsable text parses to 0 and leaves the ratio unchanged.
        /// </summary>
        public ICommand AddedWeightChangedCommand => addedWeightChangedCommand ?? (addedWeightChangedCommand = new RelayCommand(() =>
        {
            if (Assessment.AddedWeight.IsNotEmpty())
            {
                double.TryParse(Assessment.Weight, out var weight);
                double.TryParse(Assessment.AddedWeight, out var addedWeight);

                // Example: weight 70 and added 35 give ((70 + 35) / 70) * 100 = 150, stored as
                // "150%"; the cast truncates, so 70 and 10 give 114%.
                if (weight > 0 && addedWeight > 0)
                {
                    Assessment.StrengthToWeightRatio = $"{(int)(((weight + addedWeight) / weight) * 100)}%";
                    RaisePropertyChanged(() => Assessment);
                }
            }
            else
            {
                // Whitespace-free empty value replaces whatever empty text was entered, keeping
                // the field normalised.
                Assessment.AddedWeight = string.Empty;
            }
        }));

        /// <summary>
        /// Saves the current AssessmentProblems as a new named list for this board's holdsetup and
        /// configuration, then refreshes any loaded list views and pushes lists to the server.
        /// </summary>
        public ICommand AddAsListCommand => addAsListCommand ?? (addAsListCommand = new RelayCommand<string>(async (newlist) =>
        {
            if (newlist.IsNotEmpty())
            {
                // Name match is case-insensitive and ignores deleted lists; a null state counts as
                // 0 through ifnull.
                var list = App.Workunit.MyListRepository.GetWithRawSql(
                    "select * from mylist where lower(name) == ? and ifnull(state, 0) != ? and HoldsetupId = ? and configurationid = ?",
                    newlist.ToLower(), State.Deleted, App.MyMoonboard.Holdsetup.ApiId,
                    App.MyMoonboard.MoonBoardConfigurationId).FirstOrDefault();

                if (list.IsNull())
                {
                    // New lists are stored with an upper-case name, so two names differing only in
                    // case cannot both exist.
                    list = new MyList
                    {
                        HoldsetupId = App.MyMoonboard.Holdsetup.ApiId,
                        Name = newlist.ToUpper(),
                        State = State.Notset,
                        ConfigurationId = App.MyMoonboard.MoonBoardConfigurationId
                    };
                    App.Workunit.MyListRepository.Insert(list);

                    // Each assessment problem is linked only if it exists in the local problem
                    // table; problems missing locally are skipped silently.
                    AssessmentProblems.ForEach(it =>
                    {
                        var problem = App.Workunit.ProblemRepository.FindBySql("select * from problem where apiid = ? limit 1", it.ApiId);
                        if (problem.IsNotNull())
                        {
                            var item = new MyListToProblem
                            {
                                MyListId = list.Id,
                                ProblemId = problem.ApiId
                            };
                            App.Workunit.Context.Insert(item);
                        }
                    });

                    ShowMessage($"The list `{newlist}` has been added to your lists.");

                    // Other view models are touched only if already created, so none is
                    // instantiated just to be refreshed.
                    if (App.IsLoaded<MoonboardViewModel>())
                    {
                        App.Locator.Moonboard.MyLists = null;
                        App.Locator.Moonboard.CurrentProblemList.Clear();
                    }

                    if (App.IsLoaded<MyListsViewModel>())
                    {
                        App.Locator.MyLists.RefreshMyListsFromDb();
                    }

                    await App.Locator.API.PushMyListsAsync();
                    ShowOptionPanel = false;
                }
                else
                {
                    ShowMessage(TextResources.MessageAddNewListInvalid);
                }
            }
            else
            {
                ShowMessage(string.Format(TextResources.MessageListNameInvalid, 1, 25));
            }
        }));

        /// <summary>
        /// Asks for confirmation, then removes the assessment from the visible list and deletes it
        /// and its problems from the database.
        /// </summary>
        public ICommand DeleteAssessmentCommand => deleteAssessmentCommand ??
                                                   (deleteAssessmentCommand = new RelayCommand<MoonBoardAssessmentView>(
                                                       (view) =>
                                                       {
                                                           ShowConfirmation(TextResources.ConfirmDeleteAssessment, (confirmDelete) =>
                                                                 {
                                                                     if (confirmDelete)
                                                                     {
                                                                         Assessments.Remove(view);
                                                                         App.Workunit.AssessmentRepository.DeleteWithProblems(view.Id);
                                                                     }
                                                                 });
                                                       }));

        /// <summary>
        /// Starts a fresh run: fetches or reuses the assessment problem set, and only on success
        /// creates a new Assessment and opens the Personal step.
        /// </summary>
        public ICommand StartNewAssessmentCommand => startNewAssessmentCommand ?? (startNewAssessmentCommand = new RelayCommand(async () =>
        {
            ProgressMessage = "Loading...";
            ShowProgressOnUIThread(true);

            var fetched = await GetAssessmentProblemsAsync(App.MyMoonboard.Holdsetup.ApiId, App.MyMoonboard.MoonBoardConfigurationId);
            if (fetched)
            {
                CurrentStep = 1;
                BeginNewAssessessment();
                ShowMenuBar = true;
                await GotoStepAsync(AssessmentStage.Personal);
            }

            // Runs whether or not the fetch succeeded, so a failed fetch still clears the loading
            // indicator.
            ShowProgressOnUIThread(false);
        }));

        /// <summary>
        /// Resumes a saved assessment at its stored stage, rebuilding the full view from the
        /// database rather than using the list item, which carries only id, date, stage and ids.
        /// </summary>
        public ICommand AssessmentSelectedCommand => assessmentSelectedCommand ?? (assessmentSelectedCommand = new RelayCommand<MoonBoardAssessmentView>(async (view) =>
                                                               {
                                                                   ProgressMessage = "Loading...";
                                                                   ShowProgressOnUIThread(true);

                                                                   var stage = (AssessmentStage)view.Stage;

                                                                   var fetched = true;

                                                                   Assessment = AssessmentViewFromId(view.Id);

                                                                   // A finished assessment needs no problem set because
                                                                   // its results come from the stored values.
                                                                   if (stage != AssessmentStage.Results)
                                                                   {
                                                                       fetched = await GetAssessmentProblemsAsync(Assessment.HoldsetupId, Assessment.MoonBoardConfigurationId);
                                                                   }

                                                                   if (fetched)
                                                                   {
                                                                       CurrentStep = view.Stage;
                                                                       var problemApiId = 0;

                                                                       // Stages before MaxProblem leave problemApiId at 0,
                                                                       // so no board problem is assigned for them.
                                                                       switch (stage)
                                                                       {
                                                                           case AssessmentStage.MaxProblem:
                                                                           case AssessmentStage.MaxProblemResults:
                                                                               CurrentAssessmentProblem = Assessment.MaxProblem;
                                                                               problemApiId = Assessment.MaxProblem.ProblemId;
                                                                               break;
                                                                           case AssessmentStage.RepsProblem:
                                                                           case AssessmentStage.RepsProblemResults:
                                                                           case AssessmentStage.Results:
                                                                               CurrentAssessmentProblem = Assessment.RepetitionProblem;
                                                                               problemApiId = Assessment.RepetitionProblem.ProblemId;
                                                                               break;
                                                                       }

                                                                       if (problemApiId > 0)
                                                                       {
                                                                           // ProblemView.FromApiId rebuilds the problem from
                                                                           // its server id so the board shows the stored
                                                                           // problem.
                                                                           AssignProblemToCurrent(ProblemView.FromApiId(problemApiId), null);
                                                                       }

                                                                       ShowMenuBar = true;
                                                                       // update is false so resuming does not rewrite
                                                                       // stored data; only the stage is saved again.
                                                                       await GotoStepAsync(stage, false);
                                                                   }

                                                                   ShowProgressOnUIThread(false);
                                                               }));

        /// <summary>
        /// Maps the stored Assessment row and its AssessmentProblem rows into a view; returns null
        /// when no row has the id.
        /// </summary>
        private MoonBoardAssessmentView AssessmentViewFromId(int Id)
        {
            var entity = App.Workunit.AssessmentRepository.First(it => it.Id == Id);
            if (entity.IsNotNull())
            {
                var view = new MoonBoardAssessmentView
                {
                    Id = entity.Id,
                    ApiId = entity.ApiId,
                    Age = entity.Age,
                    ApeIndex = entity.ApeIndex,
                    DateInserted = entity.DateInserted,
                    Gender = entity.Gender,
                    TrainingDays = entity.TrainingDays,
                    ClimbingFocus = entity.ClimbingFocus,
                    HardestBoulder = entity.HardestBoulder,
                    HardestMoonBoardProblem = entity.HardestMoonBoardProblem,
                    HardestMoonBoardProblemDate = entity.HardestMoonBoardProblemDate,
                    HardestRedpoint = entity.HardestRedpoint,
                    Height = entity.Height,
                    Weight = entity.Weight,
                    YearsClimbing = entity.YearsClimbing,
                    MoonBoardConfigurationId = entity.MoonBoardConfigurationId,
                    HoldsetupId = entity.HoldsetupId,
                    GradeOffset = entity.GradeOffset,
                    ExpectedRepetitions = entity.ExpectedRepetitions,
                    NumberOfProblems = entity.NumberOfProblems,
                    Message = entity.Message,
                    AddedWeight = entity.AddedWeight,
                    StrengthToWeightRatio = entity.StrengthToWeightRatio.IsEmpty() ? "0%" : entity.StrengthToWeightRatio
                };

                // Loads the hardest MoonBoard problem for display only when one was recorded.
                if (view.HardestMoonBoardProblem > 0)
                    SelectedMaxMoonBoardProblem = ProblemView.FromApiId(view.HardestMoonBoardProblem);

                // Check if we have problems...
                var problems =
                     App.Workunit.BaseRepository<AssessmentProblem>().GetWithRawSqlAsEnumerable("select * from assessmentproblem ap where ap.assessmentid = ?", entity.Id);

                // Each stored problem fills the max or repetition slot by its type; other types
                // are ignored and, with duplicates, the last one read wins.
                if (problems.Any())
                {
                    problems.ForEach(it =>
                     {
                         switch (it.AssessmentProblemType)
                         {
                             case AssessmentProblemType.MaximumProblem:
                                 view.MaxProblem = AssessmentProblemViewFromEntity(it);
                                 break;
                             case AssessmentProblemType.RepetitionProblem:
                                 view.RepetitionProblem = AssessmentProblemViewFromEntity(it);
                                 break;
                         }
                     });
                }

                // Missing slots become blank problem views dated now, so later steps can read
                // MaxProblem and RepetitionProblem without null checks.
                view.MaxProblem = view.MaxProblem.IsNull() ? new AssessmentProblemView { DateClimbed = DateTime.Now } : view.MaxProblem;
                view.RepetitionProblem = view.RepetitionProblem.IsNull() ? new AssessmentProblemView { DateClimbed = DateTime.Now } : view.RepetitionProblem;

                // A positive ExpectedRepetitions means results were already received and saved, so
                // the result view is rebuilt locally.
                if (entity.ExpectedRepetitions > 0)
                {
                    AssessmentResult = new AssessmentResultView(view);
                }

                return view;
            }

            return null;
        }

        /// <summary>
        /// Copies a stored assessment problem into its view; the stored NumberOfReps becomes
        /// Repetitions.
        /// </summary>
        private AssessmentProblemView AssessmentProblemViewFromEntity(AssessmentProblem entity)
        {
            return new AssessmentProblemView
            {
                Id = entity.Id,
                ProblemId = entity.ProblemId,
                Attempts = entity.Attempts,
                Comment = entity.Comment,
                NumberOfTries = entity.NumberOfTries,
                AssessmentProblemType = entity.AssessmentProblemType,
                ProblemType = entity.ProblemType,
                Repetitions = entity.NumberOfReps,
                DateClimbed = entity.DateClimbed
            };
        }

        /// <summary>
        /// Returns to the max-problem list; data is persisted on the way only when the last step
        /// request went back.
        /// </summary>
        public ICommand TryOtherProblemCommand => tryOtherProblemCommand ?? (tryOtherProblemCommand = new RelayCommand(async () =>
                                                      {
                                                          CurrentStep = (int)AssessmentStage.SelectMaxProblem;
                                                          await GotoStepAsync(AssessmentStage.SelectMaxProblem, Direction == AssessmentDirection.Back);

                                                      }));

        /// <summary>
        /// Parameter "forward" moves on; any other value, including null, moves back.
        /// </summary>
        public ICommand StepCommand => stepCommand ?? (stepCommand = new RelayCommand<string>(
                                           async (direction) =>
                                           {
                                               Direction = direction == "forward" ?
                                                               AssessmentDirection.Forward
                                                                   :
                                                               AssessmentDirection.Back;

                                               await ValidateAndChangeStepAsync();
                                           }));

        /// <summary>
        /// Validates the current stage when moving forward, then moves CurrentStep by one and shows
        /// the new stage; a failed validation leaves the step unchanged.
        /// </summary>
        public async Task ValidateAndChangeStepAsync()
        {
            var step = (AssessmentStage)CurrentStep;

            // The personal details are checked on every forward step, not only on the Personal
            // stage.
            if (Direction == AssessmentDirection.Forward)
            {
                var result = await PersonalValidator.ValidateAsync(Assessment);
                if (!result.IsValid) return;
            }

            if (Direction == AssessmentDirection.Forward && step == AssessmentStage.FingerStrength)
            {
                var result = await FingerStrengthValidator.ValidateAsync(Assessment);
                if (!result.IsValid) return;
            }

            // Both result stages validate the problem being recorded, whichever problem that is.
            if (Direction == AssessmentDirection.Forward && (step == AssessmentStage.MaxProblemResults ||
                                                             step == AssessmentStage.RepsProblemResults))
            {
                var result = await AssessmentProblemValidator.ValidateAsync(CurrentAssessmentProblem);
                if (!result.IsValid) return;
            }

            // Clears the board title and assessing flags so a stage that does not set them does
            // not show the previous stage's values.
            ResetGui();

            // Example: forward from MaxProblemResults (4) gives PracticeRepsProblem (5); back from
            // Personal (1) gives Introduction (0).
            CurrentStep = Direction == AssessmentDirection.Forward ? CurrentStep + 1 : CurrentStep - 1;
            step = (AssessmentStage)CurrentStep;

            await GotoStepAsync(step, Direction == AssessmentDirection.Forward);
        }

        /// <summary>
        /// Shows the page for a stage and, when update is true, saves the data entered on the stage
        /// before it; most stages also record themselves as the stored Stage.
        /// </summary>
        public async Task GotoStepAsync(AssessmentStage stage, bool update = true)
        {
            switch (stage)
            {
                case AssessmentStage.Introduction:
                    DisplayIntroduction();
                    break;

                case AssessmentStage.Personal:
                    DisplayBiometricsView();
                    break;

                // The personal data is written before the stage is saved, because for a new
                // assessment that insert creates the row and Id the stage update looks up.
                case AssessmentStage.SelectMaxProblem:
                    UpdateAssessment(AssessmentStage.Personal, update);
                    DisplayAssessmentProblems();

                    ShowProgressOnUIThread(false);
                    SaveCurrentStage(AssessmentStage.SelectMaxProblem);
                    break;

                case AssessmentStage.MaxProblem:

                    CanNavigateProblems = true;

                    // Going back into this stage restores the full cached list, replacing any
                    // filtered list the later steps set.
                    if (Direction == AssessmentDirection.Back)
                    {
                        AssessmentProblems = AssessmentProblemsCache;
                    }
                    // Sets the index and current assessment problem from the stored max problem
                    // before the board view is built around it.
                    ReAssignProblemToCurrent(Assessment.MaxProblem, AssessmentProblemType.MaximumProblem);
                    AssignMoonBoardAssessmentViewAndContext();
                    UpdateAssessment(AssessmentStage.MaxProblem, update);

                    SaveCurrentStage(AssessmentStage.MaxProblem);
                    break;

                case AssessmentStage.MaxProblemResults:

                    SaveCurrentStage(AssessmentStage.MaxProblemResults);
                    // Passing true also assigns the max problem to the board so the results page
                    // shows it.
                    ReAssignProblemToCurrent(Assessment.MaxProblem, AssessmentProblemType.MaximumProblem, true);
                    DisplayMaxProblemResults();
                    UpdateAssessment(AssessmentStage.MaxProblem, update);
                    break;

                case AssessmentStage.PracticeRepsProblem:
                    // This case follows MaxProblemResults, so the max problem results entered on
                    // the previous screen are saved here, before the board moves to the practice
                    // problem.
                    UpdateAssessment(AssessmentStage.MaxProblem, update);
                    DisplayPracticeRepsView();
                    SaveCurrentStage(AssessmentStage.PracticeRepsProblem);
                    break;

                // PracticeRepsProblem has no case in UpdateAssessment, so nothing is written here
                // for the practice step.
                case AssessmentStage.FingerStrength:
                    UpdateAssessment(AssessmentStage.PracticeRepsProblem, update);
                    DisplayFingerStrengthView();
                    SaveCurrentStage(AssessmentStage.FingerStrength);
                    break;

                case AssessmentStage.SelectRepsProblem:

                    // Saves the added weight and ratio entered on the finger-strength page.
                    UpdateAssessment(AssessmentStage.FingerStrength, update);
                    DisplayProblemForReps();
                    SaveCurrentStage(AssessmentStage.SelectRepsProblem);
                    break;

                case AssessmentStage.RepsProblem:

                    // Board navigation is locked so the reps problem cannot be swapped while reps
                    // are counted.
                    CanNavigateProblems = false;
                    CanGoback = true;
                    CanGoforward = false;
                    IsDoingReps = true;
                    SummaryTitle = TextResources.TitleClimbAssessmentReps;

                    AssignMoonBoardAssessmentViewAndContext();

                    UpdateAssessment(AssessmentStage.RepsProblem, update);

                    SaveCurrentStage(AssessmentStage.RepsProblem);
                    break;

                case AssessmentStage.RepsProblemResults:

                    CanGoback = true;
                    CanGoforward = true;
                    SummaryTitle = TextResources.TitleAssessmentRepsResults;
                    // This stage saves nothing itself; the reps entered here are written when
                    // Results is reached.
                    CurrentStepView = new AssessmentRepsResults { BindingContext = this };

                    SaveCurrentStage(AssessmentStage.RepsProblemResults);
                    break;

                // Saves the reps problem before fetching results so the server submission includes
                // it.
                case AssessmentStage.Results:

                    UpdateAssessment(AssessmentStage.RepsProblem, update);
                    await DisplayAssessmentResultsAsync();

                    SaveCurrentStage(AssessmentStage.Results);
                    break;

                // Stage is not saved here, so a resumed assessment reopens at Results rather than
                // at the list.
                case AssessmentStage.ProblemList:

                    DisplayListForTraining();
                    break;
            }
        }

        /// <summary>
        /// Skips persistence when update is false, which is how resuming and back navigation avoid
        /// rewriting data.
        /// </summary>
        private void UpdateAssessment(AssessmentStage stage, bool update)
        {
            if (update)
            {
                UpdateAssessment(stage);
            }
        }

        /// <summary>
        /// Points the view model at a stored assessment problem: updates ProblemIndex, replaces
        /// CurrentAssessmentProblem when its type differs, and optionally puts the problem on the
        /// board.
        /// </summary>
        private void ReAssignProblemToCurrent(AssessmentProblemView view,
            AssessmentProblemType problemType, bool reAssignCurrent = false)
        {
            ProblemView problemView = null;
            // A ProblemId of 0 means no problem was chosen, so problemView stays null and no index
            // is set.
            if (view.ProblemId > 0)
            {
                problemView = ProblemView.FromApiId(view.ProblemId);
                SetProblemIndex(problemView);
            }

            // Keeps the current problem when it already has this type, so values being edited are
            // not overwritten by the stored copy.
            if (CurrentAssessmentProblem.AssessmentProblemType != problemType && view.ProblemId > 0)
            {
                CurrentAssessmentProblem = view;
            }

            if (reAssignCurrent)
            {
                AssignProblemToCurrent(problemView, null, true, false);
            }
        }

        /// <summary>
        /// Creates an unsaved assessment (Id 0) for the current board, prefilled with the hardest
        /// benchmark in the logbook and dated blank problem slots.
        /// </summary>
        private void BeginNewAssessessment()
        {
            SelectedMaxMoonBoardProblem = App.Workunit.LogbookRepository.GetMaxBenchmarkClimbed();

            Assessment = new MoonBoardAssessmentView
            {
                HoldsetupId = App.MyMoonboard.Holdsetup.ApiId,
                MoonBoardConfigurationId = App.MyMoonboard.MoonBoardConfigurationId,
                HardestMoonBoardProblem = SelectedMaxMoonBoardProblem.IsNull() ? 0 : SelectedMaxMoonBoardProblem.ApiId,
                HardestMoonBoardProblemDate = SelectedMaxMoonBoardProblem?.LogbookDateClimbed,
                MaxProblem = new AssessmentProblemView { DateClimbed = DateTime.Now, AssessmentProblemType = AssessmentProblemType.MaximumProblem },
                RepetitionProblem = new AssessmentProblemView { DateClimbed = DateTime.Now, AssessmentProblemType = AssessmentProblemType.RepetitionProblem },
                StrengthToWeightRatio = "0%"
            };
        }

        /// <summary>
        /// Resets and unregisters the timer view model if it exists, then unregisters this instance
        /// from the SimpleIoc container.
        /// </summary>
        public override void Cleanup()
        {
            if (App.IsLoaded<TimerViewModel>())
            {
                App.Locator.Timer.ResetTimer();
                SimpleIoc.Default.Unregister<TimerViewModel>(App.Locator.Timer);
            }

            SimpleIoc.Default.Unregister<AssessementViewModel>(App.Locator.Assessment);
        }

        private void DisplayIntroduction()
        {
            CanGoback = false;
            CanGoforward = false;
            CurrentStepView = new AssessmentIntroduction { BindingContext = this };
            SummaryTitle = TextResources.TitleAssessmentAssessments;
        }

        private void DisplayBiometricsView()
        {
            CanGoback = false;
            CanGoforward = true;
            CurrentStepView = new Biometrics { BindingContext = this };
            SummaryTitle = TextResources.TitleAssessmentPersonal;
        }

        /// <summary>
        /// Picks the practice problem from the max problem's grade before building the page that
        /// shows it.
        /// </summary>
        private void DisplayPracticeRepsView()
        {
            CanGoback = true;
            CanGoforward = true;
            GetProblemForReps();
            CurrentStepView = new AssessmentProblemReps { BindingContext = this };
            SummaryTitle = "Practice Problem";
        }

        private void DisplayFingerStrengthView()
        {
            CanGoback = true;
            CanGoforward = true;
            CurrentStepView = new AssessmentFingerStrength { BindingContext = this };
            SummaryTitle = TextResources.SubTitleAssessmentFingerStrength;
        }

        /// <summary>
        /// Shows the max-problem choice list starting at the first problem; with antiStyle the list
        /// is limited to problems whose type differs from the chosen max problem's type.
        /// </summary>
        private void DisplayAssessmentProblems(bool antiStyle = false)
        {
            ProblemIndex = 0;
            CanNavigateProblems = true;
            CurrentStepView = new AssessmentProblems { BindingContext = this };
            CanGoback = true;
            CanGoforward = false;
            SummaryTitle = TextResources.TitleAssessmentProblems;

            if (antiStyle)
            {
                IntroductionText = TextResources.AssessmentProblemsAntiMaxProblemTitle;
                IntroductionSubText = TextResources.AssessmentProblemsMaxAntiProblemIntro;
                AssessmentProblems = AssessmentProblemsCache.Where(it => it.ProblemType != Assessment.MaxProblem.ProblemType);
            }
            else
            {
                IntroductionText = TextResources.AssessmentProblemsMaxProblemTitle;
                IntroductionSubText = TextResources.AssessmentProblemsMaxProblemIntro;
            }
        }

        private void DisplayMaxProblemResults(bool antiStyle = false)
        {
            CanGoback = true;
            CanGoforward = true;
            CurrentStepView = new AssessmentProblemResults { BindingContext = this };
            SummaryTitle = antiStyle ? TextResources.TitleSecondMaxProblemResults : TextResources.TitleFirstMaxProblemResults;
        }

        /// <summary>
        /// Chooses the reps problem two grade steps below the max problem in GradeView.All, taking
        /// the first cached problem at that grade.
        /// </summary>
        private ProblemView GetProblemForReps()
        {
            var refview = ProblemView.FromApiId(Assessment.MaxProblem.ProblemId);
            var gradeIndex = GradeView.All.IndexOf(refview.Grade);
            // Example: index 5 becomes 3; index 1 becomes 0 and index 0 stays 0, so the lowest
            // grades never go below the start of the list.
            if (gradeIndex == 1)
            {
                gradeIndex = 0;
            }
            else if (gradeIndex != 0)
            {
                gradeIndex -= 2;
            }

            var problemview = AssessmentProblemsCache.FirstOrDefault((it => it.Grade == GradeView.All[gradeIndex]));

            if (problemview.IsNotNull())
            {
                AssignProblemToCurrent(problemview, null);
            }
            else
            {
                // When the cache has no problem at the target grade, the user is told that grade
                // and the current problem stays unchanged.
                ShowMessage(string.Format(TextResources.MessageAssessmentNoRepsProblems, GradeView.All[gradeIndex]));
            }

            return problemview;
        }

        /// <summary>
        /// Shows the reps problem and starts a fresh repetition record for it; if no problem is
        /// found the page is not replaced.
        /// </summary>
        private void DisplayProblemForReps()
        {
            CanGoback = true;
            CanGoforward = true;

            var view = GetProblemForReps();

            if (view.IsNotNull())
            {
                CurrentAssessmentProblem = new AssessmentProblemView
                {
                    ProblemId = view.ApiId,
                    ProblemType = view.ProblemType,
                    DateClimbed = DateTime.Now,
                    AssessmentProblemType = AssessmentProblemType.RepetitionProblem
                };

                SummaryTitle = TextResources.TitleAssessmentReps;
                IntroductionText = TextResources.AssessmentProblemsProblemRepsTitle;
                IntroductionSubText = TextResources.AssessmentProblemsProblemRepsIntro;
                CurrentStepView = new AssessmentProblemReps { BindingContext = this };
            }
        }

        /// <summary>
        /// Gets results from the server only when none exist yet, saves them locally, then builds
        /// the charts and results page.
        /// </summary>
        private async Task DisplayAssessmentResultsAsync()
        {
            if (App.IsConnected)
            {
                ProgressMessage = "Fetching results...";
                ShowProgressOnUIThread(true);

                try
                {
                    ApiResponse response = null;

                    // The submission happens once: after SaveAssessmentResults stores
                    // ExpectedRepetitions, a reloaded assessment rebuilds AssessmentResult and
                    // skips this call.
                    if (AssessmentResult.IsNull())
                    {
                        response = await RestApi.Instance.AddMoonBoardAssessmentAsync(Assessment);
                        if (response.IsNotNull() && response.Status == ApiStatus.Ok)
                        {
                            AssessmentResult = JsonConvert.DeserializeObject<AssessmentResultView>(response.Parameter.ToString());
                            SaveAssessmentResults();
                        }
                    }

                    if (AssessmentResult.IsNotNull())
                    {
                        CreateAssessmentSummaryCharts();

                        SummaryTitle = TextResources.TitleAssessmentResults;
                        IntroductionText = TextResources.AssessmentResultsTitle;
                        IntroductionSubText = TextResources.AssessmentResultsIntroText + "\r\n\r\n" + string.Join(" ", AssessmentResult.Messages);

                        CanGoback = false;
                        CanGoforward = true;
                        CurrentStepView = new AssessmentResults { BindingContext = this };

                        ShowProgressOnUIThread(false);
                    }
                    else
                    {
                        ShowProgressOnUIThread(false);
                        // A null response shows no message; a non-OK response shows the server's
                        // message text.
                        if (response.IsNotNull())
                        {
                            ShowMessage(response.Message);
                        }
                    }
                }
                catch (Exception)
                {
                    ShowProgressOnUIThread(false);
                    ShowMessage(TextResources.MessageUnknownError);
                }
            }
            else
            {
                ShowNoConnectionMessage();
            }
        }

        /// <summary>
        /// Builds the closing training list from the benchmark problems around the grade the
        /// results recommend, and ends the wizard by hiding the menu bar.
        /// </summary>
        private void DisplayListForTraining()
        {
            ShowFinish = true;
            ShowMenuBar = false;
            IntroductionText = TextResources.AssessmentProblemListIntro;

            var mp = App.Workunit.ProblemRepository.FindBySql("select * from problem p where p.apiid = ? limit 1", Assessment.MaxProblem.ProblemId);
            if (mp.IsNotNull())
            {
                var gradeIndex = GradeView.All.IndexOf(mp.Grade);
                // GradeOffset moves the max problem's grade index; example: index 6 with offset -2
                // gives 4.
                var index = gradeIndex + AssessmentResult.GradeOffset;

                // A result at or below 0 falls back to one grade below the max problem, or 0;
                // example: index 1 with offset -3 gives -2, then 0.
                if (index <= 0)
                {
                    index = gradeIndex > 0 ? gradeIndex - 1 : 0;
                }

                var count = AssessmentResult.NumberOfProblems;

                var gradeVAfter = GradeView.All[index];

                // Takes the grade descriptions up to the target by string comparison, highest
                // first, and keeps -GradeOffset of them; an offset of 0 or above makes Take return
                // none.
                var grades = GradeView.VAndFontGrades.Where(it => it.Description.CompareTo(gradeVAfter) <= 0).Select(it => it.Description).OrderByDescending(o => o).Take(-AssessmentResult.GradeOffset);
                var grades2 = string.Join("', '", grades.Select(it => it));

                // The subquery limits each grade to count benchmark problems of the assessment's
                // configuration, and results are ordered by grade.
                AssessmentProblems = App.Workunit.ProblemRepository.GetWithRawSql($"select * from problem p where p.isbenchmark = 1 and p.grade IN ('{grades2}') and p.id in (select t.id from problem t where t.moonboardconfigurationid = {Assessment.MoonBoardConfigurationId} and t.grade = p.grade and t.isbenchmark = 1 and t.grade IN ('{grades2}') limit {count}) order by p.grade")
                    .Select(it => ProblemView.FromEntity(it, App.MyMoonboard.UseVGrade, true));

                CurrentStepView = new AssessmentProblemList { BindingContext = this };
            }
        }

        /// <summary>
        /// Builds single-bar chart series comparing the reps actually climbed with the server's
        /// expected reps.
        /// </summary>
        private void CreateAssessmentSummaryCharts()
        {
            ChartDataActualRepetitions = new List<ChartView>
                                             {
                                                 new ChartView("Repetitions / (Expected)", Assessment.RepetitionProblem.Repetitions)
                                             };

            ChartDataExpectedRepetitions = new List<ChartView>
                                               {
                                                   new ChartView("Expected Repetitions", AssessmentResult.ExpectedRepetitions)
                                               };
        }

        // Cache this info so we don't need to get the problems again on every
        // assessment - since the setup doesn't change this result won't change
        private async Task<bool> GetAssessmentProblemsAsync(int holdsetupApiId, int moonBoardConfigurationId)
        {
            // The cache is reused whatever holdsetup and configuration are passed, so it reflects
            // the first fetch made by this instance.
            if (AssessmentProblemsCache.IsNotNull())
            {
                return true;
            }

            // Each failure shows its own message and falls through to return false: no connection,
            // a null result, an empty result or an exception.
            if (App.IsConnected)
            {
                try
                {
                    var results = await RestApi.Instance.GetAssessmentProblemsAsync(holdsetupApiId, moonBoardConfigurationId)
                                        .ConfigureAwait(false);
                    if (results.IsNotNull())
                    {
                        if (results.Count > 0)
                        {
                            // The cache is a deferred LINQ query, so each enumeration runs the
                            // Select again and builds new ProblemView objects.
                            AssessmentProblemsCache = results.Select(it =>
                            {
                                var problem = ProblemView.FromApiId(it.ProblemId);
                                problem.ProblemType = it.ProblemType;
                                return problem;
                            }).OrderByDescending(o => o.Grade);

                            // we don't want benchmarks < 6C+
                            AssessmentProblems = AssessmentProblemsCache.Where(it => new GradeComparer().Compare(it.Grade, "6C+") >= 0);

                            return true;
                        }

                        ShowMessage(TextResources.MessageAssessmentInvalidSetup);
                    }
                    else
                    {
                        ShowMessage(TextResources.MessageAssessmentProblemsError);
                    }
                }
                catch (Exception)
                {
                    ShowMessage(TextResources.MessageUnknownError);
                }
            }
            else
            {
                ShowNoConnectionMessage();
            }

            return false;
        }

        /// <summary>
        /// Puts the current assessment problem on the board and shows the board assessment page
        /// with both navigation buttons enabled.
        /// </summary>
        private void AssignMoonBoardAssessmentViewAndContext()
        {
            var view = ProblemView.FromApiId(CurrentAssessmentProblem.ProblemId);

            IsAssessing = true;
            CanGoback = true;
            CanGoforward = true;

            RebindProblemToUi(view);
            CurrentStepView = new IxdeTia.Pages.ContentViews.MoonBoardAssessmentView
            {
                BindingContext = this,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
        }

        /// <summary>
        /// Assigns a problem to the board and, when it differs from the current assessment problem,
        /// starts a new record for it stored as the assessment's max problem, then refreshes the
        /// board and titles.
        /// </summary>
        private void RebindProblemToUi(ProblemView view)
        {
            AssignProblemToCurrent(view, null);

            var step = (AssessmentStage)CurrentStep;

            // Paging to another problem resets attempts and other entered values, because a new
            // record replaces the old one.
            if (CurrentAssessmentProblem.ProblemId != view.ApiId)
            {
                CurrentAssessmentProblem = new AssessmentProblemView
                {
                    ProblemId = view.ApiId,
                    ProblemType = view.ProblemType,
                    DateClimbed = DateTime.Now,
                    AssessmentProblemType = step == AssessmentStage.MaxProblem ? AssessmentProblemType.MaximumProblem : AssessmentProblemType.AnitMaximumProblem
                };

                Assessment.MaxProblem = CurrentAssessmentProblem;

                ReAssignProblemToCurrent(Assessment.MaxProblem, AssessmentProblemType.MaximumProblem);
            }

            // Reads the base class's CurrentProblem, which the AssignProblemToCurrent call above
            // is relied on to update.
            MoonboardSystem.NewProblem = CurrentProblem;

            TitleText = CurrentProblem.ProblemString;
            SummaryTitle = CurrentProblem.ProblemDetailString;
            SmallTitleText = CurrentProblem.Method?.ToUpper();
        }

        private void ResetGui()
        {
            TitleText = "MOONBOARD ASSESSMENT";
            SmallTitleText = null;
            IsAssessing = false;
            IsDoingReps = false;
        }

        /// <summary>
        /// A null view leaves ProblemIndex unchanged.
        /// </summary>
        private void SetProblemIndex(ProblemView view)
        {
            if (view.IsNotNull())
                ProblemIndex = AssessmentProblems.ToList().FindIndex(it => it.ApiId == view.ApiId);
        }

        /// <summary>
        /// Selecting from the list advances one stage, from SelectMaxProblem to MaxProblem, with
        /// the direction forced forward so the cached list is not restored.
        /// </summary>
        public ICommand ProblemSelectedCommand => problemSelectedCommand ?? (problemSelectedCommand = new RelayCommand<ProblemView>(
                                                      async (view) =>
                                                      {
                                                          if (view.IsNotNull())
                                                          {
                                                              CurrentStep = CurrentStep + 1;
                                                              Direction = AssessmentDirection.Forward;
                                                              RebindProblemToUi(view);
                                                              // The index is set after rebinding so board
                                                              // navigation continues from the selected problem.
                                                              SetProblemIndex(view);

                                                              await GotoStepAsync((AssessmentStage)CurrentStep);
                                                          }
                                                      }));

        /// <summary>
        /// Writes the data entered for the named stage; stages without a case write nothing.
        /// </summary>
        private void UpdateAssessment(AssessmentStage assessmentStage)
        {
            switch (assessmentStage)
            {
                case AssessmentStage.Personal:

                    // Id 0 means the assessment has not been stored yet, so a new row is created
                    // and its Id copied back for later updates.
                    var entity = Assessment.Id == 0 ? new Assessment() : App.Workunit.AssessmentRepository.First(it => it.Id == Assessment.Id);
                    entity.MoonBoardConfigurationId = Assessment.MoonBoardConfigurationId;
                    entity.HoldsetupId = Assessment.HoldsetupId;
                    entity.Gender = Assessment.Gender;
                    entity.Age = Assessment.Age;
                    entity.YearsClimbing = Assessment.YearsClimbing;
                    entity.Height = Assessment.Height;
                    entity.Weight = Assessment.Weight;
                    entity.ApeIndex = Assessment.ApeIndex;
                    entity.ClimbingFocus = Assessment.ClimbingFocus;
                    entity.TrainingDays = Assessment.TrainingDays;
                    entity.HardestRedpoint = Assessment.HardestRedpoint;
                    entity.HardestBoulder = Assessment.HardestBoulder;
                    entity.HardestMoonBoardProblem = Assessment.HardestMoonBoardProblem;
                    entity.HardestMoonBoardProblemDate = Assessment.HardestMoonBoardProblemDate;

                    if (Assessment.Id > 0)
                    {
                        App.Workunit.BaseRepository<Assessment>().Update(entity);
                    }
                    else
                    {
                        entity.DateInserted = DateTime.Now;
                        App.Workunit.BaseRepository<Assessment>().Insert(entity);
                        Assessment.Id = entity.Id;
                    }

                    break;

                case AssessmentStage.FingerStrength:

                    // Assumes the row exists, which the Personal save guarantees on the normal
                    // forward path.
                    var entity1 = App.Workunit.AssessmentRepository.First(it => it.Id == Assessment.Id);
                    entity1.AddedWeight = Assessment.AddedWeight;
                    entity1.StrengthToWeightRatio = Assessment.StrengthToWeightRatio;
                    App.Workunit.BaseRepository<Assessment>().Update(entity1);

                    break;

                case AssessmentStage.MaxProblem:

                    // The current assessment problem becomes the stored slot before saving, so
                    // reopening later reads the same values.
                    Assessment.MaxProblem = CurrentAssessmentProblem;

                    SaveCurrentAssessmentProblem(AssessmentProblemType.MaximumProblem);
                    break;

                case AssessmentStage.RepsProblem:

                    Assessment.RepetitionProblem = CurrentAssessmentProblem;

                    SaveCurrentAssessmentProblem(AssessmentProblemType.RepetitionProblem);
                    break;
            }
        }

        /// <summary>
        /// Stores the server's ids, expected reps, problem count, grade offset and joined messages
        /// on the assessment, then copies the server ids onto both stored problem rows if present.
        /// </summary>
        private void SaveAssessmentResults()
        {
            var entity = App.Workunit.BaseRepository<Assessment>().First(it => it.Id == Assessment.Id);
            entity.ApiId = AssessmentResult.Assessment.ApiId;
            entity.ExpectedRepetitions = AssessmentResult.ExpectedRepetitions;
            entity.NumberOfProblems = AssessmentResult.NumberOfProblems;
            entity.GradeOffset = AssessmentResult.GradeOffset;
            entity.Message = string.Join(" ", AssessmentResult.Messages);

            App.Workunit.BaseRepository<Assessment>().Update(entity);

            // update assessmentproblems with ApiIds
            var assessmentProblem = App.Workunit.BaseRepository<AssessmentProblem>().First(it => it.AssessmentId == Assessment.Id && it.AssessmentProblemType == AssessmentProblemType.MaximumProblem);

            if (assessmentProblem.IsNotNull())
            {
                assessmentProblem.ApiId = AssessmentResult.Assessment.MaxProblem.ApiId;
                App.Workunit.BaseRepository<AssessmentProblem>().Update(assessmentProblem);
            }

            assessmentProblem = App.Workunit.BaseRepository<AssessmentProblem>().First(it => it.AssessmentId == Assessment.Id && it.AssessmentProblemType == AssessmentProblemType.RepetitionProblem);

            if (assessmentProblem.IsNotNull())
            {
                assessmentProblem.ApiId = AssessmentResult.Assessment.RepetitionProblem.ApiId;
                App.Workunit.BaseRepository<AssessmentProblem>().Update(assessmentProblem);
            }
        }

        /// <summary>
        /// Updates the stored problem of this type for the assessment, or inserts one; there is at
        /// most one row per type through this path.
        /// </summary>
        private void SaveCurrentAssessmentProblem(AssessmentProblemType problemType)
        {
            var current = App.Workunit.BaseRepository<AssessmentProblem>().First(it => it.AssessmentId == Assessment.Id && it.AssessmentProblemType == problemType) ??
                         new AssessmentProblem();

            current.AssessmentProblemType = problemType;
            // The problem id comes from the problem on the board, not from
            // CurrentAssessmentProblem.ProblemId.
            current.ProblemId = CurrentProblem.ApiId;
            current.NumberOfTries = CurrentAssessmentProblem.NumberOfTries;
            current.Attempts = CurrentAssessmentProblem.Attempts;
            current.DateClimbed = CurrentAssessmentProblem.DateClimbed;
            current.Comment = CurrentAssessmentProblem.Comment;
            current.NumberOfReps = CurrentAssessmentProblem.Repetitions;
            current.ProblemType = CurrentAssessmentProblem.ProblemType;

            if (current.Id > 0)
            {
                App.Workunit.BaseRepository<AssessmentProblem>().Update(current);
            }
            else
            {
                current.DateInserted = DateTime.Now;
                current.AssessmentId = Assessment.Id;
                App.Workunit.BaseRepository<AssessmentProblem>().Insert(current);
            }
        }

        /// <summary>
        /// Records the stage so a saved assessment can be resumed there; requires the assessment
        /// row to exist already.
        /// </summary>
        private void SaveCurrentStage(AssessmentStage assessmentStage)
        {
            var current = App.Workunit.AssessmentRepository.First(it => it.Id == Assessment.Id);
            current.Stage = (int)assessmentStage;
            App.Workunit.BaseRepository<Assessment>().Update(current);
        }

        /// <summary>
        /// Loads all stored assessments, newest first, keeping only the fields the list shows and
        /// the ids needed to reopen them.
        /// </summary>
        private void GetAssessments()
        {
            var assessments = App.Workunit.BaseRepository<Assessment>().GetAll().OrderByDescending(o => o.DateInserted);

            Assessments = new ObservableCollection<MoonBoardAssessmentView>(assessments.Select(it =>
            {
                var assessmentView = new MoonBoardAssessmentView
                {
                    Id = it.Id,
                    DateInserted = it.DateInserted,
                    Stage = it.Stage
                };

                // Zero ids are not copied, leaving the view's defaults.
                if (it.HoldsetupId > 0)
                {
                    assessmentView.HoldsetupId = it.HoldsetupId;
                }

                if (it.MoonBoardConfigurationId > 0)
                {
                    assessmentView.MoonBoardConfigurationId = it.MoonBoardConfigurationId;
                }

                return assessmentView;
            }));
        }

        /// <summary>
        /// Starts at step 0, showing the saved-assessment list when any exist and the introduction
        /// otherwise.
        /// </summary>
        public AssessementViewModel(INavigationService navigationService) : base(navigationService)
        {
            CurrentStep = 0;

            PersonalValidator = new PersonalValidator();
            FingerStrengthValidator = new FingerStrengthValidator();

            GetAssessments();

            SummaryTitle = TextResources.TitleAssessmentAssessments;

            CurrentStepView = Assessments.Count > 0
                                  ? new Assessments { BindingContext = this } as MoonView
                                  : new AssessmentIntroduction { BindingContext = this };

            // Handles the board's previous/next requests while navigation is allowed, paging
            // through AssessmentProblems by ProblemIndex.
            MoonboardSystem.DidRequestToChangeProblem += (sender, e) =>
            {
                if (CanNavigateProblems)
                {
                    var problems = AssessmentProblems;

                    try
                    {
                        var changeProblem = true;

                        switch (e)
                        {
                            // Previous raises the index, toward lower grades in the descending
                            // list; example: with 5 problems at index 4 it is clamped back to 4
                            // and nothing changes.
                            case MoonboardSystem.ChangeProblemRequest.Previous:
                                ProblemIndex++;
                                var count = problems.Count();
                                if (ProblemIndex >= count)
                                {
                                    ProblemIndex = count - 1;
                                    changeProblem = false;
                                }
                                break;

                            // Next lowers the index; at index 0 it stays 0 and the problem is not
                            // changed.
                            case MoonboardSystem.ChangeProblemRequest.Next:
                                ProblemIndex--;
                                if (ProblemIndex < 0)
                                {
                                    ProblemIndex = 0;
                                    changeProblem = false;
                                }
                                break;
                        }

                        if (changeProblem)
                        {
                            var newProblem = problems.ElementAt(ProblemIndex);
                            RebindProblemToUi(newProblem);
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        // this happens when loading as the list might not be loaded
                    }
                }
            };
        }
    
        /// <summary>
        /// Stage numbers are stored in the Stage column and stepped by one, so values and order
        /// must stay stable.
        /// </summary>
        public enum AssessmentStage
        {
            Introduction = 0,
            Personal = 1,
            SelectMaxProblem = 2,
            MaxProblem = 3,
            MaxProblemResults = 4,
            PracticeRepsProblem = 5,
            FingerStrength = 6,
            SelectRepsProblem = 7,
            RepsProblem = 8,
            RepsProblemResults = 9,
            Results = 10,
            ProblemList = 11
        }

        /// <summary>
        /// Back and Forward are the only two directions; StepCommand maps any non-"forward" value
        /// to Back.
        /// </summary>
        public enum AssessmentDirection
        {
            Back = 1,
            Forward = 2
        }
    }
}
