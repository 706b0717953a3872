/*
 * Handles choosing between sign-in and sign-up, and then authorising the climber. MoonAuthCommand
 * opens the sign-in or sign-up page. Before sign-up it fetches the countries when none are stored
 * locally. AuthoriseUserAsync listens to RestApi failure events only for the length of one call,
 * then sends either credentials or the new user. After a valid result and a successful sync, it
 * posts the UI work to the main thread: clearing the form, resetting problem objects when the user
 * changed, storing the user id, and navigating to Moonboard or hold setup. When the authorised
 * user differs from the last known one, it also wipes that user's local data before copying the
 * new identity into App.Climber. Finally it unregisters this instance from SimpleIoc.
 */
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Pages;
using IxdeTia.Shared;
using IxdeTia.Shared.Views;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using Xamarin.Forms;

namespace IxdeTia.ViewModels
{
    public class PreAuthorisationViewModel : BaseViewModel
    {
        #region -= private readonly fields =-

        private string progressMessage = "Please wait...";
        private bool showAuthOption;
        private bool isSigningIn;
        private bool isSigningUp;
        private UserView user;
        private ICommand moonAuthCommand;
        
        #endregion

        #region -= public members =-

        public string ProgressMessage
        {
            get => progressMessage;
            set
            {
                if (progressMessage != value)
                {
                    progressMessage = value;
                    RaisePropertyChanged(nameof(ProgressMessage));
                }
            }
        }

        /// <summary>
        /// MoonAuthCommand sets IsSigningIn and IsSigningUp as a pair, so only one of them is true
        /// after it navigates.
        /// </summary>
        public bool IsSigningIn
        {
            get => isSigningIn;
            set
            {
                if (isSigningIn != value)
                {
                    isSigningIn = value;
                    RaisePropertyChanged(nameof(IsSigningIn));
                }
            }
        }

        public bool IsSigningUp
        {
            get => isSigningUp;
            set
            {
                if (isSigningUp != value)
                {
                    isSigningUp = value;
                    RaisePropertyChanged(nameof(IsSigningUp));
                }
            }
        }

        public bool ShowAuthOption
        {
            get => showAuthOption;
            set
            {
                if (showAuthOption != value)
                {
                    showAuthOption = value;
                    RaisePropertyChanged(nameof(ShowAuthOption));
                }
            }
        }

        /// <summary>
        /// Never returns null, because an empty UserView is created on demand. Setting it to null
        /// after sign-in means the next read yields a blank form.
        /// </summary>
        public UserView User
        {
            get
            {
                if (user.IsNull())
                {
                    user = new UserView();
                }

                return user;
            }
            set
            {
                if (user != value)
                {
                    user = value;
                    RaisePropertyChanged(nameof(User));
                }
            }
        }

        public ICommand MoonAuthCommand
        {
            get
            {
                // The parameter "SignIn" opens the sign-in page. Any other value, including null,
                // takes the sign-up path.
                return moonAuthCommand ?? (moonAuthCommand = new RelayCommand<string>(async it =>
                {
                    if (App.IsConnected)
                    {
                        ErrorMessage = string.Empty;

                        if (it == "SignIn")
                        {
                            IsSigningIn = true;
                            IsSigningUp = false;

                            await NavigateToAsync("MoonSignIn");
                        }
						else
						{
							var countries = App.Workunit.BaseRepository<Data.Entities.Country>();

							// Countries are requested from the API only when the local table is
							// empty. If that request fails, a message is shown and the page does
							// not change.
							if (countries.Count() == 0)
							{
								ShowProgress = true;

								var response = await App.Locator.API.CallGetCountriesAsync();

								if (response == false)
								{
									ShowMessage(TextResources.MessageUnknownError);
								}
								else
								{
                                    RaisePropertyChanged(nameof(Countries));

									IsSigningIn = false;
									IsSigningUp = true;

									await NavigateToAsync("MoonSignUp");
								}

								// Reset after both outcomes, and after the sign-up navigation has
								// been awaited.
								ShowProgress = false;
							}
							else
							{
								IsSigningIn = false;
								IsSigningUp = true;

								await NavigateToAsync("MoonSignUp");
							}
						}                        
                    }
                    else
                    {
                        ShowNoConnectionMessage();
                    }
                }));
            }
        }
        
        public PreAuthorisationViewModel (INavigationService navigationService) : base(navigationService)
        {
            
        }

        /// <summary>
        /// When signup is true, User is sent as a new account. When it is false, only its username
        /// and password are used to sign in.
        /// </summary>
        public async Task AuthoriseUserAsync(bool signup = false)
        {
            Device.BeginInvokeOnMainThread(() => ShowProgress = true);

            try
            {
                // Attached for this call only and detached in finally. Failures raised during the
                // call can therefore set ErrorMessage or clear the progress indicator through the
                // handlers below.
                RestApi.Instance.RequestDidFail += API_RequestDidFail;
                RestApi.Instance.AuthorisationFailed += Instance_AuthorisationFailed;
                RestApi.Instance.UnknownError += Instance_UnknownError;

                if (App.IsConnected)
                {
                    ErrorMessage = string.Empty;

                    AuthSettingsView auth = null;

                    if (signup)
                    {
                        // Sign-up always sends AgreeTerms as true, whatever the form held.
                        User.AgreeTerms = true;
                        var signup_auth = await RestApi.Instance.SignupAsync(User);

                        auth = signup_auth;
                    }
                    else
                    {
                        var sigin_auth = await RestApi.Instance.AuthoriseAsync(User.Username, User.Password);
                        auth = sigin_auth;
                    }

                    // A null or invalid result ends the attempt without a message here, and
                    // finally clears the progress indicator. The wipe below needs a stored
                    // previous id that differs from the new one. On the first sign-in on a device
                    // LastKnownId is empty, so nothing is deleted.
                    if (auth.IsNotNull() && auth.IsValid())
					{
						//user is different to the last known user
						if (App.Settings.LastKnownId.IsNotEmpty() && App.Settings.LastKnownId != auth.UserId)
						{
							//remove all local user items
							App.Workunit.ContactRepository.DeleteAll();
							App.Workunit.MyListRepository.DeleteAll();
							App.Workunit.ShareItemRepository.DeleteAll();
							App.Workunit.LogbookRepository.DeleteAll();
							App.Workunit.MyProblemRepository.DeleteAll();

							//reset the find stamps
							App.Settings.MyListLastInserted = null;
							App.Settings.ShareItemsLastInserted = null;
							App.Settings.ContactListLastInserted = null;
							App.Settings.ContactListLastUpdated = null;
							App.Settings.LogbookEntryLastInserted = null;
							// Saves the cleared stamps together with the wipe above.
							App.Settings.Update();
						}

						// The identity is copied and saved before the validity check, so
						// App.Climber keeps these values even if the check fails.
						App.Climber.Firstname = auth.Firstname;
						App.Climber.Surname = auth.Lastname;
						App.Climber.Nickname = auth.Nickname;
						App.Climber.IsGymUser = auth.IsCommercial;
						App.Climber.UserId = auth.UserId;
                        App.Climber.Role = auth.Role;

                        App.Locator.Home.IsGymUser = auth.IsCommercial;

						App.Climber.Update();

						// If the climber is not valid, there is no sync and no navigation, and the
						// user stays on this page.
						if (App.Climber.IsValid)
						{
							// The login event and the navigation happen only when this call
							// returns true. A false result leaves the form data in place.
							if (await App.Locator.API.CallApiAsync(false, true))
							{
								App.RaiseHasLoggedInEvent();

                                Device.BeginInvokeOnMainThread(() =>
                                {   
                                    User = null;
                                    ShowAuthOption = false;

                                    // Another user's screens drop the last one's problems, now that this one's are synced.
                                    if (App.Settings.LastKnownId != App.Climber.UserId)
                                        App.ResetAllProblemObjectsToDefaults();
                                    // LastKnownId is stored on every sign-in and sign-up, so
                                    // the wipe check above sees the next user who signs in.
                                    App.Settings.LastKnownId = App.Climber.UserId;
                                    // HasLoggedIn is set only once setup has been done. Otherwise
                                    // the user is sent to hold setup first.
                                    if (App.Settings.HasPerformedSetup)
                                    {
                                        App.Settings.HasLoggedIn = true;
                                        App.Settings.AgreeTerms = auth.AgreeTerms;
                                        App.Settings.Update();

                                        NavigateTo(nameof(Moonboard));
                                    }
                                    else
                                    {
                                        App.Settings.AgreeTerms = auth.AgreeTerms;
                                        App.Settings.Update();

                                        NavigateTo(nameof(Holdsetup));
                                    }

                                    // Removes this instance from the container, so a later resolve
                                    // of PreAuthorisationViewModel creates a fresh one.
                                    SimpleIoc.Default.Unregister<PreAuthorisationViewModel>(App.Locator.PreAuthorisation);
                                });
							}
						}
                    }
                }
                else
                {
                    ShowNoConnectionMessage();
                }
            }
            catch (Exception)
            {
                // Any exception in the flow ends with the generic message, and the cleanup in
                // finally still runs.
                ShowMessage(TextResources.MessageUnknownError);
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => ShowProgress = false);

                RestApi.Instance.RequestDidFail -= API_RequestDidFail;
                RestApi.Instance.AuthorisationFailed -= Instance_AuthorisationFailed;
                RestApi.Instance.UnknownError -= Instance_UnknownError;
            }
		}

        private void API_RequestDidFail(object sender, string e)
        {
            ErrorMessage = e;
            ShowProgress = false;
        }

        private void Instance_UnknownError(object sender, ApiRequestError apiError)
        {
            // Writes the code twice, first as its number and then as its enum name, after the
            // timeout message, as in "(n) Name".
            ErrorMessage = string.Format("{0} The error code is ({1}) {2}", TextResources.MessageUnknownErrorTimeout, ((int)apiError.Code).ToString(), apiError.Code);
        }

        private void Instance_AuthorisationFailed(object sender, EventArgs e)
        {
            // Only clears the progress indicator. Any message comes from the other handlers.
            ShowProgress = false;
        }

        #endregion
    }
}
