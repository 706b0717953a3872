/*
 * Backs a page for attaching a beta video link to a problem. The problem comes from the shared
 * Moonboard view model or from a paged search through the BetaProblemDataSource singleton.
 * AddBetaVideoCommand checks and trims the pasted embed code, posts it through RestApi, then marks
 * the problem as having a video in the local repository and in the shared view model. Each
 * assignment to CurrentProblem rebuilds CopiedProblemString, which CopyCommand puts on the
 * clipboard before launching another app.
 */
namespace IxdeTia.ViewModels
{
    using AlphaChiTech.Virtualization;
    using AlphaChiTech.Virtualization.Pageing;
    using Data.Entities;
    using DataSources;
    using DataViews;
    using Extensions;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Views;
    using Helpers;
    using Shared;
    using Shared.Views;
    using System;
    using System.Text.RegularExpressions;
    using System.Windows.Input;
    using ViewSources;
    using Xamarin.Forms;

    public class BetaVideoViewModel : BaseViewModel
    {
        /// <summary>
        /// The command fields start null. Each command property builds its RelayCommand on first
        /// read and returns the same instance after that.
        /// </summary>
        private ICommand addBetaVideoCommand;
        private ICommand showProblemsCommand;
        private ICommand problemSelectedCommand;
        private ICommand copyCommand;
        private ICommand clearCommand;
        private bool showProblems;
        private BetaVideoView betaVideo;
        private string copiedProblemString;
        private ICommand queryProblemsCommand;
        private ICommand resetQueryProblemsCommand;

        public override ProblemView CurrentProblem 
        {
            get { return base.CurrentProblem; }
            // The base setter has to run first, because SetCopiedProblemString reads the new
            // problem's name, grade and details.
            set { base.CurrentProblem = value; SetCopiedProblemString(); }
        }

        public string CopiedProblemString 
        {
            get => copiedProblemString;
            set
            {
                copiedProblemString = value;
                RaisePropertyChanged("CopiedProblemString");
            }
        }

        public BetaVideoView BetaVideo 
        {
            get => betaVideo;
            set
            {
                betaVideo = value;
                RaisePropertyChanged("BetaVideo");
            }
        }

        public bool ShowProblems
        {
            get => showProblems;
            set
            {
                showProblems = value;
                RaisePropertyChanged("ShowProblems");
            }
        }

        public ICommand ClearCommand
        {
            get
            {
                return clearCommand ?? (clearCommand = new RelayCommand(() =>
                {
                    DependencyService.Get<IClipboard>().Clear();
                }));
            }
        }

        public ICommand CopyCommand
        {
            get
            {
                return copyCommand ?? (copyCommand = new RelayCommand(() =>
                {
                    DependencyService.Get<IClipboard>().Copy(CopiedProblemString);
                    // The check compares RuntimePlatform with the literal "Android". Android
                    // launches a package through IIntent, and every other platform opens a URI
                    // scheme through IInstagram.
                    if (Device.RuntimePlatform == "Android")
                        DependencyService.Get<IIntent>().Launch("com.instagram.android");
                    else
                        DependencyService.Get<IInstagram>().Launch("instagram://app");
                }));
            }
        }

        public ICommand ShowProblemsCommand
        {
            get
            {
                return showProblemsCommand ?? (showProblemsCommand = new RelayCommand(() =>
                {
                    // Toggling the list also clears the clipboard, so a string copied earlier does
                    // not stay there while another problem is chosen.
                    ShowProblems = !ShowProblems;
                    DependencyService.Get<IClipboard>().Clear();
                }));
            }
        }

        public ICommand ProblemSelectedCommand
        {
            get
            {
                return problemSelectedCommand ?? (problemSelectedCommand = new RelayCommand<ProblemView>(view =>
                {
                    // The setter refreshes CopiedProblemString. The explicit notification after it
                    // tells bindings that the problem changed.
                    CurrentProblem = view;
                    RaisePropertyChanged("CurrentProblem");
                    // If a search was active, the data source query, the query text and the list
                    // are all reset, so the next time the list opens it does not show the old
                    // results.
                    if (ProblemQuery.IsNotEmpty())
                    {
                        BetaProblemDataSource.Instance.LastQuery = null;
                        ProblemQuery = null;
                        Problems.Clear();
                    }
                    ShowProblems = false;
                }));
            }
        }

        public ICommand AddBetaVideoCommand
        {
            get
            {
                return addBetaVideoCommand ?? (addBetaVideoCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        // The checks run in this order: connectivity, then a non-empty embed code
                        // and a chosen problem, then the URL pattern. Each failure shows its own
                        // message and makes no request.
                        if (App.IsConnected)
                        {
                            if (BetaVideo.EmbedCode.IsNotEmpty() && CurrentProblem.IsNotNull())
                            {
                                var pattern = "/p/[A-Za-z0-9_\\-.~]+";
                                var valid = "https://www.instag.*" + pattern;
                                if (Regex.Match(BetaVideo.EmbedCode, valid).Success)
                                {
                                    var firstPart = @"https://www.instag.*?/";
                                    var firstMatch = Regex.Match(BetaVideo.EmbedCode, firstPart);
                                    var lastMatch = Regex.Match(BetaVideo.EmbedCode, pattern);
                                    if (firstMatch.Success && lastMatch.Success)
                                    {
                                        // The trimmed link overwrites EmbedCode before the
                                        // request, so the server receives the shortened form.
                                        BetaVideo.EmbedCode = firstMatch.Value + lastMatch.Value.TrimStart('/');

                                        ShowProgressOnUIThread(true);
                                        BetaVideo.ProblemApiId = CurrentProblem.ApiId;
                                        var response = await RestApi.Instance.AddMoonboardBetaVideoAsync(BetaVideo);
                                        // On error the server's message is shown when it has one,
                                        // and the generic text is shown otherwise.
                                        if (response.Status == ApiStatus.Error)
                                        {
                                            if (response.Message.IsNotEmpty())
                                                ShowMessage(response.Message);
                                            else
                                                ShowMessage(TextResources.MessageAddBetaVideoError);
                                            ShowProgressOnUIThread(false);
                                        }
                                        else if (response.Status != ApiStatus.Error)
                                        {
                                            // The local row is looked up by the problem's ApiId.
                                            // If no row matches, the local update is skipped, but
                                            // the success message is still shown.
                                            var problem = App.Workunit.ProblemRepository.FindBySql("select * from problem where apiid = ?", CurrentProblem.ApiId);
                                            if (problem.IsNotNull())
                                            {
                                                problem.HasBetaVideo = true;
                                                App.Workunit.ProblemRepository.Update(problem);

                                                // Clearing the shared problem list makes that page
                                                // rebuild from the updated rows.
                                                App.Locator.Moonboard.CurrentProblemList.Clear();
                                                // The shared view model's current problem is a
                                                // separate object. It gets the flag directly only
                                                // when it is the same problem, and then raises its
                                                // own change notification.
                                                if (problem.ApiId == App.Locator.Moonboard.CurrentProblem?.ApiId)
                                                {
                                                    App.Locator.Moonboard.CurrentProblem.HasBetaVideo = true;
                                                    App.Locator.Moonboard.RaisePropertyChanged("CurrentProblem");
                                                }
                                            }
                                            ShowProgressOnUIThread(false);
                                            ShowMessage(string.Format(TextResources.MessageAddBetaVideoSuccess, CurrentProblem.Name));
                                        }
                                    }
                                    else
                                        ShowMessage(TextResources.MessageErrorCannotParseBetaLink);
                                }
                                else
                                {
                                    ShowMessage(TextResources.MessageErrorInvalidBetaVideoView);
                                }
                            }
                            else
                                ShowMessage(TextResources.MessageErrorInvalidBetaVideoView);
                        }
                        else
                            ShowMessage(TextResources.MessageNoConnection);
                    }
                    catch (Exception e)
                    {
                        // Any exception inside the command turns off only the progress indicator.
                        // No message is shown.
                        ShowProgressOnUIThread(false);
                    }
                }));
            }
        }

        public BetaVideoViewModel(INavigationService navigationService) : base(navigationService)
        {
            // The constructor takes over the problem already open in the shared view model, which
            // also builds the copy string.
            if (App.Locator.Moonboard.CurrentProblem.IsNotNull())
                CurrentProblem = App.Locator.Moonboard.CurrentProblem;
            BetaVideo = new BetaVideoView();
        }

        private string problemQuery;
        public string ProblemQuery
        {
            get => problemQuery;
            set
            {
                if (problemQuery != value)
                {
                    problemQuery = value;
                    RaisePropertyChanged("ProblemQuery");
                }
            }
        }

        public ICommand ResetQueryProblemsCommand
        {
            get
            {
                return resetQueryProblemsCommand ?? (resetQueryProblemsCommand = new RelayCommand(async () =>
                {
                    // Nothing happens unless a search query is active.
                    if (BetaProblemDataSource.Instance.LastQuery.IsNotEmpty())
                    {
                        await DeviceHelper.Execute(() =>
                        {
                            BetaProblemDataSource.Instance.LastQuery = null;
                            // The bound collection is cleared on the main thread.
                            Device.BeginInvokeOnMainThread(() => Problems.Clear());
                        });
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
                    // A null query falls through to false. The length limits passed here, 1 and
                    // 25, are the same numbers formatted into the error message.
                    if (ProblemQuery?.IsBetweenMinAndMaxLength(1, 25) ?? false)
                    {
                        await DeviceHelper.Execute(() =>
                        {
                            // The search query is set on the data source before Problems is
                            // cleared.
                            BetaProblemDataSource.Instance.ProblemSearch(ProblemQuery);
                            Device.BeginInvokeOnMainThread(() => Problems.Clear());
                            ShowProblems = true;
                        });
                    }
                    else
                        ShowMessage(string.Format(TextResources.MessageProblemQueryInvalid, 1, 25));
                }));
            }
        }

        private void SetCopiedProblemString()
        {
            string moonBoardConfiguration;          
            // When no configuration is set this part is empty. Otherwise it becomes ", " +
            // Description + ".".
            moonBoardConfiguration = App.MyMoonboard.MoonBoardConfiguration.IsNotNull() ? ", " + App.MyMoonboard.MoonBoardConfiguration.Description + "." : string.Empty;

            // The grade appears in both systems, with the user's preferred one first. With
            // UseVGrade set it reads "<converted font grade> (<stored grade>)". Without it, it
            // reads "<stored grade> (<converted V grade>)". " Benchmark" is appended for benchmark
            // problems.
            var problemName = CurrentProblem.Name + ", " +
                    (App.MyMoonboard.UseVGrade ? GradeView.VGradeToFontGrade(CurrentProblem.Grade) + " (" + CurrentProblem.Grade + ")" :
                        (CurrentProblem.Grade + " (" + GradeView.FontGradeToVGrade(CurrentProblem.Grade) + ")")) +
                       (CurrentProblem.IsBenchmark ? " Benchmark" : string.Empty);
            // Layout: "<name>, <grades>[ Benchmark], <details>[, <configuration>.] - " followed by
            // fixed hashtags.
            CopiedProblemString = problemName + ", " + CurrentProblem.ProblemDetailString + moonBoardConfiguration + " - #moonboard #ixdetia #moonboardchallenge #trainhardclimbharder";
        }

        private VirtualizingObservableCollection<ProblemView> problems;
        public VirtualizingObservableCollection<ProblemView> Problems
        {
            get
            {
                // The collection is created on the first read. It pages through a
                // PaginationManager over BetaProblemViewSource, and that instance is reused
                // afterwards.
                if (problems.IsNull())
                {
                    problems = new VirtualizingObservableCollection<ProblemView>(
                        new PaginationManager<ProblemView>(new BetaProblemViewSource(), null, null, 25, 100));
                }
                return problems;
            }
        }
    }
}
