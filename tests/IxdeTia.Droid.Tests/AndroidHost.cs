using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IxdeTia.Data;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxdeTia.Droid.Tests
{
    /// <summary>
    /// The app started once for the test run by the Host, as Android starts it, for a user who has
    /// signed in, chosen the wall's layout and synced one problem: MainActivity is created and taken through OnCreate, OnStart and OnResume on a main thread of
    /// its own, which then runs the main-thread queue. Tests run their steps on that thread.
    /// </summary>
    internal static class AndroidHost
    {
        static readonly BlockingCollection<Action> steps = new BlockingCollection<Action>();

        static readonly Lazy<Host.Host> host = new Lazy<Host.Host>(() => OnMain(() =>
        {
            var folder = Path.Combine(Path.GetTempPath(), "ixdetia-droid-tests", Guid.NewGuid().ToString("N"));
            var started = new Host.Host(folder);
            SignedInWithABoard(Path.Combine(folder, "Documents"));
            started.Start();
            return started;
        }));

        /// <summary>What the main thread's work threw (on a device the app would have crashed).</summary>
        internal static readonly ConcurrentQueue<Exception> Crashes = new ConcurrentQueue<Exception>();

        internal static Host.Host Host => host.Value;

        internal static MainActivity Activity => Host.Activity;

        static AndroidHost()
        {
            new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        Forms.RunPending();
                        if (steps.TryTake(out var step, 10))
                            step();
                    }
                    catch (Exception e)
                    {
                        Crashes.Enqueue(e);
                    }
                }
            }) { IsBackground = true, Name = "main" }.Start();
        }

        /// <summary>
        /// What signing in and choosing the wall's layout leave in the app's database: a user who
        /// agreed to the terms, a hold setup with two hold sets and one configuration, chosen for
        /// the user's board, and a few holds.
        /// </summary>
        static void SignedInWithABoard(string folder)
        {
            var workunit = new Workunit { DatabasePath = folder };
            workunit.Initialize();
            App.Workunit = workunit;
            workunit.SettingsRepository.Insert(new Settings { HasLoggedIn = true, HasPerformedSetup = true, AgreeTerms = true, HasUpgraded = true, AccessToken = "token", BluetoothTimeout = 1 });
            var setup = new HoldSetup { ApiId = 15, Description = "Wall 2016", Image = "wall2016", HoldLayoutId = 1 };
            workunit.HoldsetupRepository.Insert(setup);
            var board = new MyMoonboard { HoldsetupId = setup.Id, MoonBoardConfigurationId = 1, LedIsHollow = true };
            workunit.MyMoonboardRepository.Insert(board);
            workunit.Context.Insert(new MoonBoardConfiguration { Id = 1, Description = "40 degrees" });
            workunit.Context.Insert(new MoonBoardConfigurationHoldSetups { MoonBoardConfigurationId = 1, HoldSetupId = setup.Id });
            foreach (var (apiId, name) in new[] { (4, "Hold set A"), (5, "Hold set B") })
            {
                var set = new HoldSet { ApiId = apiId, Description = name, Color = "White" };
                workunit.HoldsetRepository.Insert(set);
                workunit.Context.Insert(new HoldsetToHoldSetup { HoldSetupId = setup.Id, HoldSetId = set.Id });
            }
            workunit.MyMoonboardRepository.AddHoldsets(workunit.HoldsetRepository.GetAll().ConvertAll(it => it.Id), board.Id);
            foreach (var (number, place) in new[] { ("1", "A5"), ("2", "F9"), ("3", "K18"), ("4", "B18") })
            {
                var hold = new Hold { Number = number, HoldsetId = workunit.HoldsetRepository.GetAll()[0].Id };
                workunit.HoldRepository.Insert(hold);
                workunit.LocationRepository.Insert(new Location { Description = place, HoldId = hold.Id, HoldLayoutId = 1 });
            }
            // One problem of the wall's, as the first sync stores it.
            workunit.ProblemRepository.SaveFromView(new ProblemView
            {
                ApiId = 101, Name = "First light", Grade = "6B+", Setby = "setter", SetbyId = "u1", Method = "Feet follow hands",
                MoonBoardConfigurationId = 1, Holdsetup = new HoldsetupView { Description = setup.Description },
                Holdsets = new List<HoldsetView> { new HoldsetView { ApiId = 4 } },
                Moves = new List<MoveView> { new MoveView { Description = "A5", IsStart = true }, new MoveView { Description = "F9" }, new MoveView { Description = "K18", IsEnd = true } }
            });
        }

        /// <summary>Runs a step on the main thread of the started app and waits for it.</summary>
        internal static T Run<T>(Func<T> step)
        {
            _ = Host;
            return OnMain(step);
        }

        static T OnMain<T>(Func<T> step)
        {
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                steps.Add(() =>
                {
                    try { result = step(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new Exception("on the main thread", error);
            return result;
        }

        internal static void Run(Action step) => Run(() => { step(); return 0; });

        /// <summary>Lets the main thread work until the condition, checked there, holds.</summary>
        internal static void WaitFor(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!Run(condition))
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Thread.Sleep(20);
            }
        }
    }
}
