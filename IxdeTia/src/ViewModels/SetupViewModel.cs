/*
 * Adds nothing to BaseViewModel: it only passes the navigation service on to the base constructor
 * and declares no properties or commands.
 */
using GalaSoft.MvvmLight.Views;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;
using IxdeTia.Helpers;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Data.Entities;
using Xamarin.Essentials;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace IxdeTia.ViewModels
{
    public class SetupViewModel : BaseViewModel
    {
        public SetupViewModel(INavigationService navigationService) : base(navigationService)
        {

        }
    }
}
