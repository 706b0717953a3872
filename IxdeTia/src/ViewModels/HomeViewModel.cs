/*
 * View model with no members of its own; passes the navigation service to BaseViewModel.
 */
using GalaSoft.MvvmLight.Views;

namespace IxdeTia.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        #region Constructor

        public HomeViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        #endregion
    }
}
