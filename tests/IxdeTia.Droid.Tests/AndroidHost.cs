using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using IxdeTia.Data;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Tests;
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
            var folder = NewInstall();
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
        /// agreed to the terms, the climber signed in, a hold setup with two hold sets and one configuration, chosen for
        /// the user's board, and a few holds.
        /// </summary>
        static void SignedInWithABoard(string folder)
        {
            var workunit = new Workunit { DatabasePath = folder };
            workunit.Initialize();
            App.Workunit = workunit;
            workunit.SettingsRepository.Insert(new Settings { HasLoggedIn = true, HasPerformedSetup = true, AgreeTerms = true, HasUpgraded = true, AccessToken = "token", BluetoothTimeout = 1 });
            workunit.ClimberRepository.Insert(new Climber { UserId = "u2", Nickname = "Ann" });
            var setup = TestData.AddBoard(workunit);
            // One problem of the wall's, as the first sync stores it.
            workunit.ProblemRepository.SaveFromView(new ProblemView
            {
                ApiId = 101, Name = "First light", Grade = "6B+", Setby = "setter", SetbyId = "u1", Method = "Feet follow hands",
                MoonBoardConfigurationId = 1, Holdsetup = new HoldsetupView { Description = setup.Description },
                Holdsets = new List<HoldsetView> { new HoldsetView { ApiId = 4 } },
                Moves = new List<MoveView> { new MoveView { Description = "A5", IsStart = true }, new MoveView { Description = "F9" }, new MoveView { Description = "K18", IsEnd = true } }
            });
        }

        internal static Process Start(string dll, string arguments)
        {
            var start = new ProcessStartInfo("dotnet", $"\"{dll}\" {arguments}") { RedirectStandardInput = true, RedirectStandardOutput = true };
            return Process.Start(start);
        }

        /// <summary>The Host as its users run it, as a child process with the given data folder: the commands, then quit.</summary>
        internal static string RunHost(string folder, int exitSeconds, params string[] commands)
        {
            using var host = Start(Path.Combine(AppContext.BaseDirectory, "IxdeTia.Host.dll"), $"\"{folder}\"");
            foreach (var command in commands.Append("quit"))
                host.StandardInput.WriteLine(command);
            var output = host.StandardOutput.ReadToEnd();
            Assert.True(host.WaitForExit(exitSeconds * 1000));
            return output;
        }

        internal static string NewInstall() => Path.Combine(Path.GetTempPath(), "ixdetia-droid-tests", Guid.NewGuid().ToString("N"));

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
