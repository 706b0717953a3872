/*
 * Builds the home page's side menu as one LINKS group, where each item binds to the home view
 * model's OpenUrlCommand and carries its URL as the parameter.
 */
using IxdeTia.Masters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxdeTia.Helpers;
using IxdeTia.UI;
using GalaSoft.MvvmLight.Command;
using IxdeTia.Extensions;

namespace IxdeTia.Pages.MasterMenus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeMenu : MasterMenuBase
    {
        protected override void CreateMenu()
        {
            var homeGroup = new ExpandableCollection<Masters.MenuItem>
            {
                GroupName = "LINKS"
            };

            homeGroup.Add(GetMenuItem("SHOP IXDETIA", "first.png", "OpenUrlCommand", TextResources.HomeMoonWebsite));
            homeGroup.Add(GetMenuItem("BUILD A MOONBOARD", "buildo.png", "OpenUrlCommand", TextResources.HomeBuildMoonBoardUrl));

            MenuGroups.Add(homeGroup);
        }

        public HomeMenu()
        {
            this.BindingContext = this;
            // This is set before InitializeComponent because GetMenuItem gives every item
            // MenuBindingContext as its binding context, and the menu may be built on the first
            // read of MenuGroups.
            this.MenuBindingContext = App.Locator.Home;

            InitializeComponent();
        }
    }
}
