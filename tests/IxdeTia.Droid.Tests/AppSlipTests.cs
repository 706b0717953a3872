/*
 * Each test drives the one started app through AndroidHost. Run carries a step to the app's main
 * thread and returns its result, and WaitFor polls a condition there until queued work has caught
 * up. Every test shares the app, its database and the view models App.Locator hands out, so each
 * test sets up the lists, timers or shares it checks itself. Values are read back on the main
 * thread and asserted on the test thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Shared;
using Xamarin.Forms;
using Xunit;

namespace IxdeTia.Droid.Tests
{
    /// <summary>Jobs of the started app that once gave a wrong result.</summary>
    public class AppSlipTests
    {
        /// <summary>
        /// The detail page's navigation of the flyout main page; the cast throws if the main page
        /// is not a FlyoutPage.
        /// </summary>
        static INavigation Navigation => ((FlyoutPage)Application.Current.MainPage).Detail.Navigation;

        [Fact]
        public void APageOpenedByItsKeyCanBeRemovedByThatKey()
        {
            AndroidHost.Run(() => App.AppNavigationService.NavigateTo("MBMasters"));
            // NavigateTo's page is waited for on the stack rather than assumed there, so the
            // removal that follows has a page to act on.
            AndroidHost.WaitFor(() => Navigation.NavigationStack.Any(it => it is Pages.MBMasters));
            AndroidHost.Run(() => App.AppNavigationService.Remove("MBMasters"));
            // Removal is checked in a single main-thread step, with no waiting, so the page must
            // be gone as soon as Remove returns.
            Assert.False(AndroidHost.Run(() => Navigation.NavigationStack.Any(it => it is Pages.MBMasters)));
        }

        [Fact]
        public void AListSplitIntoTwoSetsSaysSo()
        {
            // The Timers view model is fetched once and then used across later main-thread steps.
            var timers = AndroidHost.Run(() => App.Locator.Timers);
            var text = AndroidHost.Run(() =>
            {
                // Four problems split into 2 sets; the text must name the list and the set count.
                var list = new MyListView(Enumerable.Range(1, 4).Select(it => new ProblemView { ApiId = it })) { Name = "Projects" };
                timers.Timer = new MoonTimerView { List = list };
                timers.Sets = 2;
                timers.SplitListIntoSetsCommand.Execute(null);
                return timers.ListSetText.ToString();
            });
            Assert.Equal("You have selected the list Projects which has been split into 2 sets", text);
        }

        [Fact]
        public void ATimerOpenedToEditAfterOneOnAnotherListKeepsItsSets()
        {
            var timers = AndroidHost.Run(() => App.Locator.Timers);
            // Each call stores a list under the given name for the user's board and opens a timer
            // on it for editing, with two sets of one problem each. It returns how many sets the
            // view model then shows. The second call, on another list, must still show 2.
            int SetsShown(string listName) => AndroidHost.Run(() =>
            {
                App.Workunit.MyListRepository.Insert(new MyList { Name = listName, HoldsetupId = App.MyMoonboard.Holdsetup.ApiId, ConfigurationId = 1 });
                var problems = Enumerable.Range(1, 2).Select(it => new ProblemView { ApiId = it }).ToList();
                var sets = new List<TimerSetView> { new TimerSetView(problems.Take(1)) { Name = "Set 1" }, new TimerSetView(problems.Skip(1)) { Name = "Set 2" } };
                timers.EditTimerCommand.Execute(new MoonTimerView { Name = listName, List = new MyListView(problems) { Name = listName }, Sets = sets });
                return timers.ListSets.Count;
            });
            Assert.Equal(2, SetsShown("EDIT ONE"));
            Assert.Equal(2, SetsShown("EDIT TWO"));
        }

        [Fact]
        public void ASharedListImportedOrMergedLeavesTheInboxThoughItsSenderSharedMore()
        {
            var messaging = AndroidHost.Run(() => App.Locator.Messaging);
            IEnumerable<SharedItemViewWithContact> Shares() => messaging.ShareItemViews.SelectMany(it => it);
            // Ids are sorted, so the assertions do not depend on the inbox's grouping or order.
            int[] Inbox() => Shares().Select(it => it.ApiId).OrderBy(it => it).ToArray();
            var imported = AndroidHost.Run(() =>
            {
                // The sender u7 is an approved contact, and a CRIMPS list already exists for the
                // board, so share 802 collides with it while 801 and 803 do not.
                App.Workunit.Context.Insert(new MoonBoardUser { UserId = "u7", Firstname = "Bea", Lastname = "Jones", Status = ContactStatus.Approved });
                App.Workunit.MyListRepository.Insert(new MyList { Name = "CRIMPS", HoldsetupId = App.MyMoonboard.Holdsetup.ApiId, ConfigurationId = App.MyMoonboard.MoonBoardConfigurationId });
                foreach (var (apiId, name) in new[] { (801, "SLOPERS"), (802, "CRIMPS"), (803, "PINCHES") })
                    App.Workunit.ShareItemRepository.Insert(new ShareItem { ApiId = apiId, Name = name, FromId = "u7", Items = "101" });
                messaging.RefreshShareItemsFromDb();
                messaging.AddShareItemCommand.Execute(Shares().Single(it => it.ApiId == 801));
                return Inbox();
            });
            // Importing 801 (SLOPERS) takes it out of the inbox and leaves the other two.
            Assert.Equal(new[] { 802, 803 }, imported);

            // CRIMPS is a list already: the user merges the share into it.
            AndroidHost.Run(() => messaging.AddShareItemCommand.Execute(Shares().Single(it => it.ApiId == 802)));
            AndroidHost.Run(() => messaging.MergeListCommand.Execute(null));
            // The import's message is answered too, then the merge's question.
            AndroidHost.WaitFor(() => AndroidHost.Host.Execute("answer Yes").StartsWith("answered") && Inbox().Length < 2);
            // After the merge only 803, the share nobody acted on, remains.
            Assert.Equal(new[] { 803 }, AndroidHost.Run(Inbox));
        }

        [Fact]
        public void ATimerShowsEachProblemOfEachSetInTurnWithOrWithoutASetRest()
        {
            // Returns the order in which a fresh timer shows its problems for the given set rest,
            // each problem counted once.
            int[] Shown(int setRestSeconds)
            {
                var shown = new List<int>();
                AndroidHost.Run(() =>
                {
                    // A fresh timer, as the Timer page leaves one when it closes (the assessment's is another).
                    SimpleIoc.Default.Unregister<ViewModels.TimerViewModel>(App.Locator.Timer);
                    // Resolved after the Unregister, so this is a new TimerViewModel.
                    var timer = App.Locator.Timer;
                    TimerSetView Set(params int[] ids) => new TimerSetView(ids.Select(it => new ProblemView { ApiId = it }));
                    timer.TimerSettings = new MoonTimerSettingsView();
                    // Climbs and problem rests of 1 second each, over two sets of two problems, 1
                    // to 4.
                    timer.Timer = new MoonTimerView
                    {
                        ClimbTime = TimeSpan.FromSeconds(1), ProblemRestTime = TimeSpan.FromSeconds(1), SetRestTime = TimeSpan.FromSeconds(setRestSeconds),
                        Sets = new List<TimerSetView> { Set(1, 2), Set(3, 4) }
                    };
                    timer.PropertyChanged += (sender, e) =>
                    {
                        var id = timer.ActiveTimerProblem?.ApiId;
                        // Only changes of ActiveTimerProblem are recorded, and only when the id
                        // differs from the last one kept, so repeated notices for the same problem
                        // add nothing.
                        if (e.PropertyName == nameof(timer.ActiveTimerProblem) && id.HasValue && id != shown.LastOrDefault())
                            shown.Add(id.Value);
                    };
                    // The timer is reset before it starts.
                    timer.ResetTimerCommand.Execute(null);
                    timer.StartTimerCommand.Execute(null);
                });
                // Four 1-second climbs with their rests, plus the set rest, finish well within the
                // 20 seconds allowed.
                AndroidHost.WaitFor(() => App.Locator.Timer.ActiveTimerDurationText == "WORKOUT COMPLETE", 20);
                // The handler appends on the main thread, so shown is read there too.
                return AndroidHost.Run(() => shown.ToArray());
            }
            // With a 1-second set rest and with none, the problems come in the same order.
            Assert.Equal(new[] { 1, 2, 3, 4 }, Shown(1));
            Assert.Equal(new[] { 1, 2, 3, 4 }, Shown(0));
        }

        [Fact]
        public void ATimerSplitIntoSetsNeedsARestBetweenThemAndOneSetDoesNot()
        {
            var timers = AndroidHost.Run(() => App.Locator.Timers);
            // Splits a two-problem list into the given number of sets with the given set rest and
            // returns whether the timer is then valid.
            bool ValidAfterSplit(int sets, int setRestSeconds) => AndroidHost.Run(() =>
            {
                var list = new MyListView(Enumerable.Range(1, 2).Select(it => new ProblemView { ApiId = it })) { Name = "Pair" };
                timers.Timer = new MoonTimerView { Name = "Twice", List = list, SetRestTime = System.TimeSpan.FromSeconds(setRestSeconds) };
                timers.Sets = sets;
                timers.SplitListIntoSetsCommand.Execute(null);
                return timers.Timer.IsValid();
            });
            // Two sets with no rest between them are invalid; a 30-second rest makes them valid,
            // and a single set needs no rest.
            Assert.False(ValidAfterSplit(2, 0));
            Assert.True(ValidAfterSplit(2, 30));
            Assert.True(ValidAfterSplit(1, 0));
        }
    }
}
