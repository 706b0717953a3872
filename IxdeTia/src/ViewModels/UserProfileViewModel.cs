/*
 * Loads one climber's profile from the REST API and turns it into bindable state for the profile
 * page: flags, the highest logbook problem, a per-grade try chart and the last session's entries
 * grouped by day. UserId must be set before GetUserProfileAsync runs, since both the API call and
 * the local SQL counts use it. GetUserProfileAsync is driven by RefreshCommand and fills
 * UserProfile first. RenderUserBenchmarkChart and RenderLastSession then read from it, and the
 * last-session entries they build become the input that ProblemSelectedCommand uses to open a
 * problem on the Moonboard page.
 */
using IxdeTia.Comparers;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.Shared.Views;
using IxdeTia.Shared;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using System;
using IxdeTia.Pages;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using IxdeTia.Data.Entities;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;

namespace IxdeTia.ViewModels
{
    public class UserProfileViewModel : BaseViewModel
    {
        #region Public properties
        public string UserId { get; set; }

        bool hasNoLogbook;
        public bool HasNoLogbook
        {
            get => hasNoLogbook;
            set
            {
                hasNoLogbook = value;
                RaisePropertyChanged("HasNoLogbook");
            }
        }

        ProblemView highestProblem;
        public ProblemView HighestProblem
        {
            get => highestProblem;
            set
            {
                highestProblem = value;
                RaisePropertyChanged("HighestProblem");
            }
        }

        bool userHasSetProblems;
        public bool UserHasSetProblems
        {
            get => userHasSetProblems;
            set
            {
                userHasSetProblems = value;
                RaisePropertyChanged("UserHasSetProblems");
            }
        }

        bool hasBio;
        public bool HasBio
        {
            get => hasBio;
            set
            {
                hasBio = value;
                RaisePropertyChanged("HasBio");
            }
        }

        bool userHasLogbookSummary;
        public bool UserHasLogbookSummary
        {
            get => userHasLogbookSummary;
            set
            {
                userHasLogbookSummary = value;
                RaisePropertyChanged("UserHasLogbookSummary");
            }
        }

        /// <summary>
        /// The getter creates an empty collection on first read without raising a change, so
        /// bindings never see null.
        /// </summary>
        ObservableCollection<LogbookSummaryView> lastLogbookEntry;
        public ObservableCollection<LogbookSummaryView> LastLogbookEntry
        {
            get
            {
                if (lastLogbookEntry.IsNull())
                {
                    lastLogbookEntry = new ObservableCollection<LogbookSummaryView>();
                }
                return lastLogbookEntry;
            }
            set
            {
                lastLogbookEntry = value;
                RaisePropertyChanged("LastLogbookEntry");
            }
        }

        UserProfileView userProfile;
        public UserProfileView UserProfile
        {
            get => userProfile;
            set
            {
                userProfile = value;
                RaisePropertyChanged("UserProfile");
            }
        }  
        #endregion

        #region Commands
        ICommand problemsByUserCommand;
        public ICommand ProblemsByUserCommand => problemsByUserCommand ??
            (problemsByUserCommand = new RelayCommand(async () =>
            {
                // Lists are reset and the current problem cleared before the setter filter is
                // applied, so the Moonboard page opens showing only this user's problems.
                App.ResetAllLists();
                App.Locator.Moonboard.CurrentProblem = null;
                await App.Locator.Moonboard.ApplyFilterBySetterAsync(SetterView.FromUserId(UserId));
                await NavigateToAsync(NavigationPages.Moonboard);
            }));

        ICommand tryHighestProblemCommand;
        public ICommand TryHighestProblemCommand => tryHighestProblemCommand ??
            (tryHighestProblemCommand = new RelayCommand(async () =>
            {
                try
                {
					// A problem is shown only when its hold setup matches the current board setup
					// and CanDisplayProblem agrees. Otherwise the user gets a message naming the
					// missing hold sets or the mismatch.
					if (HoldsetupView.EqualsHoldsetup(HighestProblem.Holdsetup.Description))
					{
						if (CanDisplayProblem(HighestProblem.Id))
						{
							App.ResetAllLists();
							App.Locator.Moonboard.DisplayProblem(HighestProblem, true);
							await NavigateToAsync(NavigationPages.Moonboard);
						}
						else
						{
							ShowMessage(string.Format(TextResources.MessageLogbookHoldsetError, string.Join(", ", MissingHoldsets.Select(it => it)), App.MyMoonboard.Holdsetup.Description));
						}
					}
					else
					{
						CannotDisplayProblemMessage(HighestProblem);
					}
				}
                catch (NullReferenceException)
                {
                    UnknownProblemErrorMessage();
                }
            }));

        ICommand problemSelectedCommand;
        public ICommand ProblemSelectedCommand => problemSelectedCommand ??
            (problemSelectedCommand = new RelayCommand<LogbookEntryView>(async (LogbookEntryView entry) =>
            {
                // A null selection does nothing.
                if (entry.IsNotNull())
                {
                    if (HoldsetupView.EqualsHoldsetup(entry.Problem.Holdsetup.Description))
                    {
                        if (CanDisplayProblem(entry.Problem.Id))
                        {
                            // Collects the problems from the selected entry's day group, so the
                            // Moonboard page can step through that day's problems.
                            var list = new ObservableCollection<ProblemView>(entry.BelongsToList.Select(p => p.Problem));
                            entry.BelongsToList.ForEach(e =>
                            {
                                // Siblings that can be displayed get the shared list only if they
                                // don't already belong to one. Siblings that can't be displayed
                                // are removed from the list.
                                if (CanDisplayProblem(e.Problem.Id))
                                {
                                    if (e.Problem.BelongsToList.IsNull())
                                    {
                                        e.Problem.BelongsToList = list;
                                    }
                                }
                                else
                                {
                                    list.Remove(e.Problem);
                                }
                            });

                            App.ResetAllLists();
                            App.Locator.Moonboard.CloseAllPanels();
                            App.Locator.Moonboard.DisplayProblem(entry.Problem, true);

                            // If the Moonboard view model isn't loaded and the previous page was
                            // the Moonboard, the app goes back to it rather than pushing a new
                            // one.
                            if (!App.IsLoaded<MoonboardViewModel>() && PreviousPage.GetType() == typeof(Pages.Moonboard))
                                NavigateBack();
                            else
                                await NavigateToAsync(NavigationPages.Moonboard).ConfigureAwait(false);
                        }
                        else
                        {
                            ShowMessage(string.Format(TextResources.MessageLogbookHoldsetError, string.Join(", ", MissingHoldsets.Select(it => it)), App.MyMoonboard.Holdsetup.Description));
                        }
                    }
                    else
                    {
                        CannotDisplayProblemMessage(entry.Problem);
                    }
                }
            }));
        #endregion

        #region Icommands

        ICommand refreshCommand;
        public ICommand RefreshCommand => refreshCommand ??
            (refreshCommand = new RelayCommand(async () =>
            {
                // Skips the call when a refresh is already in progress. The finally block hides
                // the progress indicator and clears IsRefreshing even if loading throws.
                if (!IsRefreshing)
                {
                    try
                    {
                        // ShowProgress is a bound property, so it is set on the main thread.
                        Device.BeginInvokeOnMainThread(() => ShowProgress = true);

                        await DeviceHelper.Execute(async () => await GetUserProfileAsync().ConfigureAwait(false));
                    }
                    finally
                    {
                        Device.BeginInvokeOnMainThread(() => ShowProgress = false);
                        IsRefreshing = false;
                    }
                }
            }));
        #endregion

        #region private methods
        public async Task GetUserProfileAsync()
        {
            try
            {
                if (App.IsConnected)
                {
                    HasError = false;

                    // Writes the backing field, so no UserProfile change is raised until the
                    // profile has been fully prepared at the end of the method.
                    userProfile = await RestApi.Instance.GetMoonboardUserProfileAsync(UserId);

                    // A missing profile sets an error and returns before any derived state is
                    // touched, so values from an earlier load stay in place.
                    if (UserProfile.IsNull())
                    {
                        HasError = true;
                        ErrorMessage = TextResources.MessageNoUserProfileFound;
                        return;
                    }

                    RenderUserBenchmarkChart();
                    RenderLastSession();

                    // Counts the problems this user set in the local database. Single quotes in
                    // the id are doubled so it stays inside the SQL string literal, and a null id
                    // is treated as empty.
                    UserHasSetProblems = App.Workunit.ProblemRepository.CountWithSql("select count(*) from problem where setbyid = '" + (UserId ?? string.Empty).Replace("'", "''") + "'") > 0;
                    UserHasLogbookSummary = UserProfile.LogbookSummary.IsNotNull();
                    HasBio = UserProfile.BiographicalInfo.IsNotEmpty();

                    // Turns the relative image path from the API into a full URL. Each fetch
                    // returns a new profile, so the prefix is added once per load.
                    UserProfile.ImageUrl = TextResources.MoonWebSiteRoot + UserProfile.ImageUrl;

                    // HighestProblem is only replaced when a summary exists, so without one it
                    // keeps any earlier value.
                    if (UserHasLogbookSummary)
                    {
                        HighestProblem = ProblemView.FromEntity(App.Workunit.ProblemRepository.FindBySql("select * from problem where apiid = ?", UserProfile.LogbookSummary.ProblemId));
                    }

                    RaisePropertyChanged("UserProfile");
                }
                else
                {
                    HasError = true;
                    ErrorMessage = TextResources.MessageNoConnection;
                }
            }
            finally
            {
                // Clears the loading indicator on every exit path, including no connection, a
                // missing profile or an exception.
                ShowProgress = false;
            }
        }

        public void RenderLastSession()
        {
            // Groups the last session by climb date, newest first, into one expanded
            // LogbookSummaryView per day. A null or empty session only sets HasNoLogbook and
            // leaves LastLogbookEntry unchanged.
            if (UserProfile.LastSession.IsNotNull() && UserProfile.LastSession.Count() > 0)
            {
                // Sets the backing field directly, so no change is raised for this false value.
                hasNoLogbook = false;
                var logbookcache = new List<LogbookSummaryView>();
                var logbookGroup = UserProfile.LastSession.GroupBy(it => it.DateClimbed).OrderByDescending(o => o.Key).ToList();
                if (logbookGroup.Count > 0)
                {
                    var count = 0;
                    logbookGroup.ForEach(g =>
                    {
                        var temp = new LogbookSummaryView { DateClimbed = g.Key, IsExpanded = true };
                        g.ForEach(e =>
                        {
                            // Entries whose problem can't be resolved from its API id are skipped.
                            // A day whose entries are all skipped still appears as an empty group.
                            var problem = ProblemView.FromApiId(e.ProblemApiId);
                            if (problem.IsNotNull())
                            {
                                var log =
                                    new LogbookEntryView
                                    {
                                        ApiId = e.LogbookApiId,
                                        Comment = e.Comment,
                                        Rating = e.Rating,
                                        Grade = App.MyMoonboard.UseVGrade ? GradeView.FontGradeToVGrade(e.Grade) : e.Grade,
                                        Problem = problem,
                                        DateClimbed = e.DateClimbed,
                                        NumberOfTries = e.NumberOfTries,
                                        IsOthers = App.Climber.UserId == UserId ? false : true
                                    };

                                // On another user's profile, the first-ascender flag is cleared so
                                // it is not shown as the viewer's own.
                                if (log.Problem.FirstAscender && log.IsOthers)
                                {
                                    log.Problem.FirstAscender = false;
                                }
                                if (log.IsInLogbook(e.ProblemApiId))
                                {
                                    log.HasRepeated = true;
                                }

                                // Links each entry back to its day group; ProblemSelectedCommand
                                // later reads this link to build the sibling problem list.
                                log.BelongsToList = temp;
                                temp.Add(log);
                                count++;
                            }
                        });
                        logbookcache.Add(temp);
                    });

                    LastLogbookEntry = new ObservableCollection<LogbookSummaryView>(logbookcache);
                }
            }
            else
            {
                HasNoLogbook = true;
            }
        }

        void RenderUserBenchmarkChart()
        {
            // Builds four series, one per try category, each holding one point per grade.
            // SummaryMax becomes the sum of each series' peak value: for example, peaks of 5
            // flashes, 3 second tries, 1 third try and 2 longer attempts give 11.
            if (UserProfile.LogbookTrySummary.IsNotNull())
            {
                var trySummary = GradeView.All.Select(it => new LogbookEntryView { Problem = new ProblemView { Grade = it } });
                // Reset before the += below, so repeated loads do not add up.
                SummaryMax = 0;
                LogbookFlashes = GetTrySummary("Flashed", UserProfile.LogbookTrySummary);
                LogbookSecondTries = GetTrySummary("2nd try", UserProfile.LogbookTrySummary);
                LogbookThirdTries = GetTrySummary("3rd try", UserProfile.LogbookTrySummary);
                LogbookMoreThanThreeTries = GetTrySummary("more than 3 tries", UserProfile.LogbookTrySummary);

                // Max does not fail on an empty series here, because GetTrySummary pads each
                // series with every grade in GradeView.All.
                SummaryMax += LogbookFlashes.Max(it => it.Value) + LogbookSecondTries.Max(it => it.Value) + LogbookThirdTries.Max(it => it.Value) +
                    LogbookMoreThanThreeTries.Max(it => it.Value);

                // One point per grade, ordered by GradeComparer. Its value counts the entries in
                // that grade whose problem ApiId is above zero.
                var groupLogbookSummary = trySummary.GroupBy(g => g.Problem.Grade).OrderBy(it => it.Key, new GradeComparer());

                var dataPoints = new List<ChartView>();

                groupLogbookSummary.ForEach(d =>
                {
                    var data = new ChartView(d.Key.ToString(), d.Count(it => it.Problem.ApiId > 0));
                    dataPoints.Add(data);
                });

                LogbookSummary = dataPoints.ToObservableCollection();
            }
        }

        List<ChartView> GetTrySummary(string attempts, IEnumerable<LogbookTrySummaryView> data)
        {
            // Keeps the rows whose NumberOfTries label matches the category text exactly, for
            // example "Flashed".
            var dataToFind = data.Where(it => it.NumberOfTries == attempts).ToList();

            // Grades with no row in this category are padded in below, so every series has a point
            // for each grade.
            var gradesToAdd = GradeView.All.Where(it => !dataToFind.Any(t => t.Grade == it));

            var logbookViews = dataToFind.Select(it => new LogbookEntryView
            {
                Grade = App.MyMoonboard.UseVGrade ? GradeView.FontGradeToVGrade(it.Grade) : it.Grade,
                ApiId = it.Total,
            }).ToList();

            gradesToAdd.ForEach(mg => logbookViews.Add(new LogbookEntryView
            {
                Grade = mg,
            }));

            // Groups by grade, sorts the groups with GradeComparer and takes the first entry's
            // value. For example, grade G with Total 4 gives the point (G, 4), while a padded
            // grade gets its entry's default ApiId. If two rows share a grade, only the first one
            // counts.
            var groupLogbookSummary = logbookViews.GroupBy(g => g.Grade).OrderBy(it => it.Key, new GradeComparer()).Select(d => new ChartView(d.Key.ToString(), d.Select(it => it.ApiId).First())).ToList();

            return groupLogbookSummary;
        }
        #endregion

        public UserProfileViewModel(GalaSoft.MvvmLight.Views.INavigationService navigationService) : base(navigationService)
        {
            ProgressMessage = "Loading user profile...";
            // The page starts in the loading state, which stays until GetUserProfileAsync clears
            // it in its finally block.
            ShowProgress = true;
        }
    }
}
