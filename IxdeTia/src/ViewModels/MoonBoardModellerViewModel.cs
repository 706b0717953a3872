/*
 * Lists the holds of the user's current moon board setup grouped by holdset, lets the user narrow
 * the list to one hold number, and lights a hold on the board when it is tapped while connected.
 * Holds is filled on construction from the repository, using the holdset ids and hold layout of
 * App.MyMoonboard. A query replaces Holds with a single group, so later queries only search that
 * group until reset reloads the full setup.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using IxdeTia.CollectionGroups;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.Moonboard;
using IxdeTia.Shared.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace IxdeTia.ViewModels
{
    public class MoonBoardModellerViewModel : BaseViewModel
    {
        private string selectedHold;
        private ICommand queryHoldsCommand;
        private ICommand resetCommand;
        private ICommand holdSelectedCommand;
        private ObservableCollection<MoveView> moves = new ObservableCollection<MoveView>();
        private ViewGroup<LocationView> holds;

        /// <summary>
        /// Created on first read so the constructor can fill it.
        /// </summary>
        public ViewGroup<LocationView> Holds { get => holds.IsNull() ? holds = new ViewGroup<LocationView>() : holds; }

        public MoonBoardModellerViewModel(INavigationService navigationService) : base(navigationService)
        {
            GetCurrentSetupHolds();
        }

        private void MoonboardSystem_DidSelectHold(object sender, Location e)
        {
            ShowMessage(e.Name);
        }

        public string SelectedHold
        {
            get => selectedHold;
            set
            {
                if (selectedHold != value)
                {
                    selectedHold = value;
                    RaisePropertyChanged(nameof(SelectedHold));
                }
            }
        }

        public ICommand QueryHoldsCommand => queryHoldsCommand ?? (queryHoldsCommand = new RelayCommand(() =>
        {
            if (SelectedHold.IsNotEmpty())
            {
                // Picks the first group, in holdset grouping order, that holds a hold whose number
                // matches ignoring case, such as "a5" for "A5".
                var found = Holds.FirstOrDefault(it => it.FirstOrDefault(l => l.HoldNumber.ToLower() == SelectedHold.ToLower()) != null);

                if (found.IsNotNull())
                {
                    Holds.Clear();
                    // Rebuilds the group with only the matching holds, expanded, and keeps the
                    // holdset name as its heading.
                    found = new ExpandableCollection<LocationView>(found.Where(it => it.HoldNumber.ToLower() == SelectedHold.ToLower())) { GroupName = found.GroupName, IsExpanded = true };
                    Holds.Add(found);
                }
                else
                    ShowMessage(string.Format(TextResources.MessageHoldNotFound, SelectedHold));
            }
        }));

        public ICommand HoldSelectedCommand => holdSelectedCommand ?? (holdSelectedCommand = new RelayCommand<LocationView>((view) =>
        {
            if (App.Locator.Moonboard.BluetoothConnected)
            {
                var location = App.MoonboardSystem.Locations.FirstOrDefault(it => it.Number == view.HoldNumber);
                // Sends the hold's LED index prefixed with P; nothing is sent when the board is
                // not connected.
                App.Locator.Moonboard.SendMove($"P{location.Led.Index}");
            }
        }));

        public void GetCurrentSetupHolds()
        {
            Holds.Clear();
            var ids = App.MyMoonboard.Holdsets.Select(it => it.Id);
            var locations = App.Workunit.HoldsetRepository.GetlocationsForHoldsets(App.MyMoonboard.Holdsetup.HoldLayoutId, ids);
            GetHoldsFromView(locations);
        }

        private void GetHoldsFromView(System.Collections.Generic.List<LocationView> locations)
        {
            Holds.Clear();

            locations.GroupBy(g => g.Holdset).ForEach(grp =>
            {
                // Each group is one holdset, headed by the holdset key as text.
                var group = new ExpandableCollection<LocationView>(grp) { GroupName = grp.Key.ToString() };
                Holds.Add(group);
            });
        }

        public ICommand ResetCommand => resetCommand ?? (resetCommand = new RelayCommand<string>((it) =>
        {
            // Ignores the string parameter and reloads every hold of the current setup.
            GetCurrentSetupHolds();
        }));

        public override void Cleanup()
        {
            ShowOptionPanel = false;
        }
    }
}
