/*
 * Builds the side menu for the board section as seven named, expandable groups, in the order they
 * are added to MenuGroups. Each item pairs a caption and an icon with a command name and an
 * optional parameter. The constructor makes the page its own BindingContext, which exposes values
 * such as AppVersion, and sets MenuBindingContext to App.Locator.Moonboard. CreateMenu overrides
 * MasterMenuBase and only fills MenuGroups.
 */
using IxdeTia.Masters;
using IxdeTia.UI;
using Microsoft.AppCenter.Analytics;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using IxdeTia.Helpers;

namespace IxdeTia.Pages.MasterMenus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoonBoardMenu : MasterMenuBase
    {
        /// <summary>
        /// Recomputed on each read: if CurrentAppVersion were 5.2, this would return "Version:
        /// 5.2".
        /// </summary>
        public string AppVersion { get { return $"Version: {AppSettings.CurrentAppVersion}"; } }

        protected override void CreateMenu()
        {

            // One variable is reused for every group. Each instance is added to MenuGroups before
            // the variable is reassigned, so the order of these blocks is the order the groups
            // appear in.
            var group = new ExpandableCollection<Masters.MenuItem>
            {
                GroupName = "MOONBOARD"
            };

           
            // Most items in this group share MoonbuttonCommand. The last argument tells the items
            // apart, so it must stay unique within that command.
            group.Add(GetMenuItem("MOONBOARD MASTERS 2019 OPEN QUALIFIERS", "first.png", "MoonbuttonCommand", "MBMasters"));
            group.Add(GetMenuItem("ASSESSMENT", "assessment.png", "MoonbuttonCommand", "Assessment"));
            group.Add(GetMenuItem("NEW PROBLEM", "addo.png", "MoonbuttonCommand", "CreateProblem"));
            group.Add(GetMenuItem("MY PROBLEMS", "climbo.png", "MoonbuttonCommand", "ProblemManager"));
            group.Add(GetMenuItem("ADD BETA VIDEO", "videoo.png", "MoonbuttonCommand", "AddBetaVideo"));
            group.Add(GetMenuItem("TIMERS", "timero.png", "MoonbuttonCommand", "Timers"));
            group.Add(GetMenuItem("USERS", "userso.png", "MoonbuttonCommand", "Contacts"));
            // The directory is the one item here with its own command rather than
            // MoonbuttonCommand.
            group.Add(GetMenuItem("DIRECTORY", "directoryo.png", "LoadDirectoryCommand", "MoonBoardDirectory"));


            MenuGroups.Add(group);

            group = new ExpandableCollection<Masters.MenuItem>
            {
                GroupName = "LOGBOOK"
            };

            group.Add(GetMenuItem("VIEW", "logbooko.png", "SlideOptionPanelCommand", "ViewLogbook"));
            group.Add(GetMenuItem("ADD PROBLEM", "addo.png", "SlideOptionPanelCommand", "AddToLogbook"));
            group.Add(GetMenuItem("RANKING", "rankingo.png", "MoonbuttonCommand", "Ranking"));


            MenuGroups.Add(group);


            group = new ExpandableCollection<Masters.MenuItem>
            {
                GroupName = "MY LISTS"
            };

            group.Add(GetMenuItem("VIEW", "listo.png", "SlideOptionPanelCommand", "MyLists"));
            // A null parameter means the command receives nothing to tell it which item invoked
            // it.
            group.Add(GetMenuItem("ADD PROBLEM", "addo.png", "AddToMyListCommand", null));
            group.Add(GetMenuItem("SHARED LISTS", "sharelisto.png", "MoonbuttonCommand", "SharedItems"));

            MenuGroups.Add(group);


            group = new ExpandableCollection<Masters.MenuItem>
            {
                GroupName = "SHARING"
            };

            // Both sharing items use ShareCommand, so only the parameter separates them: null here
            // and "Link" on the next item.
            group.Add(GetMenuItem("SHARE...", "shareo.png", "ShareCommand", null));
            group.Add(GetMenuItem("SHARE LINK", "sharelinko.png", "ShareCommand", "Link"));


            MenuGroups.Add(group);
          


            group = new ExpandableCollection<Masters.MenuItem>
            {
                GroupName = "SETTINGS"
            };

            group.Add(GetMenuItem("MOONBOARD LAYOUT", "climbo.png", "MoonbuttonCommand", "Holdsetup"));
            group.Add(GetMenuItem("HOLD POSITIONS", "holdso.png", "MoonbuttonCommand", "MoonBoardModeller"));
            group.Add(GetMenuItem("GENERAL", "settingso.png", "MoonbuttonCommand", "MyMoonboard"));

            MenuGroups.Add(group);


            group = new ExpandableCollection<Masters.MenuItem>
            {
                GroupName = "LINKS"
            };

            // For OpenUrlCommand, the parameter is the address taken from TextResources rather
            // than an item key.
            group.Add(GetMenuItem("SHOP IXDETIA", "first.png", "OpenUrlCommand", TextResources.HomeMoonWebsite));
            group.Add(GetMenuItem("BUILD A MOONBOARD", "buildo.png", "OpenUrlCommand", TextResources.HomeBuildMoonBoardUrl));

            MenuGroups.Add(group);


            group = new ExpandableCollection<Masters.MenuItem>
            {
                GroupName = "ACCOUNT"
            };

            // The caption is fixed when the menu is built, so a later nickname change shows only
            // after CreateMenu runs again. A null Nickname gives "PROFILE - " with nothing after
            // it.
            group.Add(GetMenuItem(App.Settings.HasLoggedIn ? $"PROFILE - {App.Climber.Nickname?.ToUpper()}" : "PROFILE", "usero.png", "UserProfileCommand", null));
            group.Add(GetMenuItem("LOG OUT", "logouto.png", "SignoutCommand", null));

            MenuGroups.Add(group);
        }

        public MoonBoardMenu()
        {
            // The page binds to itself so the XAML can reach AppVersion. Menu commands go through
            // MenuBindingContext instead.
            BindingContext = this;
            MenuBindingContext = App.Locator.Moonboard;

            // Both contexts are assigned before InitializeComponent, so the bindings created from
            // the XAML can find them.
            InitializeComponent();
        }
    }
}
