/*
 * Holds the app's shared state behind static properties and builds the first screen. Settings, the
 * user's board, the climber and the hold setups are read from the Workunit repositories on first
 * use and cached as view objects; missing Settings, board or climber rows are inserted with
 * defaults. The constructor registers every page key with the navigation service and registers
 * services in SimpleIoc. It then picks the start page from the stored login, terms and splash
 * flags and wraps it in a master-detail shell through Initialize. Background work runs in two
 * loops: a system-settings poll started on start and resume and cancelled on sleep, and a
 * self-rescheduling REST poll started by PollRestApi.
 */
namespace IxdeTia
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;

	using AlphaChiTech.VirtualizingCollection;
	using GalaSoft.MvvmLight;
	using GalaSoft.MvvmLight.Ioc;
	using GalaSoft.MvvmLight.Views;
	using IxdeTia.Extensions;
	using IxdeTia.Helpers;
	using IxdeTia.Pages;
	using IxdeTia.Pages.MasterMenus;
	using IxdeTia.ViewModels;
	using Syncfusion.Licensing;
	using Xamarin.Essentials;
	using Xamarin.Forms;
	using Device = Xamarin.Forms.Device;

	public partial class App : Application
	{
		/// <summary>
		/// The navigation stack that Initialize places in the master-detail shell as its Detail
		/// page.
		/// </summary>
		static NavigationPage navigationPage;
		static IxdeTia.Moonboard.MoonboardSystem moonboardSystem;
		static IBluetoothLE bluetoothSystem;
		static ViewModelLocator locator;
		static List<DataViews.HoldsetupView> holdsetups;
		static DataViews.MyMoonboardView myMoonboard;
		static DataViews.SettingsView settings;
		static DataViews.ClimberView climber;
		static App instance;
		static readonly object syncRoot = new object();

		/// <summary>
		/// True while one delayed system-settings check is pending, so the polling loop does not
		/// start a second delay on top of it.
		/// </summary>
		bool polling;

		/// <summary>
		/// Static events that platform code and view models subscribe to; each Raise method below
		/// fires one of them if it has subscribers.
		/// </summary>
		public static event EventHandler OnHasLoggedIn;
		public static event EventHandler OnRegisterForPushNotifications;
		public static event EventHandler OnUnRegisterForPushNotifications;
		public static event EventHandler OnShowFeedback;
		public static event EventHandler OnAndroidAuthorisedStorage;
		public static event EventHandler OnAndroidNotAuthorisedStorage;

		/// <summary>
		/// Only clears view models SimpleIoc has already created, so a reset does not touch ones
		/// that were never opened.
		/// </summary>
		public static void ResetAllLists()
		{
			if (IsLoaded<MyListsViewModel>())
				Locator.MyLists.CurrentList = null;
			if (IsLoaded<MoonboardViewModel>())
			{
				Locator.Moonboard.ProblemList = null;
				Locator.Moonboard.MyLists = null;
				Locator.Moonboard.SelectedList = null;
			}
		}

		/// <summary>
		/// Clears filters, sort, panels and the current problem before the cached problem
		/// collections, then drops the lists and reloads My Lists from the database; resetGrades
		/// also reloads the saved filter state.
		/// </summary>
		public static void ResetAllProblemObjectsToDefaults(bool resetGrades = false)
		{
			if (IsLoaded<MoonboardViewModel>())
			{
				Locator.Moonboard.ResetFiltersAndSortToDefault();
				Locator.Moonboard.ResetProblemListVars();
				Locator.Moonboard.CloseAllPanels();
				Locator.Moonboard.CurrentProblem = null;
				if (resetGrades)
					DataSources.ProblemsDataSource.Instance.LoadFilterState();

				Locator.Moonboard.CurrentProblemList.Clear();
				Locator.Moonboard.MyProblems.Clear();
				// MyProblems is cleared in place, so a property-changed notification is raised by
				// hand.
				Locator.Moonboard.RaisePropertyChanged(nameof(Locator.Moonboard.MyProblems));
			}
			if (IsLoaded<ProblemManagerViewModel>())
				Locator.ProblemManager.MyProblems.Clear();
			ResetAllLists();
			if (IsLoaded<MyListsViewModel>())
				Locator.MyLists.RefreshMyListsFromDb();
		}

		public static void RaiseHasLoggedInEvent()
		{
			// The sender is the climber view rather than the app, so reading it can load or insert
			// the climber row.
			OnHasLoggedIn?.Invoke(Climber, EventArgs.Empty);
		}

		public static void RaiseAndroidAuthorisedStorageEvent()
		{
			OnAndroidAuthorisedStorage?.Invoke(Instance, EventArgs.Empty);
		}

		public static void RaiseAndroidNotAuthorisedStorageEvent()
		{
			OnAndroidNotAuthorisedStorage?.Invoke(Instance, EventArgs.Empty);
		}

		public static void RaiseFeedbackEvent()
		{
			OnShowFeedback?.Invoke(Instance, EventArgs.Empty);
		}

		public static void RaiseRegisterForPushNotifications()
		{
			OnRegisterForPushNotifications?.Invoke(Instance, EventArgs.Empty);
		}

		public static void RaiseUnRegisterForPushNotifications()
		{
			OnUnRegisterForPushNotifications?.Invoke(Instance, EventArgs.Empty);
		}

		/// <summary>
		/// Selects the tab on the contacts view model before navigating, so the Contacts page opens
		/// on that tab.
		/// </summary>
		public static void LoadPendingContacts()
		{
			Locator.Contacts.SelectTab(ContactsViewModel.TabType.Pending);
			AppNavigationService.NavigateTo(NavigationPages.Contacts);
		}

		public static void LoadContacts()
		{
			Locator.Contacts.SelectTab(ContactsViewModel.TabType.Contacts);
			AppNavigationService.NavigateTo(NavigationPages.Contacts);
		}

		public static void LoadSharedLists()
		{
			AppNavigationService.NavigateTo(NavigationPages.SharedItems);
		}

		/// <summary>
		/// Lazy singleton, guarded by syncRoot.
		/// </summary>
		public static App Instance
		{
			get
			{
				if (instance == null)
				{
					lock (syncRoot)
					{
						if (instance == null)
						{
							instance = new App();
						}
					}
				}
				return instance;
			}
		}

		public static void ShowImage(string filepath)
		{
			// Stores the path on the cached climber view only; nothing here writes it to the
			// repository.
			Climber.ProfilePictureUrl = filepath;
		}

		public static NavigationService AppNavigationService { get; set; }

		public static bool IsReloadingFromMinimized { get; set; }

		/// <summary>
		/// Built once from the first settings row and then reused. Changes are written back by
		/// calling Update on the returned view.
		/// </summary>
		public static DataViews.SettingsView Settings
		{
			get
			{
				if (settings.IsNull())
				{
					var setting = Workunit.SettingsRepository.First();
					if (setting.IsNull())
					{
						// First run, with no settings row yet: a row with default timeouts of 10
						// and 30 and light-on-swipe enabled is inserted. Its Id is copied into the
						// view so that later updates hit that row.
						setting = new Data.Entities.Settings
						{
							HasUpgraded = true,
							BluetoothTimeout = 10,
							ServiceTimeout = 30,
							LightOnSwipe = true
						};
						Workunit.SettingsRepository.Insert(setting);
						settings = new DataViews.SettingsView
						{
							Id = setting.Id,
							HasUpgraded = setting.HasUpgraded,
							BluetoothTimeout = setting.BluetoothTimeout,
							ServiceTimeout = setting.ServiceTimeout,
							LightOnSwipe = true
						};
					}
					else
					{
						settings = new DataViews.SettingsView
						{
							DeviceToken = setting.DeviceToken,
							HasLoggedIn = setting.HasLoggedIn,
							HasPerformedSetup = setting.HasPerformedSetup,
							ProblemsLastInserted = AssignDate(setting.ProblemsLastInserted),
							ProblemsLastDeleted = AssignDate(setting.ProblemsLastDeleted),
							ProblemsLastUpdated = AssignDate(setting.ProblemsLastUpdated),
							LogbookEntryLastInserted = AssignDate(setting.LogbookEntryLastInserted),
							AllowNotifications = setting.AllowNotifications,
							ContactListLastUpdated = AssignDate(setting.ContactListLastUpdated),
							ContactListLastInserted = AssignDate(setting.ContactListLastInserted),
							ShareItemsLastInserted = AssignDate(setting.ShareItemsLastInserted),
							MyListLastInserted = AssignDate(setting.MyListLastInserted),
							OneSignalId = setting.OneSignalId,
							LastKnownId = setting.LastKnownId,
							HasUpgraded = setting.HasUpgraded
						};

						// A stored 0 means the timeout was never set and is replaced by the
						// default. For example, a BluetoothTimeout of 0 becomes 10, while 15 is
						// kept.
						settings.BluetoothTimeout = setting.BluetoothTimeout == 0 ? 10 : setting.BluetoothTimeout;
						settings.ServiceTimeout = setting.ServiceTimeout == 0 ? 30 : setting.ServiceTimeout;

						settings.AccessToken = setting.AccessToken;
						settings.RefreshToken = setting.RefreshToken;
						settings.Expires = setting.Expires;
						settings.ExpiresIn = setting.ExpiresIn;
						settings.Issued = setting.Issued;
						settings.AgreeTerms = setting.AgreeTerms;
						settings.DismissedMBSplash = setting.DismissedMBSplash;
						settings.ShowMBSplashOnNextBoot = setting.ShowMBSplashOnNextBoot;
						settings.LastProblemId = setting.LastProblemId;
						settings.HoldsetupsLastInserted = AssignDate(setting.HoldsetupsLastInserted);
						var lightOnSwipe = setting.LightOnSwipe;
						// A null LightOnSwipe counts as enabled; only an explicit false turns it
						// off.
						settings.LightOnSwipe = !lightOnSwipe.HasValue || lightOnSwipe.Value;
						settings.HoldsetupsLastUpdated = AssignDate(setting.HoldsetupsLastUpdated);
					}
				}

				return settings;
			}
		}

		/// <summary>
		/// Reads dates stored in either format. Text that DateTime.TryParse accepts is returned
		/// directly. A null or empty string gives null. Any other string is read as ticks through
		/// TicksStringToDateTime.
		/// </summary>
		private static DateTime? AssignDate(string dateString)
		{
			DateTime.TryParse(dateString, out var d);
			// A failed TryParse leaves d at DateTime.MinValue, which is what this check detects.
			if (d != DateTime.MinValue)
				return d;
			return !IxdeTia.Extensions.StringExtensions.IsNotEmpty(dateString) ? (DateTime?)null : dateString.TicksStringToDateTime();
		}

		/// <summary>
		/// Built once from the first board row; with no row, a board with LedIsHollow set is
		/// inserted first.
		/// </summary>
		public static DataViews.MyMoonboardView MyMoonboard
		{
			get
			{
				if (myMoonboard.IsNull())
				{
					var mb = Workunit.MyMoonboardRepository.First();
					if (mb.IsNull())
					{
						mb = new Data.Entities.MyMoonboard { LedIsHollow = true };
						Workunit.MyMoonboardRepository.Insert(mb);
						myMoonboard = new DataViews.MyMoonboardView
						{
							Id = mb.Id,
							LedIsHollow = mb.LedIsHollow
						};
					}
					else
					{
						myMoonboard = new DataViews.MyMoonboardView
						{
							Id = mb.Id,
							Name = mb.Name,
							MoonBoardConfigurationId = mb.MoonBoardConfigurationId,
							LedIsHollow = mb.LedIsHollow,
							UseVGrade = mb.UseVGrade,
							UseFootHolds = mb.UseFootHolds,
							MoonBoardDirectoryId = mb.MoonBoardDirectoryId
						};
					}

					// The hold setup is matched by the row's HoldsetupId only while the view is
					// first built. When a match is found, its locations are pushed into the shared
					// MoonboardSystem so the board layout agrees with the stored setup.
					if (myMoonboard.Holdsetup.IsNull() && Holdsetups.IsNotNull())
					{
						myMoonboard.Holdsetup = Holdsetups.FirstOrDefault(it => it.Id == mb.HoldsetupId);
						if (myMoonboard.Holdsetup.IsNotNull())
						{
							var locations = myMoonboard.Locations;
							MoonboardSystem.Locations = new Moonboard.Locations(locations);
						}
					}
				}

				return myMoonboard;
			}
		}

		/// <summary>
		/// Queries the repository on every call. It inserts a climber row whenever none exists and
		/// otherwise builds the cached view from the row once.
		/// </summary>
		public static DataViews.ClimberView Climber
		{
			get
			{
				var mLocalClimber = Workunit.ClimberRepository.First();
				if (mLocalClimber.IsNull())
				{
					mLocalClimber = new Data.Entities.Climber { DateInserted = DateTime.Now };
					Workunit.ClimberRepository.Insert(mLocalClimber);
					climber = new DataViews.ClimberView { Id = mLocalClimber.Id };
				}
				else
				{
					if (climber.IsNull())
						climber = new DataViews.ClimberView
						{
							Id = mLocalClimber.Id,
							UserId = mLocalClimber.UserId,
							Firstname = mLocalClimber.Firstname,
							Surname = mLocalClimber.Surname,
							Nickname = mLocalClimber.Nickname,
							IsGymUser = mLocalClimber.IsGymUser,
							Role = mLocalClimber.Role
						};
				}

				return climber;
			}
		}

		/// <summary>
		/// Rebuilt from the repository whenever the cache is null or empty. If the repository has
		/// no setups, the getter returns the old null or empty value and tries again on the next
		/// call.
		/// </summary>
		public static List<DataViews.HoldsetupView> Holdsetups
		{
			get
			{
				if (holdsetups.IsNull() || holdsetups.Count == 0)
				{
					var allHoldsetups = Workunit.HoldsetupRepository.GetAll();

					if (allHoldsetups.Count > 0)
					{
						holdsetups = new List<DataViews.HoldsetupView>();
						// Each setup view gets its holdsets, plus its board configurations when
						// there are any; otherwise MoonBoardConfigurations keeps the view's own
						// default.
						allHoldsetups.ForEach(it =>
						{
							var holdsetup = new DataViews.HoldsetupView
							{
								Id = it.Id,
								ApiId = it.ApiId,
								Description = it.Description,
								AllowClimbMethods = it.AllowClimbMethods,
								Holdsets = new List<DataViews.HoldsetView>(),
								HoldLayoutId = it.HoldLayoutId
							};

							Workunit.HoldsetupRepository.GetHoldsets(it).ForEach(hs =>
							{
								var holdset = new DataViews.HoldsetView
								{
									Id = hs.Id,
									ApiId = hs.ApiId,
									Description = hs.Description,
									Color = hs.Color
								};
								holdsetup.Holdsets.Add(holdset);
							});

							var configurations = Workunit.HoldsetupRepository.GetMoonBoardConfigurations(it);

							if (configurations.IsNotNull() &&
							    configurations.Count > 0)
								holdsetup.MoonBoardConfigurations = configurations.Select(c =>
									new DataViews.MoonBoardConfigurationView
									{
										Id = c.Id,
										Description = c.Description
									}).ToList();

							holdsetups.Add(holdsetup);
						});
					}
				}

				return holdsetups;
			}
			// Replacing or clearing the list makes the next get rebuild it from the repository.
			set => holdsetups = value;
		}

		public static Size DeviceSize { get; set; }
		public static string LocalStorageFolder { get; set; }

		public static Moonboard.MoonboardSystem MoonboardSystem
		{
			get
			{
				if (moonboardSystem == null)
					moonboardSystem = new Moonboard.MoonboardSystem();
				return moonboardSystem;
			}
		}

		public static IBluetoothLE BluetoothSystem
		{
			get
			{
				// Resolved through the platform DependencyService on first use. If no
				// implementation is registered the result is null, and the lookup is tried again
				// on the next access.
				if (bluetoothSystem == null)
					bluetoothSystem = DependencyService.Get<IBluetoothLE>();
				return bluetoothSystem;
			}
		}

		/// <summary>
		/// Ends with a slash, so callers can append file names directly.
		/// </summary>
		public static string MoonboardFolder => FileSystem.AppDataDirectory + "/" + AppSettings.MoonboardFolderName + "/";

		/// <summary>
		/// Default length in milliseconds of the app's animations (the same as MoonSlidePanel's).
		/// </summary>
		public const uint AnimationSpeed = 250;

		/// <summary>
		/// Must be assigned before App is constructed, because the constructor reads Settings,
		/// which queries through it.
		/// </summary>
		public static Data.Workunit Workunit { get; set; }

		public static ViewModelLocator Locator => locator ?? (locator = new ViewModelLocator());

		/// <summary>
		/// Tells whether SimpleIoc has already created an instance of T, without creating one.
		/// </summary>
		public static bool IsLoaded<T>()
		{
			return SimpleIoc.Default.ContainsCreated<T>();
		}

		/// <summary>
		/// Needs three resources named after the theme, with the suffixes Primary, Light and Dark.
		/// A missing key or a non-Color entry fails here.
		/// </summary>
		public static ColorTheme GetTheme(string name)
		{
			return new ColorTheme
			{
				Primary = (Color)Current.Resources[name + "Primary"],
				Light = (Color)Current.Resources[name + "Light"],
				Dark = (Color)Current.Resources[name + "Dark"]
			};
		}

		public static MasterDetailPage Master { get; private set; }

		/// <summary>
		/// Also sets the static Master property, which the rest of the app reads.
		/// </summary>
		public static MasterDetailPage Initialize(Page page)
		{
			// Set up only once per process. UI work queued by the virtualizing collections is
			// marshalled to the main thread, and a one-second timer that returns true keeps
			// draining the queued actions for the life of the app.
			if (!VirtualizationManager.IsInitialized)
			{
				VirtualizationManager.Instance.UiThreadExcecuteAction = action =>
				{
					Device.BeginInvokeOnMainThread(action);
				};
				Device.StartTimer(TimeSpan.FromSeconds(1), () =>
				{
					VirtualizationManager.Instance.ProcessActions();
					return true;
				});
			}

			navigationPage = new NavigationPage(page);
			Master = new Master
			{
				// Tell the Master MasterDetailPage to set page property page as the Detail (an Detail renders it's content in it's view).
				Detail = navigationPage,
				Master = new HomeMenu(),
				IsGestureEnabled = false
			};

			// On iOS the menu stays open beside the content in landscape; other platforms keep the
			// default behaviour.
			if (Device.RuntimePlatform == Device.iOS)
				Master.MasterBehavior = MasterBehavior.SplitOnLandscape;

			return Master;
		}

		protected override void OnStart()
		{
			base.OnStart();
			Microsoft.AppCenter.AppCenter.Start(
				"ios={ios-app-secret};" +
				"android={android-app-secret};",
				typeof(Microsoft.AppCenter.Analytics.Analytics),
				typeof(Microsoft.AppCenter.Crashes.Crashes));

		    // Runs the system-settings poll off the UI thread; OnResume starts it again after a
		    // sleep has cancelled it.
		    Task.Run(async () => { await GetSystemSettingsAsync(); });
		}

		public App()
		{
			SyncfusionLicenseProvider.RegisterLicense(AppSettings.Syncfusion);
			// Loads the XAML resources, which GetTheme reads, before any page is built.
			InitializeComponent();
			DependencyService.Get<IMedia>().CreateMoonBoardMediaFolder();
			AppNavigationService = new NavigationService();

			// Each key maps to a page type; the navigation calls elsewhere refer to pages by these
			// keys.
			AppNavigationService.Configure("Home", typeof(Home));
			AppNavigationService.Configure("PreAuthorisation", typeof(PreAuthorisation));
			AppNavigationService.Configure("MoonSignUp", typeof(MoonSignUp));
			AppNavigationService.Configure("MoonSignIn", typeof(MoonSignIn));
			AppNavigationService.Configure("Browser", typeof(Pages.Browser));
			AppNavigationService.Configure("Moonboard", typeof(Pages.Moonboard));
			AppNavigationService.Configure("CreateProblem", typeof(CreateProblem));
			AppNavigationService.Configure("CreateProblemDetails", typeof(CreateProblemDetails));
			AppNavigationService.Configure("MyLists", typeof(MyLists));
			AppNavigationService.Configure("SharedItems", typeof(SharedItems));
			AppNavigationService.Configure("AddToLogbook", typeof(AddToLogbook));
			AppNavigationService.Configure("Logbook", typeof(Logbook));
			AppNavigationService.Configure("MyMoonboard", typeof(MyMoonboard));
			AppNavigationService.Configure("Contacts", typeof(Pages.Contacts));
			AppNavigationService.Configure("Holdsetup", typeof(Holdsetup));
			AppNavigationService.Configure("HoldSetupPreview", typeof(HoldSetupPreview));
			AppNavigationService.Configure("Timer", typeof(Pages.Timer));
			AppNavigationService.Configure("CreateTimer", typeof(CreateTimer));
			AppNavigationService.Configure("Timers", typeof(Timers));
			AppNavigationService.Configure("TimerSettings", typeof(TimerSettings));
			AppNavigationService.Configure("TimerSets", typeof(TimerSets));
			AppNavigationService.Configure("Ranking", typeof(Ranking));
			AppNavigationService.Configure("UserProfile", typeof(UserProfile));
			AppNavigationService.Configure("ManageProblem", typeof(ManageProblem));
			AppNavigationService.Configure("Assessment", typeof(Pages.Assessment));
			AppNavigationService.Configure("AddBetaVideo", typeof(AddBetaVideo));
			AppNavigationService.Configure("ProblemManager", typeof(ProblemManager));
			AppNavigationService.Configure("MoonBoardModeller", typeof(MoonBoardModeller));
			AppNavigationService.Configure("MoonBoardDirectory", typeof(MoonBoardDirectory));
			AppNavigationService.Configure("MoonBoardDirectoryItem", typeof(MoonBoardDirectoryItem));
			AppNavigationService.Configure("Privacy", typeof(Pages.Privacy));
			AppNavigationService.Configure("MyProfile", typeof(MyProfile));
			AppNavigationService.Configure("MBMasters", typeof(MBMasters));

			// Register service with constructor params.
			SimpleIoc.Default.Register<INavigationService>(() => AppNavigationService);

			// Register Presentation Service.
			var dialog = new DialogService();
			SimpleIoc.Default.Register<IDialogService>(() => dialog);
			// Start page order: no login goes to PreAuthorisation, then unaccepted terms go to
			// Privacy. After that the splash page is shown if a previous poll flagged it for this
			// boot; otherwise Home.
			Page initialPage = null;
			if (!Settings.HasLoggedIn)
				initialPage = new PreAuthorisation();
			else if (!Settings.AgreeTerms)
				initialPage = new Privacy();
			else if (Settings.AgreeTerms)
			{
				if (Settings.ShowMBSplashOnNextBoot)
				{
					initialPage = new MBMasters { Key = "MBMasters" };
				}
				else
				{
					initialPage = new Home();
				}
			}

			MasterDetailPage master = Initialize(initialPage);
			// The navigation service pushes onto the same NavigationPage that Initialize placed as
			// the Detail.
			AppNavigationService.Initialize((NavigationPage)master.Detail);
			dialog.Initialize(master);
			MainPage = master;
			// Any failed authorisation from RestApi clears the stored tokens through the handler
			// below.
			RestApi.Instance.AuthorisationFailed += Instance_AuthorisationFailed;
		}

		/// <summary>
		/// Acts only when logged in. It clears both tokens, saves the settings row and shows the
		/// alert on Home; HasLoggedIn itself is left unchanged.
		/// </summary>
		private void Instance_AuthorisationFailed(object sender, EventArgs e)
		{
			if (Settings.HasLoggedIn)
			{
				Settings.AccessToken = null;
				Settings.RefreshToken = null;
				Settings.Update();
				Locator.Home.ShowMessage(TextResources.AlertFailedAuthorization);
			}
		}

		public static CancellationTokenSource CancellationToken { get; set; }

		/// <summary>
		/// Does nothing when offline. Otherwise it loops, waiting SystemPollTime before each check,
		/// until the token is cancelled. That happens after the first non-null response from the
		/// API, or in OnSleep.
		/// </summary>
		private async Task GetSystemSettingsAsync()
		{
			if (IsConnected)
			{
				// we want to cancel request after the timespan, so create the token
				CancellationToken = new CancellationTokenSource();
				while (!CancellationToken.IsCancellationRequested)
				{
					try
					{
						if (polling == false)
						{
							polling = true;
							// The continuation runs once the delay has ended, even if it was
							// cancelled, so it checks the token again and always resets polling at
							// its end.
							await Task.Delay(AppSettings.SystemPollTime, CancellationToken.Token).ContinueWith(async arg =>
							{
								// Reads the settings field rather than the property, so the check
								// never loads settings from the database. Only logged-in users who
								// have not dismissed the splash are checked.
								if (!CancellationToken.Token.IsCancellationRequested &&
								    settings.IsNotNull() &&
								    settings.HasLoggedIn &&
								    !settings.DismissedMBSplash)
								{
									// if cancelled then don't run
									CancellationToken.Token.ThrowIfCancellationRequested();

									// wait and then test
									var systemSettings = await RestApi.Instance.GetSystemSettingsAsync();
									if (systemSettings.IsNotNull())
									{
										// A flag already set for the next boot is left alone.
										// Otherwise it follows the qualifier state: true while
										// qualifiers are live and the splash is undismissed, false
										// when they are not live.
										if (!Settings.ShowMBSplashOnNextBoot)
										{
											if (systemSettings.MoonBoardMastersQualifiersLive &&
											    !settings.DismissedMBSplash)
											{
												Settings.ShowMBSplashOnNextBoot = true;
												Settings.Update();
											}
											else if (!systemSettings.MoonBoardMastersQualifiersLive)
											{
												Settings.ShowMBSplashOnNextBoot = false;
												Settings.Update();
											}
										}

										// One successful response ends the loop until the next
										// resume.
										CancellationToken.Cancel();
									}
								}

								polling = false;
							});
						}
					}
					catch (Exception)
					{
						polling = false;
					}
				}
			}
		}

		/// <summary>
		/// Each call schedules exactly one poll: the timer callback returns false, so it fires
		/// once. The started task calls PollRestApi again after the poll, so the gap of
		/// WebServicePollTime minutes is counted from the end of the previous poll.
		/// </summary>
		public static void PollRestApi()
		{
			Device.StartTimer(TimeSpan.FromMinutes(AppSettings.WebServicePollTime), () =>
			{
				try
				{
					Task.Factory.StartNew(async () =>
					{
						try
						{
							// Errors from the API poll are swallowed so the chain of rescheduled
							// polls keeps going.
							await Locator.API.PollApiAsync();
						}
						catch (Exception)
						{ }
						PollRestApi();
					});
				}
				catch (TaskCanceledException)
				{ }
				// return false and then we stop the timer
				return false;
			});
		}

		protected override void OnSleep()
		{
			// Stops the system-settings loop while the app is in the background.
			CancellationToken?.Cancel();
			IsReloadingFromMinimized = false;
		}

		protected override void OnResume()
		{
			// Lets other code tell a return from the background apart from a cold start; OnSleep
			// clears it again.
			IsReloadingFromMinimized = true;
			Task.Run(async () => { await GetSystemSettingsAsync(); });
		}

		public static bool CompletedHttpsHandshake(string value)
		{
			try
			{
				// The certificate subject's common name must be the API's host name, or a wildcard
				// (*.example.com) for one label in front of its domain; a subject without one throws,
				// and the catch returns false.
				var host = new Uri(TextResources.MoonApiHost).Host;
				// The subject is split on commas and trimmed; the first CN= part, without its
				// prefix, is the name compared below.
				var name = value.Split(',').Select(it => it.Trim()).First(it => it.StartsWith("CN=", StringComparison.OrdinalIgnoreCase)).Substring(3);
				var dot = host.IndexOf('.');
				// For a host such as api.example.com the first dot is at index 3, giving
				// *.example.com. A host with no dot, or one starting with a dot, gets no wildcard,
				// and then only an exact name match passes.
				var wildcard = dot > 0 ? "*" + host.Substring(dot) : null;
				return name.Equals(host, StringComparison.OrdinalIgnoreCase) || name.Equals(wildcard, StringComparison.OrdinalIgnoreCase);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Only full internet access counts; constrained or local-only access reads as offline.
		/// </summary>
		public static bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;
	}
}
