/*
 * Loads, validates and saves the signed-in climber's profile, and records acceptance of the terms.
 * GetMyProfileAsync fetches the countries first and only then the profile, and it offers a retry
 * or a step back if the countries fail to load. TextChangedCommand re-runs validation as fields
 * change. UpdateCommand asks for confirmation, validates, uploads the profile and then navigates
 * in one of two ways, chosen by the competitor flag. That flag also decides how the validator is
 * built, and changing it throws the current validator away. AgreeTermsCommand sends a privacy
 * update on its own and moves on to the Moonboard page.
 */
using GalaSoft.MvvmLight;
using IxdeTia.Extensions;
using IxdeTia.Pages;
using IxdeTia.Shared;
using IxdeTia.Shared.Views;
using IxdeTia.Validation;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;

namespace IxdeTia.ViewModels
{
    public class MyProfileViewModel : BaseViewModel
    {
        #region -= private readonly fields =-

        /// <summary>
        /// Null means the MyProfileValidator getter must build a new one from the current
        /// competitor flag.
        /// </summary>
        private MyProfileValidator myProfileValidator = null;
        private MyProfileView myProfile;
        private ICommand updateCommand;
        private ICommand textChangedCommand;
        private bool myProfileForMoonBoardMasters;
        #endregion

        #region -= public members =-

        private ICommand agreeTermsCommand;

        public bool MyProfileForMoonBoardMasters
        {
            get => myProfileForMoonBoardMasters;
            set
            {               
                if(myProfileForMoonBoardMasters != value)
                {
                    myProfileForMoonBoardMasters = value;
                    // Goes through the property setter, so when a validator existed a change
                    // notification for MyProfileValidator is raised before the one for the flag.
                    MyProfileValidator = null;
                    RaisePropertyChanged(nameof(MyProfileForMoonBoardMasters));
                }
            }
        }

        public MyProfileView MyProfile
        {
            get => myProfile;
            set
            {
                if (myProfile != value)
                {
                    myProfile = value;
                    RaisePropertyChanged(nameof(MyProfile));
                }
            }
        }

        public MyProfileValidator MyProfileValidator
        {
            get
            {
                // The validator is built lazily with the competitor flag as it stands at first
                // use. A later change to MyProfileForMoonBoardMasters clears it, so it is rebuilt
                // on next use.
                if (myProfileValidator.IsNull())
                {
                    myProfileValidator = new MyProfileValidator(this.MyProfileForMoonBoardMasters);
                }
                return myProfileValidator;
            }
            set
            {
                if (myProfileValidator != value)
                {
                    myProfileValidator = value;
                    RaisePropertyChanged(nameof(MyProfileValidator));
                }
            }
        }

        public ICommand UpdateCommand
        {
            get
            {
                // Built once and cached. Running it only shows the confirmation, and all the work
                // happens in the onConfirm callback.
                return updateCommand ?? (updateCommand = new RelayCommand(() =>
                {
                    // A declined dialog and a failed validation both leave confirm false, so in
                    // either case nothing is uploaded.
                    async void onConfirm(bool confirm)
                    {
                        if (confirm)
                        {
                            // Validate
                            confirm = await ValidateAsync();
                        }
                                                
                        if (confirm)
                        {
                            ProgressMessage = "Updating profile...";
                            ShowHUD = true;

                            // The flag is copied into the view just before upload, so the server
                            // gets the mode the page is in at that moment rather than the loaded
                            // value.
                            MyProfile.IsCompetitor = MyProfileForMoonBoardMasters;
                            var response = await RestApi.Instance.UpdateMyProfileAsync(MyProfile);

                            // The HUD is hidden before the status is checked. A non-Ok response
                            // ends the callback without any message or navigation.
                            ShowHUD = false;

                            if (response.Status == ApiStatus.Ok)
                            {
                                if (MyProfileForMoonBoardMasters)
                                {
                                    // Pops back to an existing Moonboard page if one is on the
                                    // stack, and pushes a new one otherwise.
                                    if (App.AppNavigationService.PageInStack(typeof(Pages.Moonboard)))
                                    {
                                        await NavigateBackTo(typeof(Pages.Moonboard), 1);
                                    }
                                    else
                                    {
                                        await NavigateToAsync("Moonboard");
                                    }

                                    // Taken out of the stack after navigating, so going back from
                                    // Moonboard does not return to the profile form.
                                    RemovePage(typeof(MyProfile));
                                }
                                else
                                {
                                    // A false answer leaves the page. A true answer keeps the form
                                    // open for more edits.
                                    ShowCustomConfirmation(TextResources.MessageUpdatedMyProfile, (edit) =>
                                    {
                                        if (!edit)
                                        {
                                            //leave
                                            NavigateBack();
                                        }
                                        else
                                        {
                                            //stay on page to make further edits
                                            ShowHUD = false;
                                        }

                                    }, "Yes", "No");
                                }
                            }
                        }
                    }

                    // Competitors get a different confirmation text before the update.
                    var msg = MyProfileForMoonBoardMasters ? TextResources.MessageUpdateMyProfileMBMasters : TextResources.MessageUpdateMyProfile;

                    ShowConfirmation(msg, onConfirm);

                }));
            }
        }

        public ICommand TextChangedCommand
        {
            get
            {
                return textChangedCommand ?? (textChangedCommand = new RelayCommand(async () =>
                {
                    await ValidateAsync();

                }));
            }
        }

        public MyProfileViewModel (INavigationService navigationService) : base(navigationService)
        {
            
        }

        #endregion

        #region -= public methods =-

        /// <summary>
        /// Returns false without calling the validator when MyProfile is null, for example before a
        /// fetch completes or when the fetch returned null. It reads the validator through its
        /// property, so a validator cleared by a flag change is rebuilt here.
        /// </summary>
        public async Task<bool> ValidateAsync()
        {
            var isValid = false;

            if (MyProfile.IsNotNull())
            {
                var result = await MyProfileValidator.ValidateAsync(MyProfile);

                isValid = result.IsValid;
            }

            return isValid;
        }

        public async Task GetMyProfileAsync()
        {
            try
            {
                // When offline it sets the error state. When online but UserId is empty, it does
                // nothing except hide the HUD in finally.
                if (App.IsConnected)
                {
                    if (App.Climber.UserId.IsNotEmpty())
                    {
                        HasError = false;

                        ProgressMessage = "Fetching profile...";
                        ShowHUD = true;

                        // The profile is requested only after the countries load. If they fail,
                        // MyProfile keeps its previous value.
                        var getCountriesResult = await GetCountriesAsync();

                        if (getCountriesResult)
                        {
                            RaisePropertyChanged(nameof(Countries));

                            // The await resumes on the calling context, so the assignments that
                            // follow run on the UI thread.
                            var result = await RestApi.Instance.GetMyProfileAsync();

                            MyProfile = result;

                            if (MyProfile.IsNotNull())
                            {
                                // The server's ImageUrl is joined to the site root with no
                                // separator added. For example, a root ending in "/" and a value
                                // of "img/a.jpg" gives the root followed by "img/a.jpg". Each
                                // fetch replaces MyProfile, so the prefix is not applied twice.
                                MyProfile.ImageUrl = $"{TextResources.MoonWebSiteRoot}{MyProfile.ImageUrl}";
                            }
                        }
                        else
                        {
                            // A true answer calls this method again, so each new failure shows the
                            // dialog again until the countries load or the user gives a false
                            // answer, which goes back.
                            async void onConfirm(bool again)
                            {
                                if (again)
                                {
                                    await this.GetMyProfileAsync();
                                }
                                else
                                {
                                    NavigateBack();
                                }
                            }

                            ShowCustomConfirmation(TextResources.MessageFailedMyProfileTryAgain, onConfirm, "Yes", "No");
                        }
                    }
                }
                else
                {
                    HasError = true;
                    ErrorMessage = TextResources.MessageNoConnection;
                }
            }
            finally
            {
                // Runs on every exit, including exceptions. On the failure path the HUD is
                // therefore hidden right after the retry dialog is shown.
                ShowHUD = false;
            }
        }

        public ICommand AgreeTermsCommand
        {
            get
            {
                return agreeTermsCommand ?? (agreeTermsCommand = new RelayCommand(async () =>
                {
                    if (App.IsConnected)
                    {
                        ProgressMessage = "Please wait...";

                        ShowHUD = true;

                        // Only AgreeTerms is set on a fresh view, and the loaded profile is not
                        // sent.
                        var myProfile = new MyProfileView { AgreeTerms = true };
                        var response = await RestApi.Instance.UpdateMyProfilePrivacyAsync(myProfile);

                        if (response.Status == ApiStatus.Ok)
                        {
                            // The local acceptance is saved only after the server returns Ok. On
                            // this path the HUD is not cleared here.
                            App.Settings.AgreeTerms = true;
                            App.Settings.Update();

                            await NavigateToAsync("Moonboard");

                            RemovePage(typeof(Privacy));                            
                        }
                        else
                        {
                            // On failure the HUD is cleared and the server's message is shown.
                            ShowHUD = false;
                            ShowMessage(response.Message);
                        }
                    }
                    else
                    {
                        ShowNoConnectionMessage();
                    }
                }));
            }
        }

        #endregion
    }
}
