/*
 * Lists the climber's own problems, on top of the problem-creation logic in
 * CreateProblemViewModel. Creating and publishing are both allowed only when HasClimbedBenchmark
 * returns true. Creating or selecting a problem switches the AddProblem view model into
 * personal-project mode and opens the CreateProblem page. Publishing loads the problem's moves and
 * hands it to AddPublicProblem with a confirmation text. Its callback then deletes the local copy,
 * clears the lists and navigates according to whether the user wants to publish more.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using IxdeTia.DataSources;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Pages;
using Xamarin.Forms;

namespace IxdeTia.ViewModels
{
    public class ProblemManagerViewModel : CreateProblemViewModel
    {
        private ICommand publishProblemCommand;
        private ICommand problemSelectedCommand;
        private ICommand createProblemCommand;

        public ProblemManagerViewModel(INavigationService navigationService) : base(navigationService)
        {

        }
        
        #region -= public members =-

        public ICommand CreateProblemCommand
        {
            get
            {
                return createProblemCommand?? (createProblemCommand = new RelayCommand(async() =>
                {
                    if (HasClimbedBenchmark ())
                    {
                        App.Locator.AddProblem.PersonalProject = true;
                        await NavigateToAsync(nameof(CreateProblem));
                    }
                    else
                    {
                        ShowMessage(TextResources.MessageNotClimbedBenchmark);
                    }
                }));
            }
        }

        public ICommand ProblemSelectedCommand
        {
            get
            {
                return problemSelectedCommand?? (problemSelectedCommand = new RelayCommand<ProblemView>(async (ProblemView view) =>
                {
                    // The moves are loaded from local storage before the editor opens, so the
                    // editor receives them already filled.
                    view.Moves = GetMovesByProblemId (view.Id, true);

                    App.Locator.AddProblem.PersonalProject = true;
                    // The same ProblemView instance is handed over, so edits on the CreateProblem
                    // page change this object.
                    App.Locator.AddProblem.CurrentProblem = view;

                    await NavigateToAsync(nameof(CreateProblem));
                }));
            }
        }

        public ICommand PublishProblemCommand
        {
            get
            {
                return publishProblemCommand?? (publishProblemCommand = new RelayCommand<ProblemView>((ProblemView view) =>
                {
                    if (HasClimbedBenchmark())
                    {
                        CurrentProblem = view;

                        CurrentProblem.Moves = GetMovesByProblemId(view.Id, true);

                        // The id is captured here so the callback deletes this problem even if
                        // CurrentProblem changes before it runs.
                        int problemId = view.Id;
                        
                        AddPublicProblem(async (publishMore) =>
                        {
                            //remove the problem from the local database
                            App.Workunit.MyProblemRepository.Delete(problemId);

                            //update the listview
                            MyProblems.Clear();

                            // The Moonboard list is cleared only when the problem data source has
                            // loaded, and it raises its own change notification.
                            if (ProblemsDataSource.Instance.DataHasLoaded)
                            {
                                App.Locator.Moonboard.MyProblems.Clear();
                                App.Locator.Moonboard.RaisePropertyChanged(nameof(App.Locator.Moonboard.MyProblems));
                            }
                            
                            // Publishing more returns to the manager page. Otherwise navigation
                            // goes back to the page before the manager.
                            if (publishMore)
                            {
                                await NavigateBackTo(typeof(ProblemManager), 1);
                            }
                            else
                            {
                                await NavigateBackBefore(typeof(ProblemManager));
                            }
                        },
                            string.Format(TextResources.ConfirmPublishProblem, view.Name),
                            true,
                            TextResources.MessageConfirmCreateAnotherProblem);
                    }
                    else
                    {
                            ShowMessage(TextResources.MessageNotClimbedBenchmark);
                    }
                }));
            }
        }

        #endregion
    }
}
