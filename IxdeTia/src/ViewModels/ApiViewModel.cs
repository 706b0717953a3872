/*
 * Pulls board data from the REST API into the local database and pushes local list edits back.
 * Most pulls read one or more marks from App.Settings (a last-inserted, last-updated or
 * last-deleted date, or a last problem id) and send them with the request. Each returned batch is
 * written inside one transaction, and the marks are then moved forward and saved. CallApiAsync
 * runs the full sequence: hold setups first, because problem import looks up stored setups and
 * hold sets, then problems, and only if both succeed the logbook, lists, contacts and the user's
 * own problems. PollApiAsync is the lighter repeating path: a problem pull, then a push of pending
 * list changes. Progress text is posted to the main thread through UpdateProgress, and every
 * method swallows its own exceptions and reports them as false or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using IxdeTia.Data.Entities;
using IxdeTia.DataSources;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.Shared;
using IxdeTia.Shared.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Views;

namespace IxdeTia.ViewModels
{
    /// <summary>
    /// Most sync methods are independent of one another, but FirstRun and HasNewLogbookEntries are
    /// instance state set by one call and left for other code to read.
    /// </summary>
    public class ApiViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised once for every problem view that CallGetProblemsAsync processes, from inside the
        /// write transaction. The same ProgressEventArgs instance is reused for the whole call,
        /// with Done and Total overwritten each time, so a handler should copy the values rather
        /// than keep the object.
        /// </summary>
        public event EventHandler<ProgressEventArgs> OnUpdateProgress;
        /// <summary>
        /// Set by CallGetUserLogbookAsync to whether the last non-null logbook response had any
        /// entries. It is left unchanged when that response is null or the request throws.
        /// </summary>
        public bool HasNewLogbookEntries { get; set; }

        /// <summary>
        /// True only while CallApiAsync is running; its finally block resets it.
        /// CallGetProblemsAsync receives firstRun as a parameter and does not read this property.
        /// </summary>
        public bool FirstRun { get; set; }

        /*********** CONSTRUCTOR ***********/
        public ApiViewModel(INavigationService navigationService) : base(navigationService)
        {

        }

        #region POLL
        /// <summary>
        /// Does nothing when a request is already running, the device is offline, the user has not
        /// logged in or upgraded, or there is no refresh token. Every exception is discarded, so a
        /// caller cannot tell whether anything was sent or received.
        /// </summary>
        public async Task PollApiAsync()
        {
            try
            {
                if ((RestApi.Instance.IsBusy) || (!App.IsConnected) || (!App.Settings.HasLoggedIn) || (!App.Settings.HasUpgraded)
                    || (!App.Settings.RefreshToken.IsNotEmpty()))
                {
                    return;
                }

                // CallGetProblemsAsync catches its own errors and returns null, so a failed
                // problem pull does not stop the list push that follows.
                await CallGetProblemsAsync().ConfigureAwait(false);

                await PushMyListsAsync().ConfigureAwait(false);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends local list changes to the server. Lists marked Notset or Updated are added. Deleted
        /// lists are sent to the remove call. A row changes locally only when the server answers
        /// OK.
        /// </summary>
        public async Task PushMyListsAsync()
        {
            // When offline, no row is touched and every pending row keeps its state, so the next
            // call picks it up again.
            if (App.IsConnected)
            {
                // ifnull maps a null state to 0 before the comparison, so rows that never had a
                // state set can match State.Notset.
                List<MyList> myLists = App.Workunit.MyListRepository.GetWithRawSql("select * from mylist " +
                                "where state = ? or state = ? " +
                                "or ifnull(state, 0) = ?", State.Updated, State.Deleted, State.Notset);

                // Rows are sent one at a time, each request awaited before the next. A null or
                // non-OK answer leaves the row's state unchanged, so it is selected again on the
                // next push.
                if (myLists.IsNotNull() && myLists.Count > 0)
                {
                    foreach (MyList myList in myLists)
                    {
                        switch (myList.State)
                        {
                            case State.Notset:
                            case State.Updated:
                                // The whole list is sent. On an OK answer the server's ApiId is
                                // stored and the row becomes Synced, which drops it from the next
                                // push's query. An OK answer must carry an ApiId, because .Value
                                // is read directly.
                                var retAdd = await RestApi.Instance.AddMoonboardListAsync(myList.MyListToAPIListView())
                                                        .ConfigureAwait(false);

                                if (retAdd.IsNotNull() && retAdd.Status == ApiStatus.Ok)
                                {
                                    if (myList.State == State.Updated || myList.State == State.Notset)
                                    {
                                        myList.ApiId = retAdd.ApiId.Value;
                                        myList.State = State.Synced;

                                        App.Workunit.MyListRepository.Update(myList);
                                    }
                                    else App.Workunit.MyListRepository.Delete(myList.Id);
                                }
                                
                                break;
                            // A list marked Deleted locally is sent to the remove call rather than
                            // the add call.
                            case State.Deleted:
                                var ret = await RestApi.Instance.RemoveFromMoonboardListAsync(myList.MyListToAPIListView())
                                                        .ConfigureAwait(false);

                                // On an OK answer the row is still in the Deleted state, so it
                                // takes the else branch and the local row is removed by its
                                // primary key.
                                if (ret.IsNotNull() && ret.Status == ApiStatus.Ok)
                                {
                                    if (myList.State == State.Updated || myList.State == State.Notset)
                                    {
                                        myList.ApiId = ret.ApiId.Value;
                                        myList.State = State.Synced;

                                        App.Workunit.MyListRepository.Update(myList);
                                    }
                                    else App.Workunit.MyListRepository.Delete(myList.Id);
                                }
                                break;
                        }
                    }
                }
            }
        }

        #endregion

        #region CALL API

        /// <summary>
        /// Returns true only when both hold setups and problems succeed. The results of the
        /// logbook, lists, contacts and my-problems calls are not checked. If a request is already
        /// running, it returns false without syncing anything. ShowProgress is set before that
        /// check, so the finally block still resets both ShowProgress and FirstRun.
        /// </summary>
        public async Task<bool> CallApiAsync(bool withProgress = true, bool firstRun = false)
        {
            ShowProgress = withProgress;
            try
            {
                if (!RestApi.Instance.IsBusy)
                {
                    FirstRun = firstRun;

                    bool success = false;

                    // Problem import gets each problem's local setup id by running
                    // App.Holdsetups.First on the setup description, which throws when no stored
                    // setup matches. Hold setups therefore have to be stored before any problem
                    // page is written.
                    success = await CallGetHoldsetsAsync().ConfigureAwait(false);

                    if (success)
                    {
                        var problems = await CallGetProblemsAsync(firstRun).ConfigureAwait(false);

                        // A null list means the problem pull failed. An empty list, meaning
                        // nothing new, still counts as success.
                        success = problems.IsNotNull();

                        if (success)
                        {
                            // These three calls always pass true, whatever firstRun was, so their
                            // per-item progress text appears on every full sync.
                            await CallGetUserLogbookAsync(true).ConfigureAwait(false);
                            await CallGetUserListsAsync(true).ConfigureAwait(false);

                            await CallGetMoonBoardContactsAsync(true).ConfigureAwait(false);

                            // This call writes its progress text on every item, with no first-run
                            // check.
                            await CallGetMyProblemsAsync().ConfigureAwait(false);
                        }
                    }

                    return success;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // The finally block runs on every path, including the early false return when the
                // API is busy and the catch path.
                FirstRun = false;
                ShowProgress = false;
            }
        }

        /// <summary>
        /// The public entry point for an incremental problem pull. Because firstRun is false, newly
        /// inserted problems are returned alongside updated ones unless isResettingCache is true.
        /// With isResettingCache true, progress goes to the alternate ProgressMessage target in
        /// UpdateProgress. Any exception becomes null.
        /// </summary>
        public async Task<List<ReturnValue<ProblemView, bool>>> GetProblemsAsync(bool isResettingCache = false)
        {
            try
            {
                return await CallGetProblemsAsync(false, isResettingCache);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Pages through problem changes from the server until the running count passes the total
        /// reported by the first page. Each view is inserted, deleted or updated locally by server
        /// id. Each page moves the LastProblemId cursor forward and saves settings. After the last
        /// page, the date marks are recomputed from the local table. It returns null if any page
        /// request fails, even when earlier pages were already written.
        /// </summary>
        private async Task<List<ReturnValue<ProblemView, bool>>> CallGetProblemsAsync
                                        (bool firstRun = false, bool isResettingCache = false)
        {
            // Gets one entry per problem inserted (Value true) or updated (Value false). Inserts
            // are recorded only when neither firstRun nor isResettingCache is set, while updates
            // are always recorded.
            var retVal = new List<ReturnValue<ProblemView, bool>>();
            var progressEventArgs = new ProgressEventArgs();
            // Collects every view that carries DateDeleted, whether or not a local row existed. It
            // is used later to move the last-deleted mark and to clear the current problem if that
            // problem was deleted.
            var deleteViews = new List<ProblemView>();

            try
            {
                if (firstRun)
                {
                    UpdateProgress("Synchronising problems...");
                }

                // count is the 1-based position of the next view across all pages, and total is
                // fixed from the first page. For example, with a total of 250 in pages of 100,
                // count is 101 after page one, 201 after page two and 251 after page three. Since
                // 251 > 250, the date marks are updated and the loop ends.
                int count = 1;
                int total = 0;

                // The first page is requested with persistLastProblemId false; later pages pass
                // true.
                var result = await PollProblemsAsync().ConfigureAwait(false);

                if (result.IsNotNull())
                {
                    // If the first page has no data, nothing is written and no mark changes. The
                    // empty retVal is returned, because result is non-null.
                    if (result.Data?.Count > 0)
                    {
                        // Only the first page's Total is used. Totals reported by later pages are
                        // ignored.
                        total = result.Total;

                        do
                        {
                            var problemViews = result.Data;

                            // Each page is written in a single transaction. count is captured by
                            // the lambda and keeps increasing across pages.
                            App.Workunit.Context.RunInTransaction(() => problemViews.ForEach(pv =>
                            {
                                // Per-problem progress text is shown only on a first run or a
                                // cache reset.
                                if (firstRun || isResettingCache)
                                {
                                    UpdateProgress($"{count} of {total} problems", isResettingCache);
                                }

                                // The local row is found by server id, and at most one row is
                                // read.
                                Problem problem = App.Workunit.ProblemRepository.FindBySql("select * from problem where apiid = ? limit 1", pv.ApiId);

                                // A view that is new locally and not deleted on the server is
                                // inserted. A server-deleted view with no local row falls through
                                // to the next branch, where it is only recorded in deleteViews.
                                if (problem.IsNull() && pv.DateDeleted.IsNull())
                                {
                                    problem = pv.ProblemViewToProblem();
                                    // Matches the stored setup by description. If nothing matches,
                                    // First throws, the catch returns null for the whole call, and
                                    // the loop stops.
                                    problem.SetupId = App.Holdsetups.First(it => it.Description == pv.Holdsetup.Description).Id;


                                    // The problem is inserted before its hold-set links and moves,
                                    // because both are built from problem.Id.
                                    App.Workunit.ProblemRepository.Insert(problem);

                                    pv.Holdsets.ForEach(hs =>
                                    {
                                        // The hold set is looked up by server id, and holdSet.Id
                                        // is read without a null check, so every referenced hold
                                        // set must already be stored by CallGetHoldsetsAsync.
                                        HoldSet holdSet = App.Workunit.HoldsetRepository.FindBySql("select * from holdset where apiid = ? limit 1", hs.ApiId);

                                        var problemToHoldSet = new ProblemToHoldSet() { HoldsetId = holdSet.Id, ProblemId = problem.Id };

                                        App.Workunit.Context.Insert(problemToHoldSet);
                                    });

                                    pv.Moves.ForEach(mv =>
                                    {
                                        Move move = mv.MoveViewToMove(problem.Id);

                                        App.Workunit.MoveRepository.Insert(move);
                                    });

                                    // Inserted problems are reported back only on ordinary
                                    // incremental pulls.
                                    if (!firstRun && !isResettingCache)
                                    {
                                        retVal.Add(new ReturnValue<ProblemView, bool>() { Item = ProblemView.FromEntity(problem, 
                                            App.MyMoonboard.UseVGrade, true), Value = true });
                                    }
                                }
                                else if (pv.DateDeleted.HasValue)
                                {
                                    // if existing problem has been deleted on server...
                                    if (problem.IsNotNull())
                                    {
                                        // An existing local problem is removed when the server
                                        // marks it deleted.
                                        App.Workunit.ProblemRepository.Delete(problem);
                                    }

                                    // Every deleted view is recorded, even one with no local row,
                                    // so the last-deleted mark can still move forward.
                                    deleteViews.Add(pv);
                                }
                                else if (pv.DateUpdated.HasValue && problem.IsNotNull())
                                {
                                    // if existing problem needed updating from server... 
                                    pv.Id = problem.Id;

                                    // Before this line pv.Id is set to the local key, so the
                                    // rebuilt entity targets the existing row. The original insert
                                    // date is kept because the rebuilt entity is made from the
                                    // server view. An existing problem with neither DateDeleted
                                    // nor DateUpdated is left untouched.
                                    var date = problem.DateInserted;

                                    problem = pv.ProblemViewToProblem();

                                    problem.DateInserted = date;
                                    problem.SetupId = App.Holdsetups.First(it => it.Description == pv.Holdsetup.Description).Id;
                                    problem.DateUpdated = pv.DateUpdated;

                                    App.Workunit.ProblemRepository.Update(problem);

                                    // Moves are replaced as a whole: all old moves for the problem
                                    // are deleted and the server's moves inserted. Hold-set links
                                    // are not changed on update.
                                    App.Workunit.MoveRepository.DeleteAllByProblemId(problem.Id);

                                    pv.Moves.ForEach(mv =>
                                    {
                                        Move move = mv.MoveViewToMove(problem.Id);

                                        App.Workunit.MoveRepository.Insert(move);
                                    });

                                    retVal.Add(new ReturnValue<ProblemView, bool>()
                                    {
                                        Item = ProblemView.FromEntity(problem,
                                            App.MyMoonboard.UseVGrade, true), Value = false
                                    });
                                }

                                // The event fires for every view, whichever branch it took and
                                // whatever firstRun is.
                                if (OnUpdateProgress.IsNotNull())
                                {
                                    progressEventArgs.Done = count;
                                    progressEventArgs.Total = total;

                                    OnUpdateProgress(this, progressEventArgs);
                                }

                                count++;
                            }));

                            // The last view of the page becomes the cursor that the next page
                            // request sends.
                            ProblemView problemView = problemViews.Last();

                            App.Settings.LastProblemId = problemView.ApiId;

                            // Once count passes total, every page has been seen and the date marks
                            // are recomputed. Otherwise the next page is requested from the new
                            // cursor.
                            if (count > total)
                            {
                                UpdateProblemPollDates(deleteViews);
                            }
                            else
                            {
                                result = await PollProblemsAsync(true).ConfigureAwait(false);

                                // A failed page ends the loop. The date marks are not advanced and
                                // the settings save below is skipped. result stays null, so the
                                // method returns null even though earlier pages were stored.
                                if (result.IsNull()) break;
                            }

                            // Settings are saved after each page, so the cursor persists as pages
                            // complete.
                            App.Settings.Update();

                        } while (count <= total);

                        // View-model state is changed only once the problem data source has
                        // loaded.
                        if (ProblemsDataSource.Instance.DataHasLoaded)
                        {
                            // If the problem on screen was among those deleted on the server, it
                            // is cleared and the problem-list variables are reset.
                            if (deleteViews.Count > 0 && App.Locator.Moonboard.CurrentProblem.IsNotNull())
                            {
                                if (deleteViews.FirstOrDefault(it => it.ApiId == App.Locator.Moonboard.CurrentProblem.ApiId)
                                                .IsNotNull())
                                {
                                    App.Locator.Moonboard.CurrentProblem = null;
                                    App.Locator.Moonboard.ResetProblemListVars();
                                }
                            }

                            if (!firstRun)
                            {
                                // On a non-first run that received data, the locator's current
                                // problem list is cleared.
                                App.Locator.Moonboard.CurrentProblemList.Clear();
                            }
                        }

                        // With no setup chosen, every non-deleted returned item comes back.
                        // Otherwise only items whose setup id equals the chosen setup's id are
                        // returned.
                        if (App.MyMoonboard.Holdsetup.IsNull() && result.IsNotNull())
                        {
                            return
                                retVal.Where(it => it.Item.DateDeleted.IsNull()).ToList();
                        }

                        if (result.IsNotNull())
                        {
                            return
                                retVal.Where
                                (it =>
                                    it.Item.DateDeleted.IsNull() &&
                                    App.MyMoonboard.Holdsetup.Id == it.Item.Holdsetup.Id
                                ).ToList();
                        }

                    }
                }

                // Null means a request failed. A non-null, possibly empty list means the pull
                // finished.
                if (result.IsNull()) return null;

                return retVal;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // On first-run and cache-reset calls, the progress text is returned to the default
                // wait text however the method ended.
                if (firstRun || isResettingCache)
                    UpdateProgress(AppSettings.DefaultWaitText, isResettingCache);
            }
        }

        /// <summary>
        /// Derives the next request's date marks from local data. The newest DateInserted and
        /// DateUpdated in the problem table move their marks only forward. For example, a stored
        /// mark of 10:00 stays when the newest row says 09:00 and becomes 11:00 when it says 11:00.
        /// The deleted mark comes from this run's deleted views.
        /// </summary>
        private void UpdateProblemPollDates(List<ProblemView> deleteViews)
        {
            // update last inserted, etc, dates if necessary
            var problem = App.Workunit.ProblemRepository.GetWithRawSql("select * from problem order by dateinserted desc limit 1")
                                                        .FirstOrDefault();

            if (problem.IsNotNull() && (App.Settings.ProblemsLastInserted.IsNull() ||
                                                problem.DateInserted > App.Settings.ProblemsLastInserted))
            {
                App.Settings.ProblemsLastInserted = problem.DateInserted.ToCurrentDateTimeIfNull();
            }

            problem = App.Workunit.ProblemRepository.GetWithRawSql("select * from problem " +
                                                "order by dateupdated desc limit 1").FirstOrDefault();

            if (problem.IsNotNull() && (App.Settings.ProblemsLastUpdated.IsNull() ||
                    problem.DateUpdated > App.Settings.ProblemsLastUpdated))
            {
                App.Settings.ProblemsLastUpdated = problem.DateUpdated.ToCurrentDateTimeIfNull();
            }
            else
            {
                // Reached only when the problem table is empty. The last-updated mark then copies
                // the last-inserted mark.
                if (problem.IsNull()) 
                    App.Settings.ProblemsLastUpdated = App.Settings.ProblemsLastInserted;
            }

            // The newest deletion date from this run is assigned without being compared to the
            // stored mark.
            var deleteView = deleteViews.OrderByDescending(it => it.DateDeleted).FirstOrDefault();

            if (deleteView.IsNotNull())
            {
                App.Settings.ProblemsLastDeleted = deleteView.DateDeleted;
            }
            else
            {
                // With no deletions in this run and no stored mark, the deleted mark is seeded
                // from the last-inserted mark.
                if (App.Settings.ProblemsLastDeleted.IsNull())
                {
                    App.Settings.ProblemsLastDeleted = App.Settings.ProblemsLastInserted;
                }
            }
        }

        /// <summary>
        /// Sends the LastProblemId cursor and the three problem date marks, and passes
        /// persistLastProblemId through unchanged. Any exception becomes null, which callers treat
        /// as a failed page.
        /// </summary>
        private async Task<ApiResult<List<ProblemView>>> PollProblemsAsync(bool persistLastProblemId = false)
        {
            try
            {
                return
                    await RestApi.Instance.GetMoonboardProblemsAsync<ApiResult<List<ProblemView>>>
                        (App.Settings.LastProblemId, App.Settings?.ProblemsLastInserted,
                            App.Settings?.ProblemsLastUpdated, App.Settings?.ProblemsLastDeleted,
                            persistLastProblemId).ConfigureAwait(false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Pulls the user's own problems into the separate my-problem tables. Rows are only
        /// inserted: an existing row, found by server id, is neither updated nor deleted, and
        /// server-deleted views are skipped. No settings mark is read or written. It returns false
        /// only when an exception is thrown; a null or empty response still returns true.
        /// </summary>
        public async Task<bool> CallGetMyProblemsAsync()
        {
            try
            {
                var result = await RestApi.Instance.GetMyProblemsAsync();

                if (result.IsNotNull())
                {
                    if (result.Data?.Count > 0)
                    {
                        var problemViews = result.Data;

                        int count = 1;
                        int total = result.Total;

                        App.Workunit.Context.RunInTransaction(() => problemViews.ForEach(pv =>
                        {
                            // The progress text is written for every item, using Total as reported
                            // by the server.
                            UpdateProgress($"{count} of {total} my problems");

                            MyProblem problem =
                                App.Workunit.MyProblemRepository.FindBySql("select * from myproblem where apiid = ? limit 1", pv.ApiId);

                            if (problem.IsNull() && pv.DateDeleted.IsNull())
                            {
                                problem = EntityHelper.ProblemViewToMyProblem(pv);
                                // Like problem import, this needs a stored setup with the same
                                // description, or First throws and the method returns false.
                                problem.SetupId = App.Holdsetups.First(it => it.Description == pv.Holdsetup.Description).Id;

                                App.Workunit.MyProblemRepository.Insert(problem);

                                pv.Holdsets.ForEach(hs =>
                                {
                                    // The hold set must already be stored locally under this
                                    // server id, because holdSet.Id is read directly.
                                    HoldSet holdSet =
                                        App.Workunit.HoldsetRepository.FindBySql("select * from holdset where apiid = ? limit 1", hs.ApiId);

                                    var myProblemToHoldSet = new MyProblemToHoldSet()
                                            { HoldsetId = holdSet.Id, ProblemId = problem.Id };

                                    App.Workunit.Context.Insert(myProblemToHoldSet);
                                });

                                pv.Moves.ForEach(mv =>
                                {
                                    MyProblemMove myMove = EntityHelper.MoveViewToMyProblemMove(mv, problem.Id);

                                    App.Workunit.BaseRepository<MyProblemMove>().Insert(myMove);
                                });
                            }

                            count++;
                        }));
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Countries are matched by description, not by server id. Missing ones are inserted and
        /// existing rows are not changed. Any exception, including one from the request, yields
        /// false.
        /// </summary>
        public async Task<bool> CallGetCountriesAsync()
        {
            try
            {
                var countries = await RestApi.Instance.GetCountriesAsync();

                App.Workunit.Context.RunInTransaction(() => countries.ForEach(c =>
                {
                    Country country =
                        App.Workunit.BaseRepository<Country>().FindBySql("select * from country where description = ? limit 1", c.Description);

                    if (country.IsNull())
                    {
                        country = new Country() { ApiId = c.Id, Description = c.Description };

                        App.Workunit.BaseRepository<Country>().Insert(country);
                    }
                }));
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Stores hold setups changed since the stored marks, together with their configurations,
        /// hold sets, holds and hold locations, in one transaction. It then moves the setup marks
        /// forward and sets App.Holdsetups to null. An empty response counts as success only if
        /// setups are already loaded.
        /// </summary>
        public async Task<bool> CallGetHoldsetsAsync()
        {
            try
            {
                var holdsetupViews = await RestApi.Instance.
                    GetMoonboardHoldsetsAsync<List<HoldsetupView>>(App.Settings.HoldsetupsLastInserted,
                    App.Settings.HoldsetupsLastUpdated).ConfigureAwait(false);

                if (holdsetupViews.IsNotNull() && holdsetupViews.Count > 0)
                {
                    App.Workunit.Context.RunInTransaction(() => holdsetupViews.ForEach(setup =>
                    {
                        // Setups are matched by server id. An existing row gets only its climb
                        // methods, description and updated date refreshed; its layout id is kept.
                        var holdSetup = App.Workunit.HoldsetupRepository.First(it => it.ApiId == setup.Id);

                        if (holdSetup.IsNull())
                        {
                            holdSetup = new HoldSetup()
                            {
                                ApiId = setup.Id,
                                Image = "not used",
                                AllowClimbMethods = setup.AllowClimbMethods,
                                Description = setup.Description,
                                HoldLayoutId = setup.HoldLayoutId,
                                DateInserted = setup.DateInserted.ToCurrentDateTimeIfNull(),
                                DateUpdated = setup.DateUpdated
                            };

                            App.Workunit.HoldsetupRepository.Insert(holdSetup);
                        }
                        else
                        {
                            holdSetup.AllowClimbMethods = setup.AllowClimbMethods;
                            holdSetup.Description = setup.Description;
                            holdSetup.DateUpdated = setup.DateUpdated;

                            App.Workunit.HoldsetupRepository.Update(holdSetup);
                        }

                        // Configurations use the server id as the local primary key. For example,
                        // unknown server configuration 3 is inserted with Id 3, configId becomes
                        // 3, and a link to this setup is then added if missing.
                        if (setup.MoonBoardConfigurations.IsNotNull() && setup.MoonBoardConfigurations.Count > 0)
                        {
                            setup.MoonBoardConfigurations.ForEach(c =>
                            {
                                var configuration = App.Workunit.Context.FindWithQuery<MoonBoardConfiguration>("select * from MoonBoardConfiguration where id = ? limit 1", c.Id);

                                // Zero stands for no stored configuration with this id.
                                var configId = configuration.IsNull() ? 0 : configuration.Id;

                                if (configId==0)
                                {
                                    App.Workunit.BaseRepository<MoonBoardConfiguration>().Insert(new MoonBoardConfiguration()
                                    {
                                        Id = c.Id,
                                        Description = c.Description,
                                        LowGrade = c.LowGrade,
                                        HighGrade = c.HighGrade
                                    });

                                    configId = c.Id;
                                }
                                else
                                {
                                    configuration.Description = c.Description;
                                    configuration.LowGrade = c.LowGrade;
                                    configuration.HighGrade = c.HighGrade;

                                    App.Workunit.BaseRepository<MoonBoardConfiguration>().Update(configuration);
                                }

                                // A link row is unique per setup and configuration pair. Link rows
                                // are only added here and never removed.
                                var moonBoardConfigurationHoldSetup = App.Workunit.Context.FindWithQuery<MoonBoardConfigurationHoldSetups>
                                    ("select * from moonboardconfigurationholdsetups where holdsetupid = ? and moonboardconfigurationid = ?", holdSetup.Id
                                    , configId);

                                if (moonBoardConfigurationHoldSetup.IsNull())
                                {
                                    moonBoardConfigurationHoldSetup = new MoonBoardConfigurationHoldSetups { HoldSetupId = holdSetup.Id,
                                                                                                            MoonBoardConfigurationId = configId };
                                    App.Workunit.Context.Insert(moonBoardConfigurationHoldSetup);
                                }
                            });
                        }

                        setup.Holdsets.ForEach(hs =>
                        {
                            // Hold sets are matched by description, while problem import looks
                            // them up by server id. A new hold set keeps the server id as ApiId,
                            // and an existing hold set is not updated.
                            var holdSet = App.Workunit.HoldsetRepository.First(it => it.Description == hs.Description);

                            if (holdSet.IsNull())
                            {
                                holdSet = new HoldSet()
                                    { ApiId = hs.Id, Description = hs.Description, Color = hs.Color };

                                App.Workunit.HoldsetRepository.Insert(holdSet);
                            }

                            var holdSetXref = App.Workunit.Context.FindWithQuery<HoldsetToHoldSetup>("select * from holdsettoholdsetup where HoldSetupId = ? and HoldSetId = ?", holdSetup.Id, holdSet.Id);

                            if (holdSetXref.IsNull())
                            {
                                holdSetXref = new HoldsetToHoldSetup()
                                    { HoldSetupId = holdSetup.Id, HoldSetId = holdSet.Id };

                                App.Workunit.Context.Insert(holdSetXref);
                            }

                            // For each hold already stored under this hold set, DeleteByHoldLayout
                            // is called with the setup's layout id before new locations are
                            // inserted from the response.
                            var holds = App.Workunit.HoldRepository.SqlToList("select * from hold where holdsetid = ?", holdSet.Id);

                            holds.ForEach(th =>
                            {
                                App.Workunit.LocationRepository.DeleteByHoldLayout(setup.HoldLayoutId, th.Id);
                            });

                            hs.Holds.ForEach(h =>
                            {
                                // Holds are matched by number alone, so the first hold with that
                                // number is reused whatever hold set it belongs to. An existing
                                // hold is not updated.
                                var hold = App.Workunit.HoldRepository.FindBySql("select * from hold where number = ? limit 1", h.Number);

                                if (hold.IsNull())
                                {
                                    hold = new Hold()
                                    {
                                        Number = h.Number,
                                        HoldType = h.HoldType,
                                        ApiId = h.ApiId,
                                        HoldsetId = holdSet.Id
                                    };

                                    App.Workunit.HoldRepository.Insert(hold);
                                }

                                // A new location row is inserted for every hold in the response
                                // and tied to the setup's layout and the resolved hold.
                                var location = new Data.Entities.Location()
                                {
                                    Description = h.Location.Description,
                                    Direction = h.Location.Direction,
                                    Rotation = h.Location.Rotation,
                                    ApiId = h.Location.Id,
                                    HoldLayoutId = setup.HoldLayoutId,
                                    HoldId = hold.Id
                                };

                                App.Workunit.LocationRepository.Insert(location);
                            });
                        });
                    }));

                    // The last-inserted mark comes from the newest DateInserted in the response,
                    // not from the database.
                    var setup = holdsetupViews.OrderByDescending(o => o.DateInserted).FirstOrDefault();

                    if (setup.IsNotNull())
                    {
                        App.Settings.HoldsetupsLastInserted = setup.DateInserted;
                    }

                    // The last-updated mark comes from the newest stored DateUpdated and moves
                    // only forward. If the table is empty, it copies the last-inserted mark.
                    var dbSetup = App.Workunit.HoldsetupRepository.GetWithRawSql("select * from holdsetup " +
                                "order by dateupdated desc limit 1").FirstOrDefault();

                    if (dbSetup.IsNotNull() && (App.Settings.HoldsetupsLastUpdated.IsNull() ||
                            dbSetup.DateUpdated > App.Settings.HoldsetupsLastUpdated))
                    {
                        App.Settings.HoldsetupsLastUpdated = dbSetup.DateUpdated.ToCurrentDateTimeIfNull();
                    }
                    else
                    {
                        if (dbSetup.IsNull())
                            App.Settings.HoldsetupsLastUpdated = App.Settings.HoldsetupsLastInserted;
                    }

                    App.Settings.Update();

                    // The cached setup list is set to null only after new setups are written, and
                    // CallApiAsync runs problem import after this.
                    App.Holdsetups = null;
                }
                else
                {
                    // A null response always fails. An empty response fails when no setups are
                    // loaded, so on a fresh install with nothing returned, CallApiAsync stops
                    // before the problem pull.
                    if (holdsetupViews.IsNull() || App.Holdsetups.Count == 0)
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Requests entries newer than LogbookEntryLastInserted. Each entry without DateDeleted is
        /// inserted and deleted ones are skipped. It returns the entries only when there is at
        /// least one; an empty response, a null response or an exception all give null. The finally
        /// block resets the progress text on every path, first run or not.
        /// </summary>
        public async Task<List<LogbookEntryView>> CallGetUserLogbookAsync(bool firstRun = false)
        {
            try
            {
                if (firstRun)
                {
                    UpdateProgress("Synchronising logbook...");
                }

                var logbookEntries = await RestApi.Instance.GetUserLogbookAsync(App.Settings?.LogbookEntryLastInserted)
                                            .ConfigureAwait(false);


                if (logbookEntries.IsNotNull())
                {
                    // Set only for a non-null response, so a failed request keeps the previous
                    // value.
                    HasNewLogbookEntries = logbookEntries.Count > 0;

                    if (HasNewLogbookEntries)
                    {
                        int count = 1;

                        App.Workunit.Context.RunInTransaction(() => logbookEntries.ForEach(e =>
                        {
                            if (firstRun)
                            {
                                UpdateProgress($"{count} of {logbookEntries.Count} logbook entries");
                            }

                            if (e.DateDeleted.IsNull())
                            {
                                LogbookEntry entry = e.LogbookViewToLogbookEntry();

                                App.Workunit.LogbookRepository.Insert(entry);
                            }

                            count++;
                        }));

                        // The logbook mark is moved forward before the settings are saved.
                        App.Settings.SetLogbookLastInsertedDate();

                        App.Settings.Update();

                        return logbookEntries;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                UpdateProgress(AppSettings.DefaultWaitText);
            }

            return null;
        }
        /// <summary>
        /// Requests lists newer than MyListLastInserted. Each list is matched locally by name,
        /// setup and configuration, and missing problem links are added. It returns the lists when
        /// there is at least one and null otherwise. Progress text is reset in the finally block.
        /// </summary>
        public async Task<List<APIListView>> CallGetUserListsAsync(bool firstRun = false)
        {
            try
            {
                if (firstRun)
                {
                    UpdateProgress("Synchronising lists...");
                }

                var lists = await RestApi.Instance.GetMoonboardListsAsync<List<APIListView>>
                                (App.Settings.MyListLastInserted).ConfigureAwait(false);

                if (lists.IsNotNull())
                {
                    if (lists.Count > 0)
                    {
                        int count = 1;

                        App.Workunit.Context.RunInTransaction(() => lists.ForEach(l =>
                        {
                            if (firstRun)
                            {
                                UpdateProgress($"{count} of {lists.Count} lists");
                            }

                            var list = App.Workunit.MyListRepository.FindBySql("select * from mylist where name = ? and HoldsetupId = ? and configurationid = ? limit 1",
                                            l.Name, l.HoldsetupId, l.ConfigurationId);

                            if (list.IsNull())
                            {
                                list = l.APIListViewToMyList();

                                App.Workunit.MyListRepository.Insert(list);
                            }

                            l.Items.ForEach(it =>
                            {
                                // Problem links are added only where missing, so receiving the
                                // same list again does not add duplicate link rows.
                                if (!App.Workunit.MyListRepository.ProblemExists(list.Id, it))
                                {
                                    var myListToProblem = new MyListToProblem() { MyListId = list.Id, ProblemId = it };

                                    App.Workunit.Context.Insert(myListToProblem);
                                }
                            });

                            // A list with configuration 0 on hold setup 15 with at least one item
                            // takes its configuration from the problem whose server id equals the
                            // first item. It is then marked Updated, so the next PushMyListsAsync
                            // sends the corrected list to the server.
                            if (list.ConfigurationId == 0 && l.HoldsetupId == 15 && l.Items.Count > 0)
                            {
                                var problem = App.Workunit.ProblemRepository.GetWithRawSql("select * from problem p " +
                                                    "where p.apiid = ?", l.Items.First())
                                                        .FirstOrDefault();

                                if (problem.IsNotNull())
                                {
                                    list.ConfigurationId = problem.MoonBoardConfigurationId;
                                    list.State = State.Updated;
                                    App.Workunit.MyListRepository.Update(list);
                                }
                            }

                            count++;
                        }));

                        // The mark comes from the newest DateInserted in the response.
                        var listView = lists.OrderByDescending(o => o.DateInserted).FirstOrDefault();

                        if (listView.IsNotNull())
                        {
                            App.Settings.MyListLastInserted = listView.DateInserted;
                        }

                        App.Settings.Update();

                        if (lists.Count > 0)
                        {
                            // Only view models that are already loaded are touched. The lists view
                            // reloads from the database, and the board view model's cached MyLists
                            // is set to null.
                            if (App.IsLoaded<MyListsViewModel>())
                            {
                                App.Locator.MyLists.RefreshMyListsFromDb();
                            }

                            if (App.IsLoaded<MoonboardViewModel>())
                            {
                                App.Locator.Moonboard.MyLists = null;
                            }
                        }

                        return lists;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                UpdateProgress(AppSettings.DefaultWaitText);
            }

            return null;
        }
        /// <summary>
        /// Requests contacts changed since the stored marks. Contacts are matched by user id;
        /// missing ones are inserted and existing rows are not updated. It returns the contacts
        /// when there is at least one and null otherwise.
        /// </summary>
        public async Task<List<MoonBoardUserView>> CallGetMoonBoardContactsAsync(bool firstRun = false)
        {
            try
            {
                if (firstRun)
                {
                    UpdateProgress("Synchronising contacts...");
                }

                List<MoonBoardUserView> contacts = 
                    await RestApi.Instance.GetMoonboardContactsAsync<List<MoonBoardUserView>>
                        (App.Settings.ContactListLastInserted, 
                            App.Settings.ContactListLastUpdated).ConfigureAwait(false);

                if (contacts.IsNotNull() && contacts.Count > 0)
                {
                    int count = 1;

                    App.Workunit.Context.RunInTransaction(() => contacts.ForEach(c =>
                    {
                        if (firstRun)
                        {
                            UpdateProgress($"{count} of {contacts.Count} contacts");
                        }

                        var contact = App.Workunit.ContactRepository.FindBySql("select * from moonboarduser " +
                                                "where userid = ? limit 1", c.Id);

                        if (contact.IsNull())
                        {
                            contact = new MoonBoardUser() { UserId = c.Id, Firstname = c.Firstname,
                                    Lastname = c.Lastname, Nickname = c.Nickname, Status = c.Status };

                            App.Workunit.ContactRepository.Insert(contact);
                        }

                        count++;
                    }));

                    // Nullable dates sort below any value, so OrderByDescending picks the newest
                    // date that is present. The mark changes only when that date has a value,
                    // which means at least one contact carries one.
                    var contactView = contacts.OrderByDescending(it => it.DateInserted).FirstOrDefault();

                    if (contactView.IsNotNull())
                    {
                        if (contactView.DateInserted.HasValue)
                        {
                            App.Settings.ContactListLastInserted = contactView.DateInserted.Value;
                        }
                    }

                    // The updated mark is chosen the same way, independently of the inserted mark.
                    contactView = contacts.OrderByDescending(it => it.DateUpdated).FirstOrDefault();

                    if (contactView.IsNotNull())
                    {
                        if (contactView.DateUpdated.HasValue)
                        {
                            App.Settings.ContactListLastUpdated = contactView.DateUpdated.Value;
                        }
                    }

                    App.Settings.Update();

                    return contacts;
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                UpdateProgress(AppSettings.DefaultWaitText);
            }

            return null;
        }
        /// <summary>
        /// Requests share items newer than ShareItemsLastInserted and stores them on the main
        /// thread. It then moves the mark forward, asks the server to remove the received items by
        /// ApiId, and refreshes the share-item screen. It returns the items, or null when there
        /// were none or an exception was thrown.
        /// </summary>
        public async Task<List<ShareView<int>>> CallGetShareItemsAsync(bool firstRun = false)
        {
            try
            {
                if (firstRun)
                {
                    UpdateProgress("Synchronising shared items...");
                }

                var shareItemViews =
                    await RestApi.Instance.GetMoonboardShareItemsAsync<List<ShareView<int>>>
                        (App.Settings.ShareItemsLastInserted).ConfigureAwait(false);

                if (shareItemViews.IsNotNull() && shareItemViews.Count > 0)
                {
                    int count = 1;

                    // The database write runs on the main thread, and the lines after it wait for
                    // it to finish.
                    await Device.InvokeOnMainThreadAsync
                    (
                        () =>
                        {
                            App.Workunit.Context.RunInTransaction(() => shareItemViews.ForEach(it =>
                            {
                                if (firstRun)
                                {
                                    UpdateProgress($"{count} of {shareItemViews.Count} items");
                                }

                                AddShareItemToDB(it);

                                count++;
                            }));

                        }
                    ).ConfigureAwait(false);

                    // The mark is set from the newest DateInserted that has a value.
                    var shareView = shareItemViews.OrderByDescending(it => it.DateInserted).FirstOrDefault();

                    if (shareView.IsNotNull())
                    {
                        if (shareView.DateInserted.HasValue)
                        {
                            App.Settings.ShareItemsLastInserted = shareView.DateInserted.Value;

                            App.Settings.Update();
                        }
                    }

                    App.Settings.Update();

                    // The server removal is sent only after the items were stored locally. Its
                    // result is not checked.
                    await RestApi.Instance.RemoveMoonboardShareItemsAsync
                                (shareItemViews.Select(it => it.ApiId).ToList()).ConfigureAwait(false);

                    // forces a to-do list / shareitem screen update if user is currently viewing the screen
                    App.Locator.Messaging.RefreshShareItemsFromDb();

                    return shareItemViews;
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                UpdateProgress(AppSettings.DefaultWaitText);
            }

            return null;
        }
        /// <summary>
        /// Inserts or overwrites a share item by ApiId, copying every field from the view. Items
        /// are joined with commas, so a view with items 12, 40 and 7 is stored as "12,40,7".
        /// </summary>
        private void AddShareItemToDB(ShareView<int> view)
        {
            var item = App.Workunit.ShareItemRepository.First(it => it.ApiId == view.ApiId);

            if (item.IsNotNull())
            {
                item.ApiId = view.ApiId;
                item.DateInserted = view.DateInserted.ToCurrentDateTimeIfNull();
                item.Description = view.Description;
                item.FromId = view.FromId;
                item.Items = string.Join(",", view.Items);
                item.Meta = view.Meta;
                item.Name = view.Name;
                item.ShareType = view.OfType;
                item.ToId = view.ToId;
                item.HoldsetupId = view.HoldsetupId;
                item.ConfigurationId = view.ConfigurationId;

                App.Workunit.ShareItemRepository.Update(item);

            }
            else
            {
                item = new ShareItem
                {
                    ApiId = view.ApiId,
                    DateInserted = view.DateInserted.ToCurrentDateTimeIfNull(),
                    Description = view.Description,
                    FromId = view.FromId,
                    Items = string.Join(",", view.Items),
                    Meta = view.Meta,
                    Name = view.Name,
                    ShareType = view.OfType,
                    ToId = view.ToId,
                    HoldsetupId = view.HoldsetupId,
                    ConfigurationId = view.ConfigurationId
                };

                App.Workunit.ShareItemRepository.Insert(item);
            }
        }
        #endregion

        #region HELPERS

        /// <summary>
        /// Posts the message to the main thread without waiting, so calls from inside the
        /// transaction lambdas never block on the UI. When isResettingCache is true the text goes
        /// to one view model's ProgressMessage, otherwise to App.Locator.PreAuthorisation's.
        /// </summary>
        private static void UpdateProgress(string message, bool isResettingCache = false)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (isResettingCache)
                {
                    App.Locator.MyMoonboard.ProgressMessage = message;
                }
                else
                    App.Locator.PreAuthorisation.ProgressMessage = message;
            });
        }

        #endregion
    }
}
