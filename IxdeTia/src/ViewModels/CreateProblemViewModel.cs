/*
 * Builds a new problem, or updates a personal one, from holds chosen on the board. The constructor
 * puts the shared MoonboardSystem into add mode, starts an empty ProblemView and subscribes to its
 * move events. Every hold that is added, recoloured or removed is then mirrored into Moves, where
 * AddMoveAndSort keeps end moves first, intermediate moves by descending number and start moves
 * last. The commands check the moves, then open the details page or confirm and hand the problem
 * to PushProblemAsync. PushProblemAsync checks for duplicates, calls the REST API, stores the
 * returned problem locally, clears cached lists in other view models and resets the screen.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using IxdeTia.Comparers;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Moonboard;
using IxdeTia.Pages;
using IxdeTia.Shared;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace IxdeTia.ViewModels {
    public class CreateProblemViewModel : BaseViewModel {
        /// <summary>
        /// Mode is set before StartNewProblem so the fresh problem is handed to a system already in
        /// add mode. The event handlers are attached afterwards and keep Moves in step with the
        /// board from then on.
        /// </summary>
        public CreateProblemViewModel(INavigationService navigationService) : base(navigationService) {
            MoonboardSystem.Mode = MoonboardSystem.SystemMode.Add;
            StartNewProblem();

            MoonboardSystem.DidUpdateProblemMoves += MoonboardSystem_DidUpdateProblem;
            MoonboardSystem.DidRemoveProblemMove += MoonboardSystem_DidRemoveProblemMove;
            MoonboardSystem.DidUpdateProblemMoveColor += MoonboardSystem_DidUpdateLedColor;

            MoonboardSystem.MaximumNumberOfMovesReached += MoonboardSystem_MaximumNumberOfMovesReached;
            MoonboardSystem.MaximumNumberOfStartMovesReached += MoonboardSystem_MaximumNumberOfStartMovesReached;
            MoonboardSystem.MaximumNumberOfEndMovesReached += MoonboardSystem_MaximumNumberOfEndMovesReached;
        }

        #region Commands

        /// <summary>
        /// This list is narrowed only after ShowMaximumBenchmarkText has been read, because that
        /// getter is the only place maxBenchmarkProblem is assigned. Until then every base grade is
        /// offered. The benchmark grade is converted to a V grade when the board uses V grades, so
        /// it compares in the same scale as base.Grades; grades the comparer ranks above it are
        /// dropped.
        /// </summary>
        public override List<string> Grades {
            get {
                if (maxBenchmarkProblem.IsNotNull()) {
                    string grade = App.MyMoonboard.UseVGrade ? GradeView.FontGradeToVGrade(maxBenchmarkProblem.Grade) : maxBenchmarkProblem.Grade;
                    return base.Grades.Where(it => new GradeComparer().Compare(it, grade) <= 0).ToList();
                }
                return base.Grades;
            }
        }

        public bool ShowMaximumBenchmarkText {
            get {
                // Reading this property has side effects: it queries the logbook, caches the
                // result for Grades and fills MaximumBenchmarkText.
                maxBenchmarkProblem = App.Workunit.LogbookRepository.GetMaxBenchmarkClimbed();

                // No limit text is shown when nothing has been climbed or when the best benchmark
                // already has the last grade in GradeView.All.
                if (maxBenchmarkProblem.IsNotNull() && maxBenchmarkProblem.Grade != GradeView.All.Last()) {
                    string grade = App.MyMoonboard.UseVGrade ? GradeView.FontGradeToVGrade(maxBenchmarkProblem.Grade) : maxBenchmarkProblem.Grade;
                    MaximumBenchmarkText = string.Format(TextResources.CreateProblemDetailsMaximumBenchmarkText, grade);
                    return true;
                }
                return false;
            }
        }

        public string MaximumBenchmarkText {
            get { return maximumBenchmarkText; }
            set { maximumBenchmarkText = value; RaisePropertyChanged(nameof(MaximumBenchmarkText)); }
        }

        public bool PersonalProject {
            get { return personalProject; }
            set { personalProject = value; RaisePropertyChanged(nameof(PersonalProject)); }
        }

        public override ICommand ShareCommand {
            get {
                return shareCommand ?? (shareCommand = new RelayCommand<string>(it => {
                    if (CurrentProblem.IsNotNull() && CurrentProblem.IsValid) {
                        MoonboardSystem.ShareProblem(it);
                    } else {
                        ShowMessage(TextResources.MessageShareInvalidProblem);
                    }
                }));
            }
        }

        public ICommand AddProblemDetailsCommand {
            get {
                return addProblemDetailsCommand ?? (addProblemDetailsCommand = new RelayCommand(async () => {
                    // MovesAresValid needs at least one start, one intermediate and one end move
                    // before the details page can open.
                    if (MovesAresValid()) {
                        await NavigateToAsync("CreateProblemDetails");
                    } else {
                        ShowMessage(TextResources.MessageAddNewProblemMovesInvalid);
                    }
                }));
            }
        }

        public ICommand ResetCommand {
            get {
                // The command parameter is ignored; any reset runs the same full reset as after a
                // successful add.
                return resetCommand ?? (resetCommand = new RelayCommand<string>(it => BeginNewProblem()));
            }
        }

        /// <summary>
        /// Unlike Cleanup, this also puts back every location flagged IsStart whose type was
        /// changed, restoring its start colour and type. After that the problem is replaced and the
        /// move list emptied.
        /// </summary>
        private void BeginNewProblem() {
            // reset first start move.
            MoonboardSystem.Locations
                .Where(l => l.IsStart && l.Type != MoveType.Start)
                .ForEach(l => {
                    l.Led.Color = MoonboardSystem.StartColor;
                    l.Type = MoveType.Start;
                });

            StartNewProblem();
            Moves.Clear();
        }

        /// <summary>
        /// Runs after every successful push. It replaces the problem and clears the moves but
        /// leaves board locations as they are; it also hides the option panel and the progress
        /// indicator.
        /// </summary>
        public override void Cleanup() {
            StartNewProblem();
            Moves.Clear();
            ShowOptionPanel = false;
            ShowProgress = false;
        }

        public ICommand AddProblemCommand {
            get {
                return addProblemCommand ?? (addProblemCommand = new RelayCommand(() => {
                    // Personal projects go through AddPersonalProject, which runs its own name and
                    // move checks. Public problems are confirmed once and sent with ispublishing
                    // false, so PushProblemAsync uses the plain add endpoint.
                    if (CurrentProblem.IsValid) {
                        if (PersonalProject) {
                            AddPersonalProject();
                        } else {
                            // The callback gets the answer to the "create another" prompt. Yes
                            // goes back one page and starts a blank problem; no returns to the
                            // page before CreateProblem.
                            AddPublicProblem(async createNew => {
                                if (createNew) {
                                    NavigateBack(); // reset to new problem
                                    BeginNewProblem();
                                } else {
                                    // back all the way to problem manager.
                                    await NavigateBackBefore(typeof(CreateProblem));
                                }
                            }, string.Format(TextResources.ConfirmAddNewProblem, CurrentProblem.Name), false, TextResources.MessageConfirmCreateAnotherProblem);
                        }
                    } else {
                        ShowMessage(TextResources.MessageAddNewProblemInvalid);
                    }
                }, false));
            }
        }

        /// <summary>
        /// Assigning a stored problem (Id above zero) relabels the button for updating.
        /// StartNewProblem writes base.CurrentProblem directly and sets the add label itself, so
        /// this setter never has to switch back.
        /// </summary>
        public override ProblemView CurrentProblem {
            get { return base.CurrentProblem; }
            set {
                base.CurrentProblem = value;
                if (base.CurrentProblem.Id > 0) {
                    ButtonText = "Update Problem";
                }
            }
        }

        private void AddPersonalProject() {
            // Captured before the confirmation dialog, so the branch taken matches the problem
            // that was confirmed.
            bool isUpdating = base.CurrentProblem.Id > 0;

            ShowConfirmation(string.Format(isUpdating ? TextResources.ConfirmUpdateProblem : TextResources.ConfirmAddNewProblem, CurrentProblem.Name), async confirm => {
                if (confirm) {
                    if (isUpdating) {
                        // Updates skip the name and move lookups below; PushProblemAsync still
                        // runs the IsDuplicate check.
                        await PushProblemAsync(async createNew => {
                            if (createNew) {
                                BeginNewProblem();
                                NavigateBack(); // reset to new problem
                            } else {
                                await NavigateBackTo(typeof(ProblemManager), 1);
                            }
                        }, TextResources.MessageConfirmCreateAnotherProblem, isUpdate: true, myProblem: true);
                    } else {
                        // check the project hasn't been added...
                        MyProblem theProblem = App.Workunit.MyProblemRepository.Find(base.CurrentProblem.Name);
                        // The name is compared in lower case against public problems of the same
                        // board configuration, so "Crimp" and "crimp" clash.
                        Problem theProblem2 = App.Workunit.ProblemRepository.FindBySql("select * from problem where lower(name) = ? and moonboardconfigurationid = ? limit 1", base.CurrentProblem.Name.ToLower(), App.MyMoonboard.MoonBoardConfigurationId);
                        if (theProblem.IsNull() && theProblem2.IsNull()) {
                            // Reached only when the name is free in both repositories; a personal
                            // problem with the same moves still blocks the add.
                            theProblem = CheckProjectMoves();
                            if (theProblem.IsNull()) {
                                await PushProblemAsync(async createNew => {
                                    if (createNew) {
                                        BeginNewProblem();
                                        NavigateBack(); // reset to new problem
                                    } else {
                                        await NavigateBackTo(typeof(ProblemManager), 1);
                                    }
                                }, TextResources.MessageConfirmCreateAnotherProblem, isUpdate: false, myProblem: true);
                            } else {
                                ShowMessage(string.Format(TextResources.MessageAddProblemDuplicateMoves, theProblem.Name));
                            }
                        } else {
                            ShowMessage(string.Format(TextResources.MessageAddProblemDuplicateName, CurrentProblem.Name));
                        }
                    }

                }
            });
        }

        /// <summary>
        /// Looks for a stored personal problem with exactly the same moves. For example, with start
        /// A5, intermediates D10 and F12, and end G18, a problem qualifies only if two of its rows
        /// match D10 and F12. Its full move list must also contain A5 as a start and G18 as an end,
        /// and it must hold four moves, the same as Moves. With no intermediate moves the first
        /// query matches nothing and the result is null.
        /// </summary>
        private MyProblem CheckProjectMoves() {
            var moves = new HashSet<string>(Moves.Where(it => !it.IsStart && !it.IsEnd).Select(it => it.Description));
            var startMoves = new HashSet<string>(Moves.Where(it => it.IsStart).Select(it => it.Description));
            var endMoves = new HashSet<string>(Moves.Where(it => it.IsEnd).Select(it => it.Description));
            // Rows are matched on description alone, whatever their start or end flag. A problem
            // survives only when its matching row count equals the number of distinct intermediate
            // descriptions.
            var movesGrouped = App.Workunit.BaseRepository<MyProblemMove>().Get<Move>(it => moves.Contains(it.Description)).GroupBy(g => g.Problem_Id).Where(g => g.Count() == moves.Count);
            if (movesGrouped.Count() > 0) {
                int countMoves = startMoves.Count + endMoves.Count;
                foreach (var id in movesGrouped.SelectMany(it => it).Select(it => it.Problem_Id).Distinct()) {
                    var count = App.Workunit.BaseRepository<MyProblemMove>().Get<Move>(it => it.Problem_Id == id);
                    var countStartMoves = count.Count(it => startMoves.Contains(it.Description) && it.IsStart);
                    var countEndMoves = count.Count(it => endMoves.Contains(it.Description) && it.IsEnd);
                    // Start and end descriptions must carry the same flag as in the new problem,
                    // and the total length must match, so extra holds make the problems differ.
                    if (countStartMoves + countEndMoves == countMoves && count.Count() == Moves.Count) {
                        var theProblem = App.Workunit.BaseRepository<MyProblem>().FindBySql("select * from myproblem where id = ? limit 1", id);
                        if (theProblem.IsNotNull()) {
                            return theProblem;
                        } else {
                            // If the matching id has no myproblem row, the search stops and no
                            // duplicate is reported, even if later ids might match.
                            break;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The dialog shows confirmMessage; only a confirmed answer reaches PushProblemAsync,
        /// always as an add rather than an update.
        /// </summary>
        protected void AddPublicProblem(Action<bool> successAction, string confirmMessage, bool ispublishing, string futherActionMessage) {
            ShowConfirmation(confirmMessage, async confirm => {
                if (confirm) {
                    // add to the database
                    await PushProblemAsync(successAction, futherActionMessage, false, isPublishing: ispublishing);
                }
            });
        }

        private async Task PushProblemAsync(Action<bool> action, string futherActionMessage, bool isUpdate, bool myProblem = false, bool isPublishing=false) {
            // Duplicates are checked before anything is uploaded. Duplicate moves report the other
            // problem's name, and any other non-None result reports a duplicate name.
            ReturnValue<ProblemView, ProblemView.DuplicateType> validate = CurrentProblem.IsDuplicate;
            // Only a clean duplicate check reaches the network; the progress indicator is not
            // shown otherwise.
            if (validate.Value == ProblemView.DuplicateType.None) {
                try {
                    ProgressMessage = ((isUpdate) ? "Updating problem" : "Adding problem") + "...";
                    ShowProgress = true;
                    if (App.IsConnected) {
                        // The setter, hold setup and configuration are stamped from the current
                        // climber and board just before upload, so the server copy reflects them.
                        CurrentProblem.Setby = App.Climber.Nickname;
                        CurrentProblem.SetbyId = App.Climber.UserId;
                        CurrentProblem.Holdsetup = App.MyMoonboard.Holdsetup;
                        CurrentProblem.MoonBoardConfigurationId = App.MyMoonboard.MoonBoardConfigurationId;
                        ApiResponse response;
                        // myProblem takes precedence over isPublishing when both are true.
                        if (myProblem) {
                            response = await RestApi.Instance.AddMyMoonboardProblemAsync(CurrentProblem);
                        } else if (isPublishing) {
                            response = await RestApi.Instance.PublishMoonboardProblemAsync(CurrentProblem);
                        } else {
                            response = await RestApi.Instance.AddMoonboardProblemAsync(CurrentProblem);
                        }

                        // On an API error the server message is preferred, with a generic text as
                        // fallback. Progress is hidden on the main thread and nothing is stored
                        // locally.
                        if (response.Status == ApiStatus.Error) {
                            if (response.Message.IsNotEmpty()) {
                                ShowMessage(response.Message);
                            } else {
                                ShowMessage(TextResources.MessageAddProblemError);
                            }
                            Device.BeginInvokeOnMainThread(() => {
                                ShowProgress = false;
                            });
                            return;
                        }

                        // The stored copy comes from the server's reply, not from CurrentProblem,
                        // so server-assigned values such as the id are what get saved.
                        ProblemView problemView = JsonConvert.DeserializeObject<ProblemView>(response.Parameter.ToString());
                        if (myProblem) {
                            if (isUpdate) {
                                App.Workunit.MyProblemRepository.UpdateFromView(problemView);
                            } else {
                                App.Workunit.MyProblemRepository.SaveFromView(problemView);
                            }

                            // The Moonboard view model is touched only if already created. Its
                            // personal list is emptied so it reloads, and its open problem is
                            // swapped for the new copy when the names match.
                            if (App.IsLoaded<MoonboardViewModel>()) {
                                App.Locator.Moonboard.MyProblems.Clear();
                                App.Locator.Moonboard.RaisePropertyChanged(nameof(MoonboardViewModel.MyProblems));
                                if (App.Locator.Moonboard.CurrentProblem?.Name == problemView.Name) {
                                    // Edited problem
                                    App.Locator.Moonboard.CurrentProblem = problemView;
                                }
                            }
                            App.Locator.ProblemManager.MyProblems.Clear();
                        } else {
                            App.Workunit.ProblemRepository.SaveFromView(problemView);
                            // The cached public problem list is cleared so the new problem appears
                            // on the next load.
                            App.Locator.Moonboard.CurrentProblemList.Clear();
                        }

                        string message = isUpdate ? TextResources.MessageUpdatedProblemSuccess : TextResources.MessageAddProblemSuccess;
                        // The name is read before Cleanup replaces CurrentProblem with a blank
                        // problem. The action runs with the user's answer to futherActionMessage.
                        ShowConfirmation(message + " " + CurrentProblem.Name + ".\r\n\r\n" + futherActionMessage, action);
                        // Cleanup also resets ShowProgress, so the success path needs no separate
                        // main-thread call.
                        Cleanup();
                    } else {
                        Device.BeginInvokeOnMainThread(() => {
                            ShowProgress = false;
                        });
                        ShowMessage(TextResources.MessageNoConnection);
                    }
                } catch (Exception) {
                    Device.BeginInvokeOnMainThread(() => {
                        ShowProgress = false;
                    });
                }
            } else if (validate.Value == ProblemView.DuplicateType.Moves) {
                ShowMessage(string.Format(TextResources.MessageAddProblemDuplicateMoves, validate.Item.Name));
            } else {
                ShowMessage(string.Format(TextResources.MessageAddProblemDuplicateName, CurrentProblem.Name));
            }
        }

        public override bool BluetoothConnected {
            get => base.BluetoothConnected;
            set {
                base.BluetoothConnected = value;
                // The value is copied to the Moonboard view model so both screens show the same
                // connection state.
                App.Locator.Moonboard.BluetoothConnected = value;
            }
        }

        public MoonboardSystem MoonboardSystem {
            get {
                // Created lazily; the constructor's first access creates it, so the event
                // subscriptions and locations all belong to one instance.
                moonboardSystem = moonboardSystem ?? new MoonboardSystem();
                return moonboardSystem;
            }
        }

        /// <summary>
        /// Kept ordered by AddMoveAndSort: end moves at the front, intermediate moves by descending
        /// number, start moves at the back.
        /// </summary>
        public ObservableCollection<MoveView> Moves { get; } = new ObservableCollection<MoveView>();

        private void MoonboardSystem_MaximumNumberOfEndMovesReached(object sender, EventArgs e) {
            ShowMessage(string.Format(TextResources.MessageAddProblemMaxEndMoves, MoonboardSystem.MaximumEndMoves));
        }

        private void MoonboardSystem_MaximumNumberOfStartMovesReached(object sender, EventArgs e) {
            ShowMessage(string.Format(TextResources.MessageAddProblemMaxStartMoves, MoonboardSystem.MaximumStartMoves));
        }

        private void MoonboardSystem_MaximumNumberOfMovesReached(object sender, EventArgs e) {
            ShowMessage(string.Format(TextResources.MessageAddProblemMaxMoves, MoonboardSystem.MaximumMoves));
        }

        private void StartNewProblem() {
            // base.CurrentProblem is set so the override's button relabel is bypassed.
            base.CurrentProblem = ProblemView.NewProblem();
            ButtonText = "Add Problem";
            MoonboardSystem.NewProblem = base.CurrentProblem;
            // Locations are loaded once per MoonboardSystem, from the board's hold layout and the
            // ids of its hold sets; later resets reuse them.
            if (MoonboardSystem.Locations.IsNull()) {
                var locations = App.Workunit.HoldsetRepository.GetlocationsForHoldsets(App.MyMoonboard.Holdsetup.HoldLayoutId, App.MyMoonboard.Holdsets.Select(it => it.Id).ToList());
                MoonboardSystem.Locations = new Moonboard.Locations(locations);
            }
        }

        /// <summary>
        /// A colour change can change a move's type, so the matching entry is removed and the new
        /// one re-inserted at its sorted place. A move not yet in the list is ignored.
        /// </summary>
        private void MoonboardSystem_DidUpdateLedColor(object sender, MoveView e) {
            var move = Moves.FirstOrDefault(it => it.Description == e.Description);
            if (move.IsNotNull()) {
                int index = Moves.IndexOf(move);
                Moves.RemoveAt(index);
                AddMoveAndSort(e);
            }
        }

        private void MoonboardSystem_DidRemoveProblemMove(object sender, MoveView e) {
            // Has no effect if the move is not in the collection.
            Moves.Remove(e);
        }

        private void MoonboardSystem_DidUpdateProblem(object sender, MoveView e) {
            AddMoveAndSort(e);
        }

        /// <summary>
        /// Every description is parsed as one leading character followed by an integer; a
        /// description without that numeric tail makes Convert.ToInt32 throw.
        /// </summary>
        private void AddMoveAndSort(MoveView e) {
            // The following is no ordered but kind of works for adding and removing moves!
            if (e.IsStart) {
                // Start moves are placed around the last start move: before it when its number is
                // not greater than the new one, otherwise after it. For example, A5 then B3 gives
                // [A5, B3], and adding C7 gives [A5, C7, B3].
                var move = Moves.LastOrDefault(it => it.IsStart);
                if (move.IsNotNull()) {
                    int index = Moves.IndexOf(move);
                    if (InsertMoveBefore(move, e)) {
                        Moves.Insert(index, e);
                    } else {
                        Moves.Insert(index + 1, e);
                    }
                } else {
                    Moves.Insert(Moves.Count, e);
                }
            } else
            if (e.IsEnd) {
                // Each new end move goes to index 0, so all end moves stay ahead of everything
                // else.
                Moves.Insert(0, e);
            } else {
                int index = Convert.ToInt32(e.Description.Substring(1));
                var existingMoves = Moves.Where(it => !it.IsStart && !it.IsEnd);
                int count = 0;
                MoveView moveAtThatPosition = null;
                // Scanning in list order, the first intermediate with a smaller number is taken
                // and the scan stops. Otherwise the last one with a larger number is kept. Equal
                // numbers are skipped.
                foreach (var existingMove in existingMoves) {
                    int key = Convert.ToInt32(existingMove.Description.Substring(1));
                    if (index > key) {
                        moveAtThatPosition = existingMove;
                        count = key;
                        break;
                    } else
                    if (index < key) {
                        moveAtThatPosition = existingMove;
                        count = key;
                    }
                }

                // Happens when there are no intermediates or all have the same number. The move
                // then goes directly after the end moves, or to the front when there are none.
                if (moveAtThatPosition.IsNull()) {
                    var lastMove = Moves.LastOrDefault(it => it.IsEnd);
                    if (lastMove.IsNotNull()) {
                        int i = Moves.IndexOf(lastMove);
                        Moves.Insert(i + 1, e);
                    } else {
                        Moves.Insert(0, e);
                    }
                } else {
                    // Example with intermediates [F12, D10]: E11 passes F12, picks D10 and goes
                    // before it, giving [F12, E11, D10]. C4 keeps D10 as the last larger number
                    // and goes after it.
                    int i = Moves.IndexOf(moveAtThatPosition);
                    if (index > count) {
                        Moves.Insert(i, e);
                    } else {
                        Moves.Insert(i + 1, e);
                    }
                }
            }
        }

        /// <summary>
        /// True when the existing move's number is less than or equal to the new one's; for example
        /// 5 and 7 give true, 5 and 3 give false.
        /// </summary>
        private static bool InsertMoveBefore(MoveView currentMove, MoveView newMove) {
            int i = Convert.ToInt32(currentMove.Description.Substring(1));
            int j = Convert.ToInt32(newMove.Description.Substring(1));
            if (i <= j) {
                return true;
            }
            return false;
        }

        private bool MovesAresValid() {
            // A start and an end alone are rejected; at least one intermediate move is also
            // required.
            var startMoves = Moves.Where(it => it.IsStart).Count() > 0;
            var moves = Moves.Where(it => !it.IsStart && !it.IsEnd).Count();
            var endMoves = Moves.Where(it => it.IsEnd).Count() > 0;

            return startMoves && endMoves && !(moves < 1);
        }

        private MoonboardSystem moonboardSystem;

        ICommand addProblemDetailsCommand;
        ICommand addProblemCommand;
        ICommand resetCommand;
        ICommand shareCommand;
        string maximumBenchmarkText;
        bool personalProject;
        /// <summary>
        /// Assigned only by the ShowMaximumBenchmarkText getter; null until then, which leaves
        /// Grades unfiltered.
        /// </summary>
        ProblemView maxBenchmarkProblem;
        #endregion
    }
}
