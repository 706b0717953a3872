/*
 * Base view model shared by the app's pages. It holds bindable state (progress overlay, toasts,
 * errors, side panels, the current problem, logbook chart series) and caches relay commands in
 * backing fields on first use. Navigation goes through NavigateToPage, which redirects page keys
 * by login and hold setup state, and every dialog helper posts to the main thread. The lighting
 * flow runs ConnectBluetooth, then InitializeBluetooth once per instance, then Connect; the
 * DidConnect handler then calls SendMoves. Most shared state lives on App statics and on the
 * static bluetoothOwner field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using IxdeTia.Pages.MasterMenus;
using GalaSoft.MvvmLight;
using IxdeTia.DataSources;
using AlphaChiTech.Virtualization;
using AlphaChiTech.Virtualization.Pageing;
using IxdeTia.ViewSources;
using IxdeTia.Helpers;
using IxdeTia.Comparers;
using IxdeTia.Extensions;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Shared;
using IxdeTia.Shared.Views;
using static IxdeTia.BluetoothLE;
using System.Collections.ObjectModel;

namespace IxdeTia.ViewModels
{
	/// <summary>
	/// Each bindable property raises PropertyChanged with its own name so bindings re-read it. Each
	/// command is created on first access and stored, so every later read returns the same
	/// instance.
	/// </summary>
	public class BaseViewModel : ViewModelBase
	{
		private ICommand moonbuttonCommand;
		private ICommand menuCommand;
		private ICommand homeCommand;
		private ICommand menubuttonCommand;
		private ICommand slideOptionPanelCommand;
		private ICommand openUrlCommand;
		private ICommand gobackCommand;
		private ICommand shareCommand;
		private ICommand signoutCommand;
		private ICommand cancelProgressCommand;
		public ICommand userProfileCommand;
		private ICommand publicProfileCommand;
		private ICommand burgerCommand;
		private ProblemView currentProblem;
		private bool showProgress;
		private bool showOptionPanel;
		private bool showMenuPanel;
		private bool showBluetoothProgress;
		private string progressMessage;
		private string viewId;
		private readonly IDialogService dialog;
		private ColorTheme theme;
		private bool showHUD;
		private bool isRefreshing;
		private string headerSubtitle;
		private string errorMessage;
		private bool hasError;
		private bool showToast;
		private string toastText;
		private List<LogbookCommentView> logbookComments;
		private string introductionText;
		private string introductionSubText;
		private string buttonText;
		private List<string> unfilteredGrades;
		private List<string> sportGrades;
		private List<string> climbingFocus;
		private List<string> trainingDays;
		private ICommand lightupCommand;
		private ICommand bluetoothCommand;
		private ICommand cancelBluetoothCommand;
		private bool bluetoothConnected;
		private int summaryTotal;
		private double summaryMax;
		private List<ChartView> logbookFlashes;
		private List<ChartView> logbookSecondTries;
		private List<ChartView> logbookThirdTries;
		private List<ChartView> logbookMoreThanThreeTries;
		private string summaryTitle;
		private ObservableCollection<ChartView> logbookSummary;
		private string summaryText;
		private VirtualizingObservableCollection<ProblemView> myProblems;
		private ICommand removeMyProblemCommand;
		private ICommand loadDirectoryCommand;
		/// <summary>
		/// Static, so one value is shared by all instances. It records which view model started the
		/// latest connect. Only that instance shows connection messages and sends moves on connect,
		/// while every subscribed instance still updates its own flags.
		/// </summary>
		private static BaseViewModel bluetoothOwner;

		/// <summary>
		/// The cast needs the concrete NavigationService; any other INavigationService
		/// implementation throws InvalidCastException here. The dialog service must already be
		/// registered in the default SimpleIoc container.
		/// </summary>
		protected BaseViewModel(INavigationService navigationService)
		{
			NavigationService = (NavigationService)navigationService;
			dialog = SimpleIoc.Default.GetInstance<IDialogService>();
		}

		/// <summary>
		/// Leaves NavigationService and the dialog service null, and the navigation and dialog
		/// members below rely on both.
		/// </summary>
		public BaseViewModel() { }

		/// <summary>
		/// Written by CanDisplayProblem as a deferred LINQ query of holdset descriptions that the
		/// problem needs and the user's board lacks.
		/// </summary>
		protected IEnumerable<string> MissingHoldsets {get; private set;}
		public string ButtonText 
		{
			get
			{
				return buttonText;
			}

			set
			{
				buttonText = value;
				RaisePropertyChanged("ButtonText");
			}
		}

		public string IntroductionText
		{
			get
			{
				return introductionText;
			}

			set
			{
				introductionText = value;
				RaisePropertyChanged("IntroductionText");
			}
		}
		public string IntroductionSubText
		{
			get
			{
				return introductionSubText;
			}

			set
			{
				introductionSubText = value;
				RaisePropertyChanged("IntroductionSubText");
			}
		}

		public virtual List<string> Grades
		{
            
			get
            {
                return GradeView.All;
            }
		}

		/// <summary>
		/// Built once and cached. The single-space first entry gives a blank choice ahead of every
		/// grade in GradeView.AllGrades.
		/// </summary>
		public List<string> UnfilteredGrades
		{
			get 
			{
                if (unfilteredGrades.IsNull())
                {
					unfilteredGrades = new List<string> {
						" "
					};

					unfilteredGrades.AddRange(GradeView.AllGrades);
				}

				return unfilteredGrades;
			}
		}

		/// <summary>
		/// The field is assigned before AddRange runs, so the AddRange call through the property
		/// reads the new list rather than building another one. "Not Applicable" stays as the first
		/// entry.
		/// </summary>
		public List<string> SportGrades
		{
			get
			{
				if (sportGrades.IsNull())
				{
					sportGrades = new List<string> {
						"Not Applicable"
					};

					SportGrades.AddRange(GradeView.SportGrades);
				}

				return sportGrades;
			}
		}

		public List<string> ClimbingFocus
		{
			get
			{
				if (climbingFocus.IsNull())
				{
					climbingFocus = new List<string> {
						"Bouldering",
						"Routes",
                        "Both"
					};
				}

				return climbingFocus;
			}
		}

		/// <summary>
		/// Produces eight entries: a blank one, then "1 day", "2 days" and so on up to "7 days".
		/// Only i == 1 takes the singular word.
		/// </summary>
		public List<string> TrainingDays
        {
            get
            {
				if (trainingDays.IsNull())
				{
                    trainingDays = new List<string> {
						" "
					};

					for (var i=1; i<8; i++)
					{
						trainingDays.Add(string.Format("{0} {1}", i, (i == 1 ? "day" : "days")));
					}
				}

				return trainingDays;
            }
        }

		public virtual List<string> TryTypes
		{
			get
			{
				// A new list of the keys is built on every read, in the order TryTypes enumerates
				// them.
				return LogbookEntryView.TryTypes.Select(it => it.Key).ToList();
			}
		}

		public List<LogbookCommentView> LogbookComments 
		{
			get 
			{
				// Never returns null: if the setter stores null, the next read replaces it with an
				// empty list. That read raises no change notification.
				if (logbookComments.IsNull())
				{
					logbookComments = new List<LogbookCommentView>();
				}

				return logbookComments;
			}
			set
			{
				logbookComments = value;
				RaisePropertyChanged("LogbookComments");
			}
		}

		public ICommand BurgerCommand
		{
			get
			{
				return burgerCommand ?? (burgerCommand = new RelayCommand(
					   () => {
                            // Toggles whether the master menu of the app's master-detail page is
                            // shown.
                            App.Master.IsPresented = !App.Master.IsPresented;
					   }));
			}
		}

		/// <summary>
		/// A new two-item list is allocated on every read.
		/// </summary>
		public List<string> Gender
		{
			get
            {
                return new List<string>
                {
					"FEMALE",
					"MALE"
                };
            }
		}

		public List<string> Countries 
		{
			get 
			{
				return DataViews.CountryView.All;
			}
		}

		public virtual List<string> ClimbMethods
		{
			get
			{
				// Evaluated on every read, with four choices when foot holds are enabled and two
				// otherwise. Changing UseFootHolds raises nothing here, so bindings see the new
				// list only when they read it again.
				if (App.MyMoonboard.UseFootHolds)
				{
					return new List<string>
					{
						"Feet follow hands",
						"Feet follow hands + screw ons",
						"Footless + kickboard",
						"Screw ons only"
					};
				}

				return new List<string>
				{
					"Feet follow hands",
					"Footless + kickboard"
				};
			}
		}

		public virtual bool HasMoonBoardConfiguration
		{
			get 
			{
				// A configuration id of zero or less counts as no configuration chosen.
				return App.MyMoonboard.MoonBoardConfigurationId > 0;
			}
		}

		public string MoonBoardConfiguration
		{
			get 
			{
                // Returns null both when no configuration id is set and when the repository has no
                // matching configuration.
                if (App.MyMoonboard.MoonBoardConfigurationId > 0)
                {
					var c = App.Workunit.MyMoonboardRepository.GetConfiguration(App.MyMoonboard.MoonBoardConfigurationId);

                    if (c.IsNotNull())
                    {
						return c.Description;
                    }
                }

				return null;
			}
		}

		public string ToastText
		{
			get
			{
				return toastText;
			}
			set
			{
				toastText = value;
				RaisePropertyChanged("ToastText");
			}
		}

		public bool ShowToast
        {
            get
            {
				return showToast;
            }

            set
            {
                // Both the field write and the notification are queued to the main thread. A read
                // made right after setting can still return the old value.
                Device.BeginInvokeOnMainThread(() =>
                {
					showToast = value;
					RaisePropertyChanged("ShowToast");
                }); 
            }
        }

		public bool HasError
		{
			get
			{
				return hasError;
			}
			set
			{
				hasError = value;
				RaisePropertyChanged("HasError");
			}
		}

		public string ErrorMessage
        {
            get
            {
				return errorMessage;
            }
            set
            {
                // Like most setters below, notifies only on a real change. ButtonText, ToastText,
                // HasError, ProgressMessage, ShowProgress and the summary properties notify on
                // every set.
                if (errorMessage != value)
                {
					errorMessage = value;
					RaisePropertyChanged("ErrorMessage");
                }
            }
        }

		public bool ShowHUD
		{
			get { return showHUD; }
			set
			{
				if (showHUD != value)
				{
					showHUD = value;
					RaisePropertyChanged("ShowHUD");
				}
			}
		}

		public string HeaderSubtitle
		{
			get { return headerSubtitle; }
			set
			{
				if (headerSubtitle != value)
				{
					headerSubtitle = value;
					RaisePropertyChanged("HeaderSubtitle");
				}
			}
		}

		/// <summary>
		/// No backing field: the value is read from and written to the shared App.Climber.
		/// </summary>
		public bool IsGymUser
		{
			get
			{
				return App.Climber.IsGymUser;
			}
			set
			{
				App.Climber.IsGymUser = value;
				RaisePropertyChanged("IsGymUser");
			}
		}

		public string Role
		{
			get
			{
				return App.Climber.Role;
			}
		}

		public ICommand CancelProgressCommand
		{
			get
			{
				// Only clears ShowProgress on this instance.
				return cancelProgressCommand ?? (cancelProgressCommand = new RelayCommand(
					 () =>
					 {
						 ShowProgress = false;
                     }));
			}
		}

		public void ResetHomeMenu()
		{
			// Does nothing unless the master page is a MasterMenuBase.
			var m = App.Master.Master as MasterMenuBase;

            if (m != null)
            {
				m.UpdateProfileMenu();
            }
		}

		public virtual ICommand SignoutCommand
		{
			get
			{
                return signoutCommand ?? (signoutCommand = new RelayCommand(
					() =>
					{
						// The confirmation callback runs after the user answers. On yes it clears
						// the login flag and both tokens and persists them with Update. It then
						// deletes the local climber record and refreshes the menu, so the menu
						// already shows the signed-out state when PreAuthorisation opens.
						ShowConfirmation(TextResources.ConfirmSignout, async logOut =>
						{
							if (logOut)
							{
                                App.Settings.HasLoggedIn = false;
                                App.Settings.AccessToken = null;
                                App.Settings.RefreshToken = null;
                                App.Settings.Update();

                                App.Workunit.ClimberRepository.Delete(App.Climber.Id);

                                ResetHomeMenu();

                                await NavigateToAsync("PreAuthorisation");
							}
						});
					}));
			}
		}

		public virtual ICommand ShareCommand
		{
			get
			{
				return shareCommand ?? (shareCommand = new RelayCommand<string>(
					it =>
					{
                        // The command parameter goes to ShareProblem unchanged. The current
                        // problem only gates whether sharing is allowed.
                        if (CurrentProblem.IsNotNull() && CurrentProblem.IsValid)
                        {
							App.MoonboardSystem.ShareProblem(it);

							return;
                        }

						ShowMessage(TextResources.MessageShareInvalidProblem);
					}));
			}
		}

		public virtual ICommand SlideOptionPanelCommand
		{
			get
			{
				return slideOptionPanelCommand ?? (slideOptionPanelCommand = new RelayCommand<string>(
					it =>
				    {
						// A null or empty parameter keeps the previous ViewId. The panel toggles
						// either way.
						if (it.IsNotEmpty())
						{
							ViewId = it;
						}

				        ShowOptionPanel = !ShowOptionPanel;
				    }));
			}
		}

		public virtual ICommand HomeCommand
		{
			get
			{
				// The parameter is ignored. Both panels close first so the page being returned to
				// is not left with a panel open.
				return homeCommand ?? (homeCommand = new RelayCommand<string>(
					it =>
					{
						ShowOptionPanel = false;
						ShowMenuPanel = false;

						NavigateBack();
					}));
			}
		}

		public virtual ICommand PublicProfileCommand
		{
			get
			{
                return publicProfileCommand ?? (publicProfileCommand = new RelayCommand(
					async () =>
					{
						// UserId is assigned after navigation has been awaited. Without a
						// signed-in climber that has a user id, PreAuthorisation opens instead.
						if (App.Settings.HasLoggedIn && App.Climber.IsNotNull() && App.Climber.UserId.IsNotEmpty())
						{
							await NavigateToAsync("UserProfile");
							App.Locator.UserProfile.UserId = App.Climber.UserId;
						}
						else
						{
							await NavigateToAsync("PreAuthorisation");
						}
					}));
			}
		}

		public virtual ICommand UserProfileCommand
		{
			get
			{
                // Three cases, checked in order. A view with an id opens that user's profile after
                // setting UserId. Otherwise a signed-in climber with a user id opens MyProfile.
                // Otherwise PreAuthorisation opens.
                return userProfileCommand ?? (userProfileCommand = new RelayCommand<MoonBoardUserView>(
					async view =>
					{
						if (view.IsNotNull() && view.Id.IsNotEmpty())
						{
							App.Locator.UserProfile.UserId = view.Id;
							await NavigateToAsync("UserProfile");
						}
						else if (App.Settings.HasLoggedIn && App.Climber.IsNotNull() && App.Climber.UserId.IsNotEmpty())
						{
							await NavigateToAsync("MyProfile");
						}
						else
						{
                            await NavigateToAsync("PreAuthorisation");
                        }
					}));
			}
		}

		public virtual ICommand GobackCommand
		{
			get
			{
				return gobackCommand ?? (gobackCommand = new RelayCommand(
					() =>
                    {
		                ShowMenuPanel = false;
						NavigateBack();
                    }));
			}
		}
		public ICommand OpenUrlCommand
		{
			get
            {
                return openUrlCommand ?? (openUrlCommand = new RelayCommand<string>(
					it =>
					{
						if (App.IsConnected)
						{
                            try
                            {
                                // Links starting with "tel" or "mail" go to the OS through
                                // Device.OpenUri, and every other link opens in the in-app Browser
                                // page. Title choice: a link containing "build" gets the build
                                // title, a link containing neither "build" nor "info" gets the
                                // fixed title, and an "info" link keeps whatever UrlTitle the
                                // browser already had.
                                if (it.StartsWith("tel") || it.StartsWith("mail"))
                                {
									Device.OpenUri(new Uri(it));
                                }
                                else
                                {
                                    if (it.Contains("build"))
                                    {
										App.Locator.Browser.UrlTitle = "HOW TO BUILD YOUR MOONBOARD";
									}
                                    else if (!it.Contains("info"))
                                    {
										App.Locator.Browser.UrlTitle = "100% CLIMBING";
									}

									App.Locator.Browser.Source = it;
									NavigateTo("Browser");
								}

							}
							catch (Exception)
                            {
								ShowMessage(TextResources.MessageInvalidUrl);
							}

						}
						else
						{
							ShowNoConnectionMessage();
						}
					}));
            }
		}

		/// <summary>
		/// Returns false when offline or when the download fails. Returns true when countries are
		/// already stored locally or the download succeeds. The API is called only while the local
		/// Country table is empty.
		/// </summary>
		protected async Task<bool> GetCountriesAsync()
		{
			var result = true;

			if (App.IsConnected)
			{

                if (App.Workunit.BaseRepository<Country>().Count() == 0)
                {
                    ShowProgress = true;
      
                    if (!await App.Locator.API.CallGetCountriesAsync())
                    {
                        result = false;
                        ShowMessage(TextResources.MessageUnknownError);
                    }

                    ShowProgress = false;
                }
			}
			else
			{
                result = false;
                ShowNoConnectionMessage();
			}

			return result;
		}
		/// <summary>
		/// Unlike OpenUrlCommand, the caller supplies the title, and tel and mail links get no
		/// special handling.
		/// </summary>
		public void OpenUrl(string url, string title)
        {
            if (App.IsConnected)
            {
				App.Locator.Browser.UrlTitle = title;
				App.Locator.Browser.Source = url;
				NavigateTo("Browser");
				return;
            }

			ShowNoConnectionMessage();
        }

		public ICommand MenubuttonCommand
		{
			get
			{
				return menubuttonCommand ?? (menubuttonCommand = new RelayCommand<string>(
					ViewId =>
				    {
				        this.ViewId = ViewId;
				        ShowOptionPanel = !ShowOptionPanel;
				    }));
			}
		}

		public virtual ICommand MoonbuttonCommand
		{
			get
			{
				return moonbuttonCommand ?? (moonbuttonCommand = new RelayCommand<string>(
				async it =>
				{
					var success = true;

					// Only "CreateProblem" is blocked, and only until at least one benchmark is
					// logged. Every other key, and an allowed CreateProblem, goes through
					// NavigateToAsync and its login and hold setup checks.
					if (it == "CreateProblem" && !HasClimbedBenchmark())
					{
						ShowMessage(TextResources.MessageNotClimbedBenchmark);
						success = false;
					}
					
					if (success)
					{
						await NavigateToAsync(it).ConfigureAwait(false);
					}
				}));
			}
		}

		protected bool HasClimbedBenchmark()
		{
			// A non-null maximum benchmark means at least one benchmark problem has been logged.
			return App.Workunit.LogbookRepository.GetMaxBenchmarkClimbed().IsNotNull();
		}

		public void RemovePage(Type typeOfPage)
		{
			// Matches the exact runtime type, not subclasses, and removes only the first match
			// from the bottom of the stack.
			var p = NavigationService.Navigation.Navigation.NavigationStack.FirstOrDefault(it => it.GetType() == typeOfPage);

            if (p.IsNotNull())
            {
				NavigationService.Navigation.Navigation.RemovePage(p);
            }
		}

		public void RemovePage(Page page)
		{
			if (page.IsNotNull())
			{
				NavigationService.Navigation.Navigation.RemovePage(page);
			}
		}

		/// <summary>
		/// Example with stack [A,B,C,D,E] and target B: offset 1 gives index 2 and count 3, so two
		/// passes remove the page below the top (D, then C), and PopAsync leaves [A,B]. With offset
		/// 0 the index is 1 and the count is 4, so D, C and B are removed and the pop lands on A.
		/// </summary>
		public async Task NavigateBackTo(Type typeOfPage, int offset = 1)
		{
			var pages = NavigationService.Navigation.Navigation.NavigationStack.ToList();
			var p = pages.FirstOrDefault(it => it.GetType() == typeOfPage);
			var index = pages.IndexOf(p) + offset;
			var count = pages.Count() - index;

			for (var i = 1; i < count; i++)
            {
				NavigationService.Navigation.Navigation.RemovePage(NavigationService.Navigation.Navigation.NavigationStack[NavigationService.Navigation.Navigation.NavigationStack.Count - 2]);
            }

			await NavigationService.Navigation.PopAsync();
		}

		public async Task NavigateBackBefore(Type typeOfPage)
		{
			// Offset 0 also removes the target page, so the pop ends on the page beneath it.
			await NavigateBackTo(typeOfPage, 0);
		}

		public virtual void NavigateTo(string pageKey, object parameter = null)
		{
			NavigationService.NavigateTo(pageKey, parameter);
		}

		/// <summary>
		/// Goes through NavigateToPage, so page keys are redirected by login and hold setup state
		/// and a progress message may be shown.
		/// </summary>
		public virtual async Task NavigateToAsync(string pageKey)
		{
			await DeviceHelper.ExecuteAsync(() =>
			{
				NavigateToPage(pageKey);

			}).ConfigureAwait(false);
		}

		/// <summary>
		/// Skips NavigateToPage, so no login or hold setup redirect is applied.
		/// </summary>
		public virtual async Task NavigateDirectAsync(string page)
		{
			await DeviceHelper.Execute(() =>
			{
				NavigateTo(page);
			});
		}

		public Page CurrentPage
		{
			get
			{
				// The top of the Xamarin navigation stack. Last() throws if the stack is empty.
				return NavigationService.Navigation.Navigation.NavigationStack.Last();
			}
		}

		public Page PreviousPage
        {
            get
            {
				var pages = NavigationService.Navigation.Navigation.NavigationStack;

                // With a single page on the stack, returns that page itself.
                if (pages.Count > 1)
                {
					return pages[pages.Count - 2];
                }

				return pages.Last();
            }
        }

		private void NavigateToPage(string page)
		{
			// Signed in: while no hold setup exists, every key except MyMoonboard and Holdsetup is
			// refused with a message. The three directory and preview keys pass without progress.
			if (App.Settings.HasLoggedIn)
			{
                if (App.MyMoonboard.Holdsetup.IsNull() && page != "MyMoonboard" && page != "Holdsetup")
                {
					ShowMessage(TextResources.NoHoldsetMessage);
                    return;
                }

                switch (page)
                {
                    case "MoonBoardDirectory":
                    case "MoonBoardDirectoryItem":
                    case "HoldSetupPreview":

						break;

					case "Holdsetup":
						// Flags the hold setup view model to return to the previous page instead
						// of going on after setup.
						App.Locator.Holdsetup.ShouldNavigateBack = true;
						ShowPageProgress("Loading...");
						break;


					case "Logbook":
						ShowPageProgress("Loading logbook...");
						break;

					case "Assessment":
						ShowPageProgress("Loading assessment...");
						break;

					case "MyProfile":
						ShowPageProgress("Loading user profile...");
						break;

					case "Ranking":
                        ShowPageProgress("Loading rankings...");
						// Ranking opens a web page built from the hold setup ApiId, the
						// configuration id and the climber's user id as the ui query value. It
						// returns here, so the "Ranking" key itself is never pushed.
						this.OpenUrl(TextResources.MoonBoardRankingUrl + App.MyMoonboard.Holdsetup.ApiId + "/" + App.MyMoonboard.MoonBoardConfigurationId + "?ui=" + App.Climber.UserId,
									 "MoonBoard Rankings");
                        return;

					case "AddBetaVideo":
                        ShowPageProgress("Loading...");
                        break;

					case "Moonboard":
                        // Before setup is done the key becomes Holdsetup, with no progress message
                        // and without setting ShouldNavigateBack.
                        if (!App.Settings.HasPerformedSetup)
                        {
							page = "Holdsetup";
                        }
                        else
                        {
							ShowPageProgress("Loading problems...");
                        }
						break;

					default:
						ShowPageProgress("Loading...");
						break;
				}
			}
			else
            {
				// Signed out: only HoldSetupPreview, MyMoonboard and the sign-up and sign-in keys
				// are kept. Every other key is replaced with PreAuthorisation.
				switch (page)
                {
					case "HoldSetupPreview":

						break;

                    case "MyMoonboard":
                    case "MoonSignUp":
                    case "MoonSignIn":

                        ShowPageProgress("Please wait...");
                        break;

					default:

						ShowPageProgress("Please wait...");
                        page = "PreAuthorisation";
                        break;
				}
			}

            NavigateTo(page); 
		}

		private void ShowPageProgress(string message)
		{
			// Targets the view model bound to the current top page, not this instance, so the
			// overlay appears on the page being left. That page's BindingContext must be a
			// BaseViewModel, or the next line throws.
			var m = CurrentPage.BindingContext as BaseViewModel;

			m.ProgressMessage = message;

			m.ShowProgress = true;
		}

		public ICommand MenuCommand
		{
			get
			{
                // The parameter is ignored; each call flips ShowMenuPanel.
                return menuCommand ?? (menuCommand = new RelayCommand<string>(
					it =>
                    {
		                ShowMenuPanel = !ShowMenuPanel;
                    }));
			}
		}

		public ColorTheme Theme
		{
			get
			{
				// Resolved once, on first read, then cached.
				if (theme.IsNull())
				{
					theme = App.GetTheme("Moon");
				}

				return theme;
			}
		}

		/// <summary>
		/// Climber has no setter, so code that replaces App.Climber calls this to make bindings
		/// read it again.
		/// </summary>
		public void RaiseClimberChanged()
		{
			RaisePropertyChanged("Climber");
		}

		public ClimberView Climber
		{
			get
			{
				return App.Climber;
			}
		}

		public string ViewId
		{
			get
			{
				return viewId;
			}
			set
			{
                if (viewId != value)
                {
					viewId = value;
					RaisePropertyChanged("ViewId");
                }
			}
		}

		public bool IsRefreshing
		{
			get
			{
				return isRefreshing;
			}
			set
			{
				if (isRefreshing != value)
				{
					isRefreshing = value;
					RaisePropertyChanged("IsRefreshing");
				}
			}
		}

		public virtual ProblemView CurrentProblem
		{
			get
			{
				return currentProblem;
			}
			set
			{
				if (currentProblem != value)
				{
					currentProblem = value;
					RaisePropertyChanged("CurrentProblem");
				}
			}
		}

		public void DisplayProblem(ProblemView view, bool lightUp = true)
		{
			// ProblemList and ProblemIndex on the shared board view model are set before the
			// lookup. Example: a view at position 3 of its list sets ProblemIndex to 3.
			if (view.BelongsToList.IsNotNull())
			{
				App.Locator.Moonboard.ProblemList = view.BelongsToList;
				App.Locator.Moonboard.ProblemIndex = view.BelongsToList.IndexOf(view);
			}

			// Looked up by ApiId in the shared data source. If nothing is found, the problem is
			// not shown and the problem list stays open.
			var problem = ProblemsDataSource.Instance.Find(view.ApiId);

			if (problem != null)
			{
				App.Locator.Moonboard.AssignProblemToCurrentFromList(problem, view.BelongsToList, lightUp);
				App.Locator.Moonboard.ShowProblems = false;
			}
		}

		public void DisplayMyProblem(ProblemView view, bool lightUp = true)
		{
			// Uses the user's own problem source, passes null as the list (which clears the
			// current list) and sets isMyProblem so moves come from the myproblemmove table.
			var problem = MyProblemsDataSource.Instance.Find(view.ApiId);

			if (problem.IsNotNull())
			{
				App.Locator.Moonboard.AssignProblemToCurrent(problem, null, lightUp, true);
				App.Locator.Moonboard.ShowProblems = false;
			}
		}

		public async Task DisplayActionSheetAsync(string title, string[] buttons, Action<string> completeAction = null)
        {
            var cancelButtonText = "Cancel";

            // Uses the app's MainPage, not CurrentPage, and passes an empty string as the
            // destruction button.
            var action = await Xamarin.Forms.Application.Current.MainPage.
											DisplayActionSheet(title, cancelButtonText, "", buttons);

            // The callback runs only for a real choice; Cancel and a dismissed sheet (null or
            // empty result) skip it.
            if (action.IsNotEmpty() && action != cancelButtonText && completeAction.IsNotNull())
            {
				completeAction(action);
            }
        }

		private void AssignProblemToCurrentFromList<T>(ProblemView view, ObservableCollection<T> list, bool lightUp = true)
		{
            // A problem with the same name as the current one is skipped. Otherwise moves are
            // loaded from the move table if the view has none, the view becomes current, and
            // lights are sent when connected and lightUp is set.
            if (view.IsNotNull())
            {
				// Check if problem has already been set before assigning

				if (view.Name != CurrentProblem?.Name)
				{
                    if (view.Name != CurrentProblem?.Name)
                    {
                        if (view.Moves.Count == 0)
                        {
                            view.Moves = GetMovesByProblemId(view.Id);
                        }

                        CurrentProblem = view;
                    }

					if (BluetoothConnected && lightUp)
					{
                        SendMoves();
					}
				}
            }
		}

		public void AssignProblemToCurrent(ProblemView view, MyListView mylist = null, bool lightUp = true, bool isMyProblem = false)
		{
			if (view.IsNotNull())
			{
				// Reassigns when the name differs, or when a list is current but none was passed;
				// the second case lets the same problem be reselected outside its list.
				if (view.Name != CurrentProblem?.Name || (App.Locator.MyLists.CurrentList.IsNotNull() && mylist.IsNull()))
				{
                    // Moves are copied from the current problem before the next step empties its
                    // list. Without this order a reselected problem with no moves of its own would
                    // end up empty.
                    if (view.Name == CurrentProblem?.Name && CurrentProblem.IsNotNull())
                    {
                        if (CurrentProblem?.Moves.Count > 0 && view.Moves.Count == 0)
                        {
							// copy moves from current problem
							view.Moves.AddRange(CurrentProblem.Moves);
                        }
                    }

					if (CurrentProblem.IsNotNull() && CurrentProblem.Moves.Count > 0)
					{
						CurrentProblem.Moves.Clear();
					}

					// Falls back to the database only when neither the view nor the copy supplied
					// moves. isMyProblem picks the table.
					if (view.Moves.Count == 0)
					{
						view.Moves = GetMovesByProblemId(view.Id, isMyProblem);
					}

					CurrentProblem = view;

					if (BluetoothConnected && lightUp)
					{
						SendMoves();
					}
				}
            }

            // After any assignment, the shared current list is set to mylist, so a null mylist
            // clears it.
            if (App.Locator.MyLists.CurrentList != mylist)
            {
				App.Locator.MyLists.CurrentList = mylist;
            }
            else if (mylist.IsNull())
            {
				App.Locator.MyLists.CurrentList = null;
			}
		}

		public bool ShowMenuPanel
        {
            get
            {
				return showMenuPanel;
            }
            set
            {
                if (showMenuPanel != value)
                {
					showMenuPanel = value;
					RaisePropertyChanged("ShowMenuPanel");
                }
            }
        }

		public bool ShowOptionPanel
        {
            get
            {
				return showOptionPanel;
            }
            set
            {
                if (showOptionPanel != value)
                {
					showOptionPanel = value;
					RaisePropertyChanged("ShowOptionPanel");
                }
            }
        }

		public virtual bool ShowBluetoothProgress
		{
			get
			{
				return showBluetoothProgress;
			}
			set
			{
				if (showBluetoothProgress != value)
				{
					showBluetoothProgress = value;
					RaisePropertyChanged("ShowBluetoothProgress");
				}
			}
		}

		public void ShowCustomConfirmation(string message, Action<bool> action, 
		                             string yesText = "Yes", string noText = "No", string title = null)
		{
            // Each dialog helper posts to the main thread and returns at once, without waiting for
            // the user. The answer reaches the callback later. An empty title falls back to the
            // app's dialog title.
            Device.BeginInvokeOnMainThread(async () =>
            {
				await dialog.ShowMessage(message, title.IsNotEmpty() ? title : TextResources.AppDialogTitle, 
				                   yesText, noText, action);
			});
		}
		public void ShowConfirmation(string message, Action<bool> action)
		{
            Device.BeginInvokeOnMainThread(async () =>
            {
				await dialog.ShowMessage(message, TextResources.AppDialogTitle, 
				                   "Yes", "No", action);
			});
		}
		public void ShowMessage(string message, System.Action action = null)
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				await dialog.ShowMessage(message, TextResources.AppDialogTitle, 
				                   "OK", action);
			});
		}

        public void CannotDisplayProblemMessage(ProblemView view)
        {
			Device.BeginInvokeOnMainThread(async () =>
			{
				// The message is formatted with three values: the problem's name, its hold setup
				// description and the user's own hold setup description.
				await dialog.ShowMessage(string.Format(TextResources.MessageLogbookProblemSelectedError, 
                                                       view.Name, view.Holdsetup.Description, 
				                                       App.MyMoonboard.Holdsetup.Description), 
                                         TextResources.AppDialogTitle, 
				                         "OK", null);
			});
        }

		public void UnknownProblemErrorMessage()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				await dialog.ShowMessage(TextResources.UnknownProblemErrorMessage, 
                                         TextResources.AppDialogTitle, 
				                         "OK", null);
			});
		}

		public void ShowNoConnectionMessage()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				await dialog.ShowMessage(TextResources.MessageNoConnection, 
                                         TextResources.AppDialogTitle, 
				                         "OK", null);
			});
		}

		public void ShowInvalidFieldsMessage()
		{
			Device.BeginInvokeOnMainThread(async () =>
            {
				await dialog.ShowMessage(TextResources.AlertInvalidOneOrMoreFields,
				                   TextResources.AppDialogTitle,
				                   "OK", null);
			});
		}

		public NavigationService NavigationService { get; private set; }

		public string ProgressMessage
        {
            get
            {
				return progressMessage;
            }

            set
            {
				progressMessage = value;
				RaisePropertyChanged("ProgressMessage");
            }
        }

		public bool ShowProgress
		{
			get
			{
				return showProgress;
			}

			set
			{
				showProgress = value;
				RaisePropertyChanged("ShowProgress");
			}
		}

		public void ShowProgressOnUIThread(bool show = false)
		{
            // With the default argument false, a call hides the overlay.
            Device.BeginInvokeOnMainThread(() =>
            {
				ShowProgress = show;
			});
		}

		public void RemoveLogin()
		{
			NavigationService.RemoveLoginFromNavigation();
		}

		public void NavigateBack()
        {
			NavigationService.GoBack();
        }

        protected bool CanDisplayProblem(int problemId)
        {
            // Compares holdsets by Description with a set difference. Example: the problem needs
            // {A, B} and the board has {A}, so MissingHoldsets is {B} and the result is false.
            var holdsets = App.Workunit.HoldsetRepository.GetHoldsetsForProblem(problemId);

			MissingHoldsets = holdsets.Select(it => it.Description)
			                   	.Except(App.MyMoonboard.Holdsets.Select(it => it.Description));

			return !MissingHoldsets.Any();
        }

		public static List<MoveView> GetMovesByProblemId(int Id, bool isMyProblem = false)
		{
			// The table name comes from one of two fixed literals; the id is bound through the "?"
			// placeholder. Only Id, Description, IsStart and IsEnd are copied into each MoveView.
			var table = isMyProblem ? "myproblemmove" : "move";
			var moves = new List<MoveView>();

			App.Workunit.MoveRepository
				.GetWithRawSql("select * from " + table + " where problem_id = ?", Id)
				.ForEach(m =>
				{
					var mv = new MoveView
					{
						Id = m.Id,
						Description = m.Description,
						IsStart = m.IsStart,
						IsEnd = m.IsEnd
					};

					moves.Add(mv);
				});

			return moves;
		}

		public virtual bool BluetoothConnected
		{
			get
            {
				return bluetoothConnected;
            }
			set
            {
                if (bluetoothConnected != value)
                {
					bluetoothConnected = value;
					RaisePropertyChanged("BluetoothConnected");
                }
            }
		}

		public bool BluetoothInitialized { get; set; }

		public ICommand BluetoothCommand
        {
            get
            {
				return bluetoothCommand ?? (bluetoothCommand = new RelayCommand(
					() =>
                    {
		                // Acts only while connected: asks for confirmation, then disconnects and
		                // clears the flag. While not connected the command does nothing.
		                if (BluetoothConnected)
		                {
							ShowConfirmation(TextResources.ConfirmDisconnectFromBluetoothLE, 
                                             disconnect => {
								if (disconnect)
								{
									App.BluetoothSystem.Disconnect();
                                    BluetoothConnected = false;
								}
							});
		                }
                    }));
            }
        }

		public ICommand CancelBluetoothCommand
		{
			get
			{
                return cancelBluetoothCommand ?? (cancelBluetoothCommand = new RelayCommand(
					() =>
					{
						// Disconnects without asking and hides the connection progress, for use
						// while a connect is still pending.
						App.BluetoothSystem.Disconnect();

						ShowBluetoothProgress = false;
					}));
			}
		}

		public ICommand LightupCommand
		{
			get
			{
                return lightupCommand ?? (lightupCommand = new RelayCommand<string>(
					it =>
                    {
		                // The parameter is ignored; the whole current problem is lit.
		                ConnectBluetooth();
		            }));
			}
		}

		public void ConnectBluetooth()
		{
            // Unsupported, unauthorised and powered-off adapters are reported and stop here. Any
            // other state continues.
            switch (App.BluetoothSystem.State)
            {
                case ConnectionState.Unsupported:
                case ConnectionState.Unauthorized:

					ShowMessage(TextResources.MessageBluetoothLENotSupported);
                    return;

                case ConnectionState.PoweredOff:

					ShowMessage(TextResources.MessageBluetoothLEPoweredOff);
                    return;
            }

			// Without a problem that can be lit, shows the no-moves message. When already
			// connected, sends moves at once. Otherwise, after confirmation, subscribes this
			// instance if needed, shows progress, takes ownership and starts Connect; the
			// DidConnect handler then sends the moves.
			if (CurrentProblem.IsNotNull() && CurrentProblem.IsValidForLightingUp)
			{
				if (!App.BluetoothSystem.IsConnected)
                {
                    ShowConfirmation(TextResources.ConfirmConnectToBluetoothLE, 
                                      connect => {
                                          if (connect)
                                          {
                                              if (!BluetoothInitialized)
                                              {
                                                  InitializeBluetooth();
                                              }

											  ShowBluetoothProgress = true;
                                              bluetoothOwner = this;
                                              App.BluetoothSystem.Connect();
                                          }
                                      });
				}
				else
				{
					SendMoves();
				}
			}
			else
			{
				ShowMessage(TextResources.MessageLightsOnNoMoves);
			}
		}

		public void InitializeBluetooth()
		{
            // Handlers attach to the shared Bluetooth system, so every initialised instance
            // receives every event. BluetoothInitialized keeps one instance from subscribing
            // twice.
            App.BluetoothSystem.DidConnect += BluetoothSystem_DidConnect;

			App.BluetoothSystem.StateChanged += BluetoothSystem_StateChanged;

            App.BluetoothSystem.DidDisconnect += (object sender, ConnectionState e) =>
            {
				BluetoothConnected = false;
				ShowBluetoothProgress = false;
			};

            App.BluetoothSystem.DidFailToConnect += (object sender, ConnectionState e) =>
			{
				// Only the owner asks whether to retry. Both flags are reset after the user
				// answers, whatever the choice.
				if (bluetoothOwner != this) return;
				ShowConfirmation(BluetoothLE.GetMessageForState(e) + ". Try again?", 
								 connect => {

									 ShowBluetoothProgress = false;
									 BluetoothConnected = false;

									 if (connect)
									 {
										 App.BluetoothSystem.Connect();
									 }

								 });
			};

			App.BluetoothSystem.DidNotFindPeripheral += (object sender, EventArgs e) =>
            {
				var message = TextResources.MessageBluetoothLEMooboardNotFound;

                switch (Device.RuntimePlatform)
                {
                    case "Android":
						// Android gets an extra sentence appended to the message. Progress is
						// hidden on every subscribed instance, but only the owner shows the
						// message.
						message += " " + TextResources.MessageBluetoothLEMooboardNotFoundAndroid;
                        break;
                }

                if (bluetoothOwner == this) ShowMessage(message);

				ShowBluetoothProgress = false;

            };

			App.BluetoothSystem.FoundMutipleMoonBoards += (sender, e) =>
            {
				ShowBluetoothProgress = false;
		    };

			BluetoothInitialized = true;
		}

		public void SendMoves()
		{
            // A null CurrentProblem makes the comparison false, so it gets the no-moves message.
            // Example: ProblemMovesTolist returning ["12","45"] sends "l#12,45#".
            if (CurrentProblem?.Moves.Count > 0)
			{
				var data = App.MoonboardSystem.ProblemMovesTolist(CurrentProblem);
				App.BluetoothSystem.SendData("l#" + string.Join(",", data) + "#");
			}
			else
			{
				ShowMessage(TextResources.MessageLightsOnNoMoves);
			}
		}

		public void SendMove(string locationIndex)
		{
			// Uses the same framing for a single index; a null or empty index sends nothing.
			if (locationIndex.IsNotEmpty())
			{
				App.BluetoothSystem.SendData("l#" + locationIndex + "#");
			}
		}

		void BluetoothSystem_DidConnect(object sender, EventArgs e)
		{
			// Every subscribed instance marks itself connected, but only the owner sends the
			// current problem's moves.
			ShowBluetoothProgress = false;
			BluetoothConnected = true;

			if (bluetoothOwner == this) SendMoves();
		}

		void BluetoothSystem_StateChanged(object sender, ConnectionState e)
		{
			ShowBluetoothProgress = false;

			// Any state other than PoweredOn marks this instance disconnected. Only the owner
			// shows the state's message, with an empty string when GetMessageForState returns
			// null.
			if (e != ConnectionState.PoweredOn)
			{
                BluetoothConnected = false;

				if (bluetoothOwner == this) ShowMessage(BluetoothLE.GetMessageForState(e) ?? "");
			}
		}

		public string SummaryTitle
        {
            get
            {
				return summaryTitle;
            }
            set
            {
                summaryTitle = value;
				RaisePropertyChanged("SummaryTitle");
            }
        }

		public int SummaryTotal
		{
			get
			{
				return summaryTotal;
			}
			set
			{
				summaryTotal = value;
                RaisePropertyChanged("SummaryTotal");
			}
		}

		public string SummaryText
		{
			get
			{
				return summaryText;
			}
			set
			{
				summaryText = value;
				RaisePropertyChanged("SummaryText");
			}
		}

		public double SummaryMax
		{
			get
			{
				return summaryMax;
			}
			set
			{
                summaryMax = value;
				RaisePropertyChanged("SummaryMax");
			}
		}

		/// <summary>
		/// Added to the largest bar value when SummaryMax is set.
		/// </summary>
		const int summaryBuffer = 2;

		public List<ChartView> LogbookMoreThanThreeTries
		{
			get
			{
				return this.logbookMoreThanThreeTries;
			}
			set
			{
				this.logbookMoreThanThreeTries = value;
				RaisePropertyChanged("LogbookMoreThanThreeTries");
			}
		}

		public List<ChartView> LogbookThirdTries
		{
			get { return this.logbookThirdTries; }
			set
			{
				logbookThirdTries = value;
				RaisePropertyChanged("LogbookThirdTries");
			}
		}

		public List<ChartView> LogbookSecondTries
		{
			get { return this.logbookSecondTries; }
			set
			{
				logbookSecondTries = value;
				RaisePropertyChanged("LogbookSecondTries");
			}
		}

		public List<ChartView> LogbookFlashes
		{
			get { return this.logbookFlashes; }
			set
			{
				logbookFlashes = value;
				RaisePropertyChanged("LogbookFlashes");
			}
		}
		protected IEnumerable<ChartView> RenderGradeSummary(IEnumerable<LogbookDataChartView> data)
		{
			// The four try series are cleared so only the single grade series is left bound.
			LogbookFlashes = null;
			LogbookSecondTries = null;
			LogbookThirdTries = null;
			LogbookMoreThanThreeTries = null;

			// Entries are grouped by grade, converted to V grades when enabled, and totals summed.
			// Every grade in AllGrades with no entry then gets a zero bar. Example: 6A totals 2
			// and 1 and a 7A total of 3 give bars 6A=3 and 7A=3, so SummaryMax is 3+2=5 and
			// SummaryTotal is 6.
			var barData = data.GroupBy(g => App.MyMoonboard.UseVGrade ? 
									   GradeView.FontGradeToVGrade(g.Grade) 
									   : g.Grade)
							  .Select(it => new ChartView(it.Key, it.Sum(s => s.Total))).ToList();

			GradeView.AllGrades.Where(it => !barData.Any(t => t.Name == it))
			                   .ForEach(mg => barData.Add(new ChartView(mg, 0)));
		
			var orderedData = barData.OrderBy(it => it.Name, new AllGradeComparer());

			SummaryMax = orderedData.Max(it => it.Value) + summaryBuffer;
			SummaryTotal = orderedData.Sum(it => it.Value);

			return orderedData;
		}

		protected IEnumerable<ChartView> RenderTrySummary(IEnumerable<LogbookDataChartView> data)
		{
			// The returned series holds only zero values, one per grade; the counts are in the
			// four try series set below.
			var barData = GradeView.AllGrades.Select(it => new ChartView(it, 0));

			LogbookFlashes = GetTrySummary("Flashed", data);
			LogbookSecondTries = GetTrySummary("2nd try", data);
			LogbookThirdTries = GetTrySummary("3rd try", data);
			LogbookMoreThanThreeTries = GetTrySummary("more than 3 tries", data);

			// Adds up each series' maximum so one grade's stacked bar fits. Example: maxima 4, 2,
			// 1 and 0 give 7, plus the buffer, so 9.
			SummaryMax = LogbookFlashes.Max(it => it.Value) + LogbookSecondTries.Max(it => it.Value) +
				LogbookThirdTries.Max(it => it.Value) + LogbookMoreThanThreeTries.Max(it => it.Value) + summaryBuffer;

			SummaryTotal = LogbookFlashes.Sum(it => it.Value) + LogbookSecondTries.Sum(it => it.Value) +
				LogbookThirdTries.Sum(it => it.Value) + LogbookMoreThanThreeTries.Sum(it => it.Value);

			return barData.OrderBy(it => it.Name, new AllGradeComparer());
		}

		private List<ChartView> GetTrySummary(string attempts,
			IEnumerable<LogbookDataChartView> data)
		{
			// Matches NumberOfTries exactly against the given label, then groups, fills missing
			// grades with zeros and sorts like RenderGradeSummary.
			var temp = data.Where(it => it.NumberOfTries == attempts)
					   .GroupBy(g => App.MyMoonboard.UseVGrade ? 
								GradeView.FontGradeToVGrade(g.Grade) : g.Grade)
					   .Select(it => new ChartView(it.Key, it.Sum(s => s.Total)))
					   .ToList();

			GradeView.AllGrades.Where(it => !temp.Any(t => t.Name == it))
							   .ForEach(mg => temp.Add(new ChartView(mg, 0)));

			return temp.OrderBy(it => it.Name, new AllGradeComparer()).ToList();
		}

		public ObservableCollection<ChartView> LogbookSummary
        {
			get
            {
				return logbookSummary;
            }
            set
            {
				logbookSummary = value;
				RaisePropertyChanged("LogbookSummary");
            }
        }

		public ICommand RemoveMyProblemCommand
		{
			get
			{
				return removeMyProblemCommand ?? (removeMyProblemCommand = new RelayCommand<ProblemView>(
                    view => {
                        RemoveMyProblem(view);
				    }));
			}
		}
		private void RemoveMyProblem(ProblemView view)
		{
            if (view.IsNotNull())
            {
                // After confirmation, and only when online, the server is asked to remove the
                // problem. Success deletes the local copy and shows the server's message. An error
                // response shows its message, or a generic one, and offers to delete only the
                // local copy. The finally block hides progress even if the call throws.
                ShowConfirmation(string.Format(TextResources.MessageRemoveProblem, view.Name),
                                 async (remove) => {
                                     if (remove)
                                     {
                                         if (App.IsConnected)
                                         {
                                             ProgressMessage = "Please wait...";
                                             ShowProgress = true;

                                             try
                                             {
                                                 var r = await RestApi.Instance.RemoveMyProblemAsync(view);

                                                 if (r != null && r.Status == ApiStatus.Ok)
                                                 {
                                                     DeleteMyProblem(view);
                                                     ShowMessage(r.Message);
                                                 }
                                                 else if (r.IsNotNull())
                                                 {
                                                     var message = r.Message.IsNotEmpty() ? r.Message : TextResources.MessageUnknownError;

                                                     ShowConfirmation(message + Environment.NewLine + Environment.NewLine +
                                                                      string.Format(TextResources.MessageRemoveLocalProblem, view.Name),
                                                                      removeLocal =>
                                                                      {
                                                                          if (removeLocal)
                                                                          {
                                                                              DeleteMyProblem(view);
                                                                          }
                                                                      });
                                                 }
                                             }
                                             finally
                                             {
                                                 ShowProgress = false;
                                             }
                                         }
                                         else
                                         {
                                             ShowNoConnectionMessage();
                                         }
                                     }
                                 });
            }
		}

		private void DeleteMyProblem(ProblemView view)
		{
			// Deletes by local Id and clears MyProblems so its rows are fetched again, then clears
			// CurrentProblem when it is the deleted one.
			App.Workunit.MyProblemRepository.Delete(view.Id);

			// Refresh My Problems
			MyProblems.Clear();
			RaisePropertyChanged("MyProblems");

			// Clear current problem if belongs to my problems
			if (CurrentProblem.IsNotNull() && CurrentProblem.Id == view.Id)
			{
				CurrentProblem = null;
			}

			// The other view model's list is cleared only if it is already loaded. GetType() must
			// match exactly, so subclasses do not sync.
			if (GetType() == typeof(MoonboardViewModel) && App.IsLoaded<ProblemManagerViewModel>())
			{
				App.Locator.ProblemManager.MyProblems.Clear();
			}
			else if (GetType() == typeof(ProblemManagerViewModel) && App.IsLoaded<MoonboardViewModel>())
			{
				App.Locator.Moonboard.MyProblems.Clear();
			}
		}

		public VirtualizingObservableCollection<ProblemView> MyProblems
		{
			get
			{
                // Created on first read as a paged, virtualising collection over the user's own
                // problems.
                if (myProblems.IsNull())
                {
					var source = new MyProblemViewSource();
					myProblems = new VirtualizingObservableCollection<ProblemView>(new PaginationManager<ProblemView>(source, null, null, 20, 100, -1, -1, ""));
                }

				return myProblems;
			}
		}

		public ICommand LoadDirectoryCommand
		{
			get
			{
                return loadDirectoryCommand ?? (loadDirectoryCommand = new RelayCommand(
					async () => {

						// On success the directory is sorted by country, then name, handed to the
						// directory view model and opened. The return still runs the finally
						// block, which hides progress. A null or empty result shows the failure
						// message.
						if (App.IsConnected)
						{
                            ProgressMessage = "Loading directory...";
                            ShowProgressOnUIThread(true);

							try
							{
								var items = await RestApi.Instance.GetMoonBoardDirectoryAsync();

                                if (items.IsNotNullAndHasItems())
                                {
									App.Locator.MoonBoardDirectory.MoonBoardDirectoryItems = new ObservableCollection<MoonBoardDirectoryView>(
									   items.OrderBy(it => it.Country).ThenBy(o => o.Name));
		
									await NavigateToAsync("MoonBoardDirectory");

									return;
                                }

								ShowMessage(TextResources.MessageFailedToLoadDirectory);
							}
							finally
							{                 
								ShowProgressOnUIThread();
							}
                         }
						else
						{
							ShowNoConnectionMessage();
						}
                    }));  
            }
		}
	}
}
