/*
 * Leaves the MBMasters page. The command records and saves that the splash was dismissed. Then,
 * depending on its string argument, it opens MyProfile in its masters mode or returns to
 * Moonboard. Finally it removes MBMasters from the navigation stack.
 */
using System;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using IxdeTia.Extensions;
using IxdeTia.Data.Entities;
using System.Windows.Input;
using IxdeTia.ViewModels;

namespace IxdeTia.ViewModels
{
    public class MastersViewModel : BaseViewModel
    {
        #region Commands

        ICommand mastersCommand;
        public ICommand MastersCommand => mastersCommand ?? (mastersCommand = new RelayCommand<string>(async enter =>
        {
            App.Settings.DismissedMBSplash = true;
            App.Settings.ShowMBSplashOnNextBoot = false;
            App.Settings.Update();

            var enterMyProfile = enter.ToBool();
            if (enterMyProfile)
            {
                App.Locator.MyProfile.MyProfileForMoonBoardMasters = true;
                await NavigateToAsync("MyProfile");
            }
            else
            {
                // Going back is used only when Moonboard is the previous page; otherwise Moonboard
                // is opened fresh with the progress indicator shown.
                if (App.AppNavigationService.PreviousPage != "Moonboard")
                {
                    ShowProgressOnUIThread(true);
                    await NavigateToAsync("Moonboard");
                }
                else
                    NavigateBack();
            }

            NavigationService.Remove("MBMasters");
        }));

        #endregion

        public MastersViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }
    }
}
