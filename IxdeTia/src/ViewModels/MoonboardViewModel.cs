/*
 * Reuses the problem list logic but puts the shared moonboard system into view mode when created.
 */
using GalaSoft.MvvmLight.Views;
using IxdeTia.Moonboard;

namespace IxdeTia.ViewModels
{
    public class MoonboardViewModel : ProblemsViewModel
    {
        public MoonboardViewModel(INavigationService navigationService) : base(navigationService)
        {
            App.MoonboardSystem.Mode = MoonboardSystem.SystemMode.View;
        }
    }
}
