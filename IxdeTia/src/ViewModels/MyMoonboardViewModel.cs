/*
 * Backs the board and app settings screen. Each property reads and writes either App.MyMoonboard
 * for per-board options or App.Settings for app-wide ones. Most setters act only when the value
 * differs, persist with Update and raise the change. UseVGrade also rebuilds the grade lists and
 * resets problem filters on a background task. AllowNotifications registers or unregisters push
 * notifications. ResetProblemCacheCommand wipes the local problems and moves and downloads them
 * again.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using IxdeTia.Data.Entities;
using IxdeTia.DataSources;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Shared;
using IxdeTia.Shared.Extensions;
using Xamarin.Forms;
using Xamarin.Essentials;


namespace IxdeTia.ViewModels
{
    public class MyMoonboardViewModel:BaseViewModel
    {

        /// <summary>
        /// Gets or sets a value indicating whether use V grade.
        /// </summary>
        /// <value><c>true</c> if use V grade; otherwise, <c>false</c>.</value>
        public bool UseVGrade
        {
            get
            {
                return App.MyMoonboard.UseVGrade;
            }
            set
            {
                // The new value is stored at once. Saving and rebuilding run later on a separate
                // task, and the change is raised right after that task is started, not when it
                // finishes.
                if (App.MyMoonboard.UseVGrade != value)
                {
                    App.MyMoonboard.UseVGrade = value;

                    // The task is neither stored nor awaited, so any exception it throws stays
                    // inside it; the finally still hides the progress indicator.
                    Task.Factory.StartNew(() =>
                    {

                        try
                        {

                            ProgressMessage = "Applying settings...";

                            ShowProgress = true;

                            App.MyMoonboard.Update();

                            // Both static grade caches are nulled before GradeView.All is read for
                            // the Moonboard view model, which receives whatever GradeView.All
                            // yields after the reset.
                            GradeView.All = null;
                            GradeView.VAndFontGrades = null;

                            App.Locator.Moonboard.AllGrades = GradeView.All;

                            // Filters are reset and reloaded only when problem data has loaded, so
                            // an empty data source is left alone.
                            if (ProblemsDataSource.Instance.DataHasLoaded)
                            {
                                ProblemsDataSource.Instance.ResetFilters();
                                App.Locator.Moonboard.LoadFilterState();
                                App.ResetAllProblemObjectsToDefaults();
                            }

                            if (App.IsLoaded<ProblemManagerViewModel>())
                            {
                                // Clearing MyProblems is sent to the main thread because this code
                                // runs on the background task, and only when the problem manager
                                // view model is loaded.
                                Device.BeginInvokeOnMainThread(() => App.Locator.ProblemManager.MyProblems.Clear());
                            }

                        }
                        finally
                        {
                            ShowProgress = false;
                        }
                    });

                    RaisePropertyChanged("UseVGrade");
                }
            }

        }

        /// <summary>
        /// Gets or sets the service timeout.
        /// </summary>
        /// <value>The service timeout.</value>
        public int ServiceTimeout
        {
            get
            {
                return App.Settings.ServiceTimeout;
            }
            set
            {
                // Saves the settings row only on an actual change. The unit of the value is
                // whatever App.Settings uses.
                if (App.Settings.ServiceTimeout != value)
                {
                    App.Settings.ServiceTimeout = value;
                    App.Settings.Update();

                    RaisePropertyChanged("ServiceTimeout");
                }
            }

        }


        /// <summary>
        /// Gets or sets the bluetooth timeout.
        /// </summary>
        /// <value>The bluetooth timeout.</value>
        public int BluetoothTimeout
        {
            get
            {
                return App.Settings.BluetoothTimeout;
            }
            set
            {
                if (App.Settings.BluetoothTimeout != value)
                {
                    App.Settings.BluetoothTimeout = value;
                    App.Settings.Update();

                    RaisePropertyChanged("BluetoothTimeout");
                }
            }

        }


        /// <summary>
        /// Gets or sets a value indicating whether this instance led Is hollow.
        /// </summary>
        /// <value><c>true</c> if led is hollow; otherwise, <c>false</c>.</value>
        public bool LedIsHollow
        {
            get
            {
                return App.MyMoonboard.LedIsHollow;
            }
            set
            {
                // Per-board setting, so it is saved on App.MyMoonboard rather than App.Settings.
                if (App.MyMoonboard.LedIsHollow != value)
                {
                    App.MyMoonboard.LedIsHollow = value;

                    App.MyMoonboard.Update();

                    RaisePropertyChanged("LedIsHollow");
                }
            }

        }


        /// <summary>
        /// Gets or sets a value indicating whether swiping on the MoonBoard triggers a light command.
        /// </summary>
        /// <value><c>true</c> if allow swipes; otherwise, <c>false</c>.</value>
        public bool LightOnSwipe
        {
            get
            {
                return App.Settings.LightOnSwipe;
            }
            set
            {
                if (App.Settings.LightOnSwipe != value)
                {
                    App.Settings.LightOnSwipe = value;

                    App.Settings.Update();

                    RaisePropertyChanged("LightOnSwipe");
                }
            }

        }

        /// <summary>
        /// Gets or sets a value indicating whether imperial measurement is used.
        /// </summary>
        /// <value><c>true</c> if imperial; otherwise, <c>false</c>.</value>
        public bool Measurement
        {
            get
            {
                // Blocks on the async read. Only a stored value of exactly "Imperial" gives true;
                // "Metric" or any other value reads as false.
                return AppSettings.GetUserMeasurementAsync().GetAwaiter().GetResult() == "Imperial";
            }
            set
            {
                // Blocks on the async write, then raises the change, with no check whether the
                // value differed.
                AppSettings.SetUserMeasurementAsync(value ? "Imperial" : "Metric").GetAwaiter().GetResult();

                RaisePropertyChanged("Measurement");
            }

        }


        /// <summary>
        /// Gets or sets a value indicating whether allow notifications.
        /// </summary>
        /// <value><c>true</c> if allow notifications; otherwise, <c>false</c>.</value>
        public bool AllowNotifications
        {
            get
            {
                return App.Settings.AllowNotifications;
            }
            set
            {
                if (App.Settings.AllowNotifications != value)
                {
                    // The setting is saved before registration is requested. ShowProgress is set
                    // and cleared within this same synchronous call.
                    try
                    {
                        ShowProgress = true;
                        App.Settings.AllowNotifications = value;

                        App.Settings.Update();

                        // Registration is queued to the main thread, so it may run after the
                        // progress flag is already cleared.
                        RegisterPushNotifications(value);
                    }
                    finally
                    {
                        ShowProgress = false;
                    }

                    RaisePropertyChanged("AllowNotifications");
                }
            }

        }

        private void RegisterPushNotifications(bool register)
        {
            // Connectivity is checked inside the queued delegate. When offline, the new setting
            // stays saved, but nothing is registered or unregistered.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (App.IsConnected)
                {
                    if (register)
                    {
                        App.RaiseRegisterForPushNotifications();
                    }
                    else
                    {
                        App.RaiseUnRegisterForPushNotifications();
                    }
                }
                else
                {
                    ShowNoConnectionMessage();
                }
            });
        }

        public ICommand ResetProblemCacheCommand
        {
            get
            {
                return resetProblemCacheCommand ?? (resetProblemCacheCommand = new RelayCommand(() =>
                {
                    // Requires a past sign-in; otherwise only a message is shown and nothing is
                    // deleted.
                    if (App.Settings.HasLoggedIn)
                    {
                    ShowConfirmation(TextResources.ConfirmResetProblemCache, async confirm =>
                    {
                        if (confirm)
                        {
                                try
                                {
                                    // Connectivity is checked after confirmation. The offline path
                                    // still runs the finally below.
                                    if (App.IsConnected)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            ProgressMessage = "Resetting problem cache...";
                                            ShowProgress = true;
                                        });

                                        // Problems and moves are deleted together, then the three
                                        // problem sync markers are cleared and LastProblemId is
                                        // set to 0. All of this is saved before
                                        // GetProblemsAsync(true) is called.
                                        App.Workunit.ProblemRepository.DeleteAll();
                                        App.Workunit.MoveRepository.DeleteAll();

                                        App.Settings.ProblemsLastInserted = null;
                                        App.Settings.ProblemsLastUpdated = null;
                                        App.Settings.ProblemsLastDeleted = null;
                                        App.Settings.LastProblemId = 0;
                                        App.Settings.Update();

                                        // ConfigureAwait(false) means the rest may run off the UI
                                        // thread, so the UI updates that follow go through
                                        // BeginInvokeOnMainThread.
                                        await App.Locator.API.GetProblemsAsync(true).ConfigureAwait(false);

                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            // The Moonboard view model's cached problem list is
                                            // cleared only if that view model is loaded.
                                            if (App.IsLoaded<MoonboardViewModel>())
                                            {
                                                App.Locator.Moonboard.CurrentProblemList.Clear();
                                            }

                                            ShowMessage(TextResources.MessageResetProblemCacheComplete);
                                        });
                                    }
                                    else
                                    {
                                        ShowNoConnectionMessage();
                                    }
                                }
                                finally
                                {
                                    // Hides the progress indicator on the main thread on every
                                    // path: success, offline and failure.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        ShowProgress = false;
                                    });
                                }


                        }
                    });
                    }
                    else
                    {
                        ShowMessage(TextResources.MessageResetCacheMustbeSignedIn);
                    }

                }));
            }
        }

        private ICommand resetProblemCacheCommand;


        public MyMoonboardViewModel(INavigationService navigationService)
            :base(navigationService)
        {
        }
    }
}
