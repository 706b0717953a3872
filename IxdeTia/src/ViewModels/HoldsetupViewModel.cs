/*
 * Lets the user pick a hold setup, a subset of its holdsets, an optional board configuration and
 * the foothold option, then applies that choice to the shared App.MyMoonboard record.
 * HoldsetsSelectedCommand and ProcessSelectedHoldsetAsync compare the choice with what is stored,
 * render a board image through a lazily created local MoonboardSystem when no render exists, save
 * it, and call UpdateConfig to clear cached grades, filters and lists before navigating on.
 * IsNewHoldsetup reads App.MyMoonboard and oldUseFootHolds, so it must run before
 * SaveSelectedHoldsetup overwrites the stored holdsets and setup. On Android a missing render can
 * hand control to storage-permission events that resume or cancel the work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using IxdeTia.DataSources;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Moonboard;
using Xamarin.Forms;

namespace IxdeTia.ViewModels
{
    public class HoldsetupViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// The getter has a side effect: whenever the current setup has no configurations, it
        /// forces UseFootHolds to false, which writes and persists App.MyMoonboard if footholds
        /// were on, so a binding read alone can change saved settings.
        /// </summary>
        public override bool HasMoonBoardConfiguration
        {
            get
            {
                if (SelectedHoldsetup.IsNotNull() && SelectedHoldsetup.MoonBoardConfigurations.IsNotNullAndHasItems())
                {
                    return true;
                }
                else
                {
                    UseFootHolds = false;
                    return false;
                }
            }
        }

        public bool UseFootHolds
        {
            get => App.MyMoonboard.UseFootHolds;
            set
            {
                // The previous value is captured on every set, including one that changes nothing,
                // so oldUseFootHolds holds the value from just before the latest set and
                // IsNewHoldsetup compares against that.
                oldUseFootHolds = App.MyMoonboard.UseFootHolds;
                if (App.MyMoonboard.UseFootHolds != value)
                {
                    App.MyMoonboard.UseFootHolds = value;
                    App.MyMoonboard.Update();
                    RaisePropertyChanged(nameof(UseFootHolds));

                    // The moonboard view model is notified only if App.IsLoaded reports it loaded,
                    // so its ClimbMethods list reflects the new foothold setting.
                    if (App.IsLoaded<MoonboardViewModel>())
                    {
                        App.Locator.Moonboard.RaisePropertyChanged(nameof(App.Locator.Moonboard.ClimbMethods));
                    }
                }
            }
        }

        public MoonBoardConfigurationView SelectedMoonBoardConfiguration
        {
            get => selectedMoonBoardConfiguration;
            set
            {
                if (selectedMoonBoardConfiguration != value)
                {
                    selectedMoonBoardConfiguration = value;
                    RaisePropertyChanged(nameof(SelectedMoonBoardConfiguration));
                }
            }

        }

        /// <summary>
        /// Stores the selected configuration id (0 when none), persisting only when it differs,
        /// then clears cached grade lists and problem filters, reloads filter state on the
        /// moonboard view model when it is loaded, and finally resets every list held by App.
        /// </summary>
        void UpdateConfig()
        {
            // Example: selected Id 5 with stored 3 stores 5 and calls Update; a null selection
            // always takes this branch, storing 0 and calling Update even if 0 was already stored.
            if (SelectedMoonBoardConfiguration.IsNull() || App.MyMoonboard.MoonBoardConfigurationId != SelectedMoonBoardConfiguration.Id)
            {
                if (SelectedMoonBoardConfiguration.IsNotNull())
                {
                    App.MyMoonboard.MoonBoardConfigurationId = SelectedMoonBoardConfiguration.Id;
                }
                else
                {
                    App.MyMoonboard.MoonBoardConfigurationId = 0;
                }
                App.MyMoonboard.Update();
            }
            // The grade caches are cleared so grades built for the previous configuration are not
            // reused.
            GradeView.All = null;
            GradeView.VAndFontGrades = null;
            ProblemsDataSource.Instance.ResetFilters();
            if (App.IsLoaded<MoonboardViewModel>())
            {
                App.Locator.Moonboard.RaisePropertyChanged(nameof(App.Locator.Moonboard.ExcludeMyRepeats));
                App.Locator.Moonboard.LoadFilterState();
                App.ResetAllProblemObjectsToDefaults();
                App.Locator.Moonboard.AllGrades = GradeView.All;
                //Switch boards
                (App.Locator.Moonboard.NavigationService.GetPage(typeof(Pages.Moonboard)) as Pages.Moonboard)?.ReInitializeHoldsetFilters();
            }
            App.ResetAllLists();
        }

        public bool ShouldNavigateBack { get; set; }

        /// <summary>
        /// Null when no hold setup is selected, since it reads through SelectedHoldsetup.
        /// </summary>
        public List<MoonBoardConfigurationView> MoonBoardConfigurations => SelectedHoldsetup?.MoonBoardConfigurations;

        public HoldsetupView SelectedHoldsetup
        {
            get => selectedHoldsetup;
            set
            {
                // Change is detected by Description, not by reference, so a different setup with
                // the same description is ignored. A non-null setup rebuilds Holdsets with nothing
                // selected, sorted by Description, and a grey colour for blank colours; a null
                // setup leaves Holdsets as it was.
                if (selectedHoldsetup?.Description != value?.Description)
                {
                    selectedHoldsetup = value;
                    RaisePropertyChanged(nameof(SelectedHoldsetup));
                    if (selectedHoldsetup.IsNotNull())
                    {
                        Holdsets = value.Holdsets.Select(it => new Selectable
                        {
                            Id = it.Id,
                            Description = it.Description,
                            Selected = false,
                            HoldColor = it.Color.IsEmpty() ? AppSettings.MoonLightGreyColor : Color.FromHex(it.Color)
                        }).OrderBy(o => o.Description).ToList();
                    }
                    RaisePropertyChanged(nameof(MoonBoardConfigurations));
                    RaisePropertyChanged(nameof(HasMoonBoardConfiguration));
                    // The configuration is cleared because it belonged to the previous setup;
                    // SetCurrentSetup restores it afterwards.
                    SelectedMoonBoardConfiguration = null;
                }
            }
        }

        public List<Selectable> Holdsets
        {
            get => holdsets;
            set
            {
                holdsets = value;
                RaisePropertyChanged(nameof(Holdsets));
            }
        }

        public List<HoldsetupView> Holdsetups => App.Holdsetups;

        /// <summary>
        /// Each command is created on first access and cached in its field.
        /// </summary>
        public ICommand HoldsetupSelectedCommand => holdsetupSelectedCommand ??
                   (holdsetupSelectedCommand = new RelayCommand(async () =>
                   {
                       await ProcessSelectedHoldsetAsync();
                   }));

        public ICommand HoldsetToggleCommand => holdsetToggleCommand ??
                   (holdsetToggleCommand = new RelayCommand<Selectable>(it =>
                   {
                       it.Selected = !it.Selected;
                   }));

        public ICommand RefreshHoldSetupsCommand => refreshHoldSetupsCommand ??
           (refreshHoldSetupsCommand = new RelayCommand(async () =>
           {
               try
               {
                   // When offline nothing happens and no message is shown.
                   if (App.IsConnected)
                   {
                       ProgressMessage = "Refreshing hold setups...";
                       ShowProgress = true;
                       //Pull server and update holdsets and configurations
                       var isupdated = await App.Locator.API.CallGetHoldsetsAsync();
                       // After a successful refresh all selections are cleared so the user chooses
                       // again from the refreshed App.Holdsetups.
                       if (isupdated)
                       {
                           Holdsets = null;
                           SelectedHoldsetup = null;
                           SelectedMoonBoardConfiguration = null;
                           RaisePropertyChanged(nameof(Holdsetups));
                       }
                   }
               }
               finally
               {
                   // Progress is hidden whether the call returns true, false or throws.
                   ShowProgress = false;
               }
           }));
        #endregion

        #region Fields
        ICommand holdsetupSelectedCommand;
        ICommand holdsetSelectedCommand;
        ICommand refreshHoldSetupsCommand;
        ICommand holdsetToggleCommand;
        ICommand gobackCommand;
        MoonboardSystem moonboardSystem;
        HoldsetupView selectedHoldsetup;
        List<Selectable> holdsets;
        MoonBoardConfigurationView selectedMoonBoardConfiguration;
        bool oldUseFootHolds;

        /// <summary>
        /// The query is lazy, so every enumeration rereads the current Selected flags; it yields
        /// null only when Holdsets is null.
        /// </summary>
        IEnumerable<int> SelectedHoldsetIds
        {
            get
            {
                if (Holdsets.IsNull())
                {
                    return null;
                }

                return Holdsets
                    .Where(it => it.Selected)
                    .Select(it => it.Id);
            }
        }

        /// <summary>
        /// Returns true when nothing is selected, when the foothold option changed, or when the
        /// selected ids or setup differ from App.MyMoonboard. Example: stored holdsets {1,2},
        /// selection {2,1}, same setup id and footholds unchanged gives false, since SetEquals
        /// ignores order.
        /// </summary>
        bool IsNewHoldsetup()
        {
            if (SelectedHoldsetIds.IsNotNull() && SelectedHoldsetIds.Count() > 0)
            {
                //If Use Footholds setting has changed, then consider it a new setup
                if (App.MyMoonboard.UseFootHolds != oldUseFootHolds)
                {
                    return true;
                }
                var currentHoldset = new HashSet<int>(App.MyMoonboard.Holdsets.Select(it => it.Id));
                //If holdset or holdsetup is different, then consider it a new holdsetup
                if (currentHoldset.SetEquals(SelectedHoldsetIds) && App.MyMoonboard.Holdsetup?.Id == SelectedHoldsetup.Id)
                {
                    return false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Once storage access is granted the processing is retried, then this handler removes
        /// itself so it fires only once.
        /// </summary>
        async void App_OnAndroidAuthorisedStorage(object sender, EventArgs e)
        {
            await ProcessSelectedHoldsetAsync();
            App.OnAndroidAuthorisedStorage -= App_OnAndroidAuthorisedStorage;
        }

        /// <summary>
        /// On refusal the progress indicator left visible by ProcessSelectedHoldsetAsync is hidden
        /// and this handler removes itself.
        /// </summary>
        void App_OnAndroidNotAuthorisedStorage(object sender, EventArgs e)
        {
            ShowProgress = false;
            App.OnAndroidNotAuthorisedStorage -= App_OnAndroidNotAuthorisedStorage;
        }

        //If MoonBoardConfigurations Count > 0 then user must select one
        bool IsValidConfig => SelectedHoldsetup.MoonBoardConfigurations.IsNull() || SelectedHoldsetup.MoonBoardConfigurations.Count == 0 || SelectedMoonBoardConfiguration.IsNotNull();

        /// <summary>
        /// Builds a unique image id from the setup and the chosen holdsets and asks the platform
        /// IMoonBoardUtilities service whether that render exists. Needs SelectedHoldsetup and
        /// Holdsets to be non-null, which callers check first.
        /// </summary>
        bool DoesMoonBoardRenderExist
        {
            get
            {
                var selectedholdsets = SelectedHoldsetup.Holdsets.Where(it => SelectedHoldsetIds.Contains(it.Id));
                var unqid = AppSettings.HoldsetpViewToUniqueImageId(SelectedHoldsetup, selectedholdsets);
                return DependencyService.Get<IMoonBoardUtilities>().RenderExists(unqid);
            }
        }

        /// <summary>
        /// Created on first access and shared by later reads; this instance is separate from
        /// App.MoonboardSystem and is subscribed to HoldsHaveRendered exactly once.
        /// </summary>
        public MoonboardSystem MoonboardSystem
        {
            get
            {
                if (moonboardSystem == null)
                {
                    moonboardSystem = new MoonboardSystem();
                    moonboardSystem.HoldsHaveRendered += MoonboardSystem_HoldsHaveRendered;
                }
                return moonboardSystem;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Nothing happens unless at least one holdset is selected. When the render is missing or
        /// the choice is new, the board is rebuilt and either applied or sent to the preview page;
        /// otherwise only the configuration is reapplied. newholdsetup is computed first, before
        /// anything is saved.
        /// </summary>
        public ICommand HoldsetsSelectedCommand => holdsetSelectedCommand ?? (holdsetSelectedCommand = new RelayCommand(async () =>
        {
            var newholdsetup = IsNewHoldsetup();

            if (Holdsets.IsNotNull())
            {
                var isselected = Holdsets.Any(it => it.Selected);
                if (isselected)
                {
                    var renderExists = DoesMoonBoardRenderExist;
                    if (!renderExists || newholdsetup)
                    {
                        // A setup that has configurations requires one to be chosen; otherwise the
                        // alert is shown and nothing changes.
                        if (IsValidConfig)
                        {
                            ProgressMessage = "Setting MoonBoard...";
                            ShowProgress = true;
                            await System.Threading.Tasks.Task.Delay(300);
                            try
                            {
                                var locations = App.Workunit.HoldsetRepository.GetlocationsForHoldsets(SelectedHoldsetup.HoldLayoutId, SelectedHoldsetIds);

                                // Without a render the local Model-mode system also loads the
                                // setup, as the preview page needs it; the app-wide system always
                                // gets the new locations but reloads only when problems data has
                                // loaded.
                                if (!renderExists)
                                {
                                    MoonboardSystem.Locations = new Locations(locations);
                                    MoonboardSystem.LoadSetup();
                                }

                                //MoonboardSystem is currently a dependancy injection accesses as a singleton
                                App.MoonboardSystem.Locations = new Locations(locations);

                                //Load the configuration for the currently selected holdset config
                                //but only if problems data is avaialble
                                if (ProblemsDataSource.Instance.DataHasLoaded)
                                {
                                    App.MoonboardSystem.LoadSetup();
                                }

                                // Saving comes before UpdateConfig so its resets and reloads run
                                // with the new holdsets already stored on App.MyMoonboard.
                                if (renderExists)
                                {
                                    SaveSelectedHoldsetup();
                                    UpdateConfig();
                                    if (ProblemsDataSource.Instance.DataHasLoaded)
                                    {
                                        App.MoonboardSystem.BeginReloadMoonBoardBackdrop();
                                        //Update the display of the MoonBoard background
                                        RaisePropertyChanged(nameof(SelectedHoldsetup));
                                    }
                                    NavigateBack();
                                }
                                else
                                {
                                    // Progress is left visible while moving to the preview page.
                                    await NavigateToAsync("HoldSetupPreview");
                                }
                            }
                            catch
                            {
                                // Any failure is swallowed: progress is hidden and no message is
                                // shown.
                                ShowProgress = false;
                            }
                        }
                        else
                        {
                            ShowMessage(String.Format(TextResources.HoldsetupVMAlertConfiguration, SelectedHoldsetup.Description), null);
                        }
                    }
                    else if (!newholdsetup)
                    {
                        // Here a render exists and the choice matches what is stored, so only the
                        // configuration is reapplied before leaving the page.
                        if (IsValidConfig)
                        {
                            UpdateConfig();
                            if (App.IsLoaded<MoonboardViewModel>())
                            {
                                NavigateBack();
                            }
                            else
                            {
                                await SetupcompleteAuthAsync();
                            }
                        }
                        else
                        {
                            ShowMessage(String.Format(TextResources.HoldsetupVMAlertConfiguration, SelectedHoldsetup.Description), null);
                        }
                    }
                }
            }
        }));

        /// <summary>
        /// Runs only when at least one holdset is selected. The generated HoldsetupView carries
        /// only the setup id and the selected holdset ids in ascending order.
        /// </summary>
        async Task ProcessSelectedHoldsetAsync()
        {
            if (Holdsets.IsNotNull() && Holdsets.Any() && SelectedHoldsetIds.IsNotNull() && SelectedHoldsetIds.Count() > 0)
            {
                ProgressMessage = "Applying...";
                ShowProgress = true;
                await System.Threading.Tasks.Task.Delay(300);
                var newholdsetup = IsNewHoldsetup();
                var renderExists = DoesMoonBoardRenderExist;
                if (newholdsetup || !renderExists)
                {
                    //If no render file then OS request for saving render.  Exits if user does not allow
                    var holdsetDisplay = new HoldsetupView
                    {
                        Id = SelectedHoldsetup.Id,
                        Holdsets = Holdsets.Where(it => it.Selected).OrderBy(o => o.Id).Select(it => new HoldsetView { Id = it.Id }).ToList()
                    };
                    MoonboardSystem.GenerateMoonBoardImage(holdsetDisplay);
                    //The above code is async.  Rendering will take as long as dialog user interaction takes
                    //If Rendering is saved, the code will continue execution if not will exit
                    if (MoonboardSystem.HasGeneratedMoonBoard)
                    {
                        SaveSelectedHoldsetup();
                    }
                    else
                    {
                        if (Device.RuntimePlatform == "Android")
                        {
                            //Android may require authorisation to access files
                            //Set a listener to handle the response
                            App.OnAndroidAuthorisedStorage += App_OnAndroidAuthorisedStorage;
                            App.OnAndroidNotAuthorisedStorage += App_OnAndroidNotAuthorisedStorage;
                            // Returns with progress still visible; one of the two storage handlers
                            // later retries or hides it.
                            return;
                        }
                    }
                }
                // Reached on every path that does not return early, including when the render
                // existed and nothing changed.
                UpdateConfig();
                if (newholdsetup || !renderExists)
                {
                    if (ProblemsDataSource.Instance.DataHasLoaded)
                    {
                        App.MoonboardSystem.BeginReloadMoonBoardBackdrop();
                        //Update the display of the MoonBoard background
                        RaisePropertyChanged(nameof(SelectedHoldsetup));
                    }
                }
                ShowProgress = false;
                await SetupcompleteAuthAsync();
            }
        }


        /// <summary>
        /// On first completion marks setup as performed and enables notifications. With
        /// ShouldNavigateBack set it returns to the Moonboard page; otherwise it sets the upgrade
        /// and login flags, each saved only when it was false, and navigates forward to the
        /// Moonboard page.
        /// </summary>
        async System.Threading.Tasks.Task SetupcompleteAuthAsync()
        {
            if (!App.Settings.HasPerformedSetup)
            {
                App.Settings.HasPerformedSetup = true;
                App.Settings.AllowNotifications = true;
                App.Settings.Update();
            }
            if (ShouldNavigateBack)
            {
                await NavigateBackTo(typeof(Pages.Moonboard));
            }
            else
            {
                if (!App.Settings.HasUpgraded)
                {
                    App.Settings.HasUpgraded = true;
                    App.Settings.Update();
                }
                if (!App.Settings.HasLoggedIn)
                {
                    App.Settings.HasLoggedIn = true;
                    App.Settings.Update();
                }
                await NavigateToAsync(nameof(Pages.Moonboard));
            }
        }

        /// <summary>
        /// Empty handler; it is attached once in the MoonboardSystem getter.
        /// </summary>
        void MoonboardSystem_HoldsHaveRendered(object sender, EventArgs e)
        {

        }

        #endregion

        #region Constructor

        public HoldsetupViewModel(INavigationService navigationService) : base(navigationService)
        {
            // Reading MoonboardSystem here creates it, so the mode is set before any rendering.
            MoonboardSystem.Mode = MoonboardSystem.SystemMode.Model;
            SetCurrentSetup();
        }

        /// <summary>
        /// Assigning SelectedHoldsetup rebuilds Holdsets and clears the configuration, so the
        /// configuration and the selected flags are restored after it. A stored configuration id of
        /// 0 or less means none; stored holdset ids missing from the list are skipped.
        /// </summary>
        void SetCurrentSetup()
        {
            if (App.MyMoonboard.Holdsetup.IsNotNull())
            {
                SelectedHoldsetup = App.MyMoonboard.Holdsetup;
                if (App.MyMoonboard.MoonBoardConfigurationId > 0)
                {
                    var selConfig = App.Workunit.MyMoonboardRepository.GetConfiguration(App.MyMoonboard.MoonBoardConfigurationId);
                    if (selConfig.IsNotNull())
                    {
                        SelectedMoonBoardConfiguration = new MoonBoardConfigurationView { Id = selConfig.Id, Description = selConfig.Description };
                    }
                }

                App.MyMoonboard.Holdsets.ForEach(it =>
                {
                    var item = Holdsets.FirstOrDefault(hs => hs.Id == it.Id);
                    if (item.IsNotNull())
                    {
                        item.Selected = true;
                    }
                });
            }
        }

        /// <summary>
        /// Writes the selected ids against this board and stores the setup, so it must follow any
        /// IsNewHoldsetup check that compares against the previous values.
        /// </summary>
        void SaveSelectedHoldsetup()
        {
            App.Workunit.MyMoonboardRepository.AddHoldsets(SelectedHoldsetIds, App.MyMoonboard.Id);
            App.MyMoonboard.Holdsetup = SelectedHoldsetup;
            App.MyMoonboard.Update();
        }

        #endregion

        public override ICommand GobackCommand => gobackCommand ?? (gobackCommand =
                    new RelayCommand(() =>
                    {
                        // Back is allowed from the hold setup page only after setup has been
                        // performed, and always from the preview page; on any other page the
                        // command does nothing.
                        if (NavigationService.CurrentPageKey == "Holdsetup" && App.Settings.HasPerformedSetup)
                        {
                            NavigateBack();
                        }
                        else if (NavigationService.CurrentPageKey == "HoldSetupPreview")
                        {
                            NavigateBack();
                        }
                    }));
    }
}
