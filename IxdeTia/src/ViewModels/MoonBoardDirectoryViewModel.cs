/*
 * Backs the moon board directory screen: it filters a list of directory entries by free text,
 * restores the unfiltered list, and acts on one chosen entry. The first search stores the
 * currently shown list in a cache, and every later search filters that cache, so changing the text
 * always starts from the full list rather than from the previous result. Selecting an entry stores
 * it in SelectedMoonBoardDirectoryItem before navigating. The map and climb-here commands both
 * read that property, so they depend on a selection having been made first.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using IxdeTia.Extensions;
using IxdeTia.Pages;
using IxdeTia.Shared.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;

namespace IxdeTia.ViewModels
{
    public class MoonBoardDirectoryViewModel : BaseViewModel
    {
        private ICommand selectedMoonBoardDirectoryItemCommand;
        private ICommand showLocationCommand;
        private ICommand climbHereCommand;
        private ICommand resetDirectorySearchCommand;
        private ICommand directorySearchCommand;
        /// <summary>
        /// Holds the full list captured on the first search; it stays null until then, so a reset
        /// before any search does nothing.
        /// </summary>
        private ObservableCollection<MoonBoardDirectoryView> moonBoardDirectoryItemsCache;
        private ObservableCollection<MoonBoardDirectoryView> moonBoardDirectoryItems;
        private MoonBoardDirectoryView selectedMoonBoardDirectoryItem;
        private string directorySearch;

        public string DirectorySearch { get => directorySearch; set { directorySearch = value; RaisePropertyChanged(nameof(DirectorySearch)); } }
        public MoonBoardDirectoryView SelectedMoonBoardDirectoryItem { get => selectedMoonBoardDirectoryItem; set { selectedMoonBoardDirectoryItem = value; RaisePropertyChanged(nameof(SelectedMoonBoardDirectoryItem)); } }
        public ObservableCollection<MoonBoardDirectoryView> MoonBoardDirectoryItems { get => moonBoardDirectoryItems; set { moonBoardDirectoryItems = value; RaisePropertyChanged(nameof(MoonBoardDirectoryItems)); } }
        /// <summary>
        /// Each command is created on first read and then reused, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand ShowLocationCommand => showLocationCommand ?? (showLocationCommand = new RelayCommand(async () =>
        {
            var location = new Location(SelectedMoonBoardDirectoryItem.Latitude, SelectedMoonBoardDirectoryItem.Longitude);
            var options = new MapLaunchOptions { Name = SelectedMoonBoardDirectoryItem.Name };
            await Map.OpenAsync(location, options);
        }));
        public ICommand ResetDirectorySearchCommand => resetDirectorySearchCommand ?? (resetDirectorySearchCommand = new RelayCommand(() =>
        {
            if (moonBoardDirectoryItemsCache.IsNotNull())
            {
                MoonBoardDirectoryItems = moonBoardDirectoryItemsCache;
            }
        }));
        public ICommand DirectorySearchCommand => directorySearchCommand ?? (directorySearchCommand = new RelayCommand(() =>
        {
            if (moonBoardDirectoryItemsCache.IsNull())
            {
                moonBoardDirectoryItemsCache = MoonBoardDirectoryItems;
            }

            if (moonBoardDirectoryItemsCache.IsNull())
            {
                return;
            }

            // An empty search leaves the shown list as it is; the reset command is what brings
            // back the full list.
            if (DirectorySearch.IsNotEmpty())
            {
                // Matches name, city or country ignoring case, and a null city or country counts
                // as no match. For example, "lon" keeps an entry whose name is "London Wall" or
                // whose city is "London".
                MoonBoardDirectoryItems = moonBoardDirectoryItemsCache.Where(it => it.Name.ToLower().Contains(DirectorySearch.ToLower())
                || (it.City?.ToLower().Contains(DirectorySearch.ToLower()) ?? false)
                || (it.Country?.ToLower().Contains(DirectorySearch.ToLower()) ?? false)).ToObservableCollection();
            }
        }));
        public ICommand SelectedMoonBoardDirectoryItemCommand => selectedMoonBoardDirectoryItemCommand ?? (selectedMoonBoardDirectoryItemCommand = new RelayCommand<MoonBoardDirectoryView>(async (view) =>
        {
            // Set before navigating so the detail page finds the entry already selected.
            SelectedMoonBoardDirectoryItem = view;
            await NavigateToAsync(nameof(MoonBoardDirectoryItem));
        }));
        public ICommand ClimbHereCommand => climbHereCommand ?? (climbHereCommand = new RelayCommand(async () =>
        {
            // Saves the directory board as the user's board, then tells the logbook its selected
            // board changed so bindings refresh before going back to the page the directory was
            // opened from (AddToLogbook or, from the menu, any page).
            App.MyMoonboard.MoonBoardDirectoryId = SelectedMoonBoardDirectoryItem.Id;
            App.MyMoonboard.Name = SelectedMoonBoardDirectoryItem.Name;
            App.MyMoonboard.Update();
            App.Locator.Logbook.RaisePropertyChanged(nameof(App.Locator.Logbook.SelectedMoonBoard));
            await NavigateBackBefore(typeof(MoonBoardDirectory));
        }));

        public MoonBoardDirectoryViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
    }
}
