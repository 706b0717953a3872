/*
 * Base page for side menus: subclasses fill groups of menu items in CreateMenu, which runs once,
 * on the first read of MenuGroups. Each item binds its ItemCommand by property name against
 * MenuBindingContext, so that context must be set before the menu is first read.
 * MenuItemSelectedCommand closes the master pane and then runs the chosen item's command, and
 * UpdateProfileMenu relabels the first item of the ACCOUNT group.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using Xamarin.Forms;

namespace IxdeTia.Pages.MasterMenus
{
    public class MasterMenuBase : ContentPage
    {
        private ObservableCollection<ExpandableCollection<Masters.MenuItem>> menuGroups;
        private ICommand menuItemSelectedCommand;

        public ObservableCollection<ExpandableCollection<Masters.MenuItem>> MenuGroups
        {
            get
            {
                // The list is assigned before CreateMenu runs, so any read of MenuGroups inside
                // CreateMenu gets the new list instead of starting another build.
                if (menuGroups.IsNull())
                {
                    menuGroups = new ObservableCollection<ExpandableCollection<Masters.MenuItem>>();

                    CreateMenu();
                }

                return menuGroups;
            }
        }

        public object MenuBindingContext
        {
            get;
            set;
        }

        protected virtual void CreateMenu()
        {
        }

        public ICommand MenuItemSelectedCommand =>
            menuItemSelectedCommand ?? (menuItemSelectedCommand = new RelayCommand<Masters.MenuItem>(async it =>
            {
                if (it.IsNotNull() && it.ItemCommand.IsNotNull() && it.ItemCommand.CanExecute(it.CommandParameter))
                {
                    App.Master.IsPresented = false;

                    // On Android the command waits 250 ms after the pane is told to close before
                    // it runs.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        await Task.Delay(TimeSpan.FromMilliseconds(250));
                    }

                    it.ItemCommand.Execute(it.CommandParameter);
                }
            }));

        protected Masters.MenuItem GetMenuItem(string text, string icon, string commandText, string commandParam = null)
        {
            Masters.MenuItem menuItem = new Masters.MenuItem
            {
                Text = text,
                Icon = icon,
                BindingContext = MenuBindingContext
            };

            if (commandText.IsNotNull())
            {
                // The binding is OneWay on the property path named by commandText and resolves
                // against MenuBindingContext; a null or empty commandParam leaves CommandParameter
                // unset.
                menuItem.SetBinding(Masters.MenuItem.ItemCommandProperty, new Binding(commandText, BindingMode.OneWay));

                if (commandParam.IsNotEmpty())
                {
                    menuItem.CommandParameter = commandParam;
                }
            }

            return menuItem;
        }

        public void UpdateProfileMenu()
        {
            if (MenuGroups.IsNotNull())
            {
                var profileGroup = MenuGroups.FirstOrDefault(it => it.GroupName == "ACCOUNT");

                if (profileGroup.IsNotNull())
                {
                    var profileItem = profileGroup.FirstOrDefault();

                    if (profileItem.IsNotNull())
                    {
                        profileItem.Text = App.Settings.HasLoggedIn ? "PROFILE - " + App.Climber.Nickname?.ToUpper() : "PROFILE";

                        // Removing and re-adding the group raises collection change notifications,
                        // so bound views show the new text; the group ends up last in MenuGroups.
                        MenuGroups.Remove(profileGroup);
                        MenuGroups.Add(profileGroup);
                    }
                }
            }
        }
    }
}
