/*
 * Updates a problem on the server and brings the app's local copy of it up to date. The single
 * command checks CurrentProblem, asks for confirmation and, once confirmed and online, sends the
 * problem through RestApi. It then waits for the full problem list to be fetched again. When the
 * Moonboard view model shows the same problem (same ApiId), it copies the edited fields and any
 * returned scoreboard values onto that problem and saves it to the local repository. Errors, lost
 * connection and exceptions each end in a message, and progress is switched off on the main thread
 * on every confirmed path.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Views;
using GalaSoft.MvvmLight.Command;
using IxdeTia.Extensions;
using IxdeTia.DataViews;
using Xamarin.Forms;
using IxdeTia.Shared;
using IxdeTia.Data.Entities;

namespace IxdeTia.ViewModels
{
	public class ManageProblemViewModel : BaseViewModel
	{
        #region Commands

        ICommand updateProblemCommand;
        public ICommand UpdateProblemCommand
        {
            get
            {
                // Built on first read and cached in the field, so every binding shares one command
                // instance.
                return updateProblemCommand ?? (updateProblemCommand = new RelayCommand(() =>
                {
                    // The check runs before the user is asked anything: an invalid problem only
                    // gets the invalid-problem message, and no confirmation is shown.
                    if (CurrentProblem.IsValid)
                    {
                        // The callback is async because it awaits network calls. Declining does
                        // nothing; all server work runs only when confirm is true.
                        ShowConfirmation(string.Format(TextResources.ConfirmUpdateProblem, CurrentProblem.Name), async confirm =>
                        {
                            if (confirm)
                            {
                                try
                                {
                                    ShowProgress = true;
                                    // When offline the API is never called and only the
                                    // no-connection message is shown; the finally block still
                                    // clears the progress flag.
                                    if (App.IsConnected)
                                    {
                                        var response = await RestApi.Instance.AddMoonboardProblemAsync(CurrentProblem);
                                        // On an error status the server's own message is
                                        // preferred, with the fixed text as the fallback. The
                                        // early return skips the list refresh and all local
                                        // updates.
                                        if (response.Status == ApiStatus.Error)
                                        {
                                            if (response.Message.IsNotEmpty())
                                                ShowMessage(response.Message);
                                            else
                                                ShowMessage(TextResources.MessageAddProblemError);
                                            // The flag is reset through the main thread because
                                            // this code runs after an await.
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                ShowProgress = false;
                                            });
                                            return;
                                        }

                                        // Refresh all problems, we need to wait for this before proceeding.
                                        await App.Locator.API.GetProblemsAsync(false);

                                        // Update current problem content
                                        if (App.Locator.Moonboard.CurrentProblem.ApiId == CurrentProblem.ApiId)
                                        {
                                            // The copy happens only when the Moonboard view model
                                            // currently holds the same problem, matched by ApiId.
                                            // Otherwise only the list refresh above and the
                                            // clearing below take effect.
                                            App.Locator.Moonboard.CurrentProblem.Name = CurrentProblem.Name;
                                            App.Locator.Moonboard.CurrentProblem.Grade = CurrentProblem.Grade;
                                            App.Locator.Moonboard.CurrentProblem.Method = CurrentProblem.Method;

                                            // Update the scoreboard because repeats, upgraded, downgraded, rating, betavideo and benchmark can change also
                                            var updatedView = response.Parameter as ProblemView;
                                            // The `as` cast gives null when Parameter is missing
                                            // or not a ProblemView. In that case only name, grade
                                            // and method are copied.
                                            if (updatedView.IsNotNull())
                                            {
                                                App.Locator.Moonboard.CurrentProblem.Repeats = updatedView.Repeats;
                                                App.Locator.Moonboard.CurrentProblem.UserRating = updatedView.UserRating;
                                                App.Locator.Moonboard.CurrentProblem.IsBenchmark = updatedView.IsBenchmark;
                                                App.Locator.Moonboard.CurrentProblem.HasBetaVideo = updatedView.HasBetaVideo;
                                                App.Locator.Moonboard.CurrentProblem.Upgraded = updatedView.Upgraded;
                                                App.Locator.Moonboard.CurrentProblem.Downgraded = updatedView.Downgraded;
                                            }
                                            
                                            // Both view models raise CurrentProblem so views bound
                                            // to either one re-read the changed fields. The
                                            // updated object is then written to the local problem
                                            // repository.
                                            App.Locator.Moonboard.RaisePropertyChanged("CurrentProblem");
                                            RaisePropertyChanged("CurrentProblem");
                                            App.Workunit.ProblemRepository.UpdateFromView(App.Locator.Moonboard.CurrentProblem);
                                        }

                                        // Runs after every successful update, whether or not the
                                        // current problem matched, and leaves the Moonboard view
                                        // model's current problem list empty.
                                        App.Locator.Moonboard.CurrentProblemList.Clear();

                                        if (response.Status != ApiStatus.Error)
                                            ShowMessage(TextResources.MessageUpdatedProblemSuccess + " " + CurrentProblem.Name);
                                    }
                                    else
                                    {
                                        ShowMessage(TextResources.MessageNoConnection);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Any exception from the API calls or the repository shows its
                                    // message text; the progress flag is still cleared in finally.
                                    ShowMessage(e.Message);
                                }
                                finally
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        ShowProgress = false;
                                    });
                                }
                            }
                        });
                    }
                    else
                    {
                        ShowMessage(TextResources.MessageAddNewProblemInvalid);
                    }
                }));
            }
        }

        #endregion

        public ManageProblemViewModel(INavigationService navigationService)
			: base(navigationService)
		{
		}
	}
}
