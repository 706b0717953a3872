using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxdeTia.Droid.Tests
{
    /// <summary>
    /// The app started once for the test run as Android starts it, on a new install: MainActivity
    /// is created and taken through OnCreate, OnStart and OnResume on a main thread of its own,
    /// which then runs the main-thread queue. Tests run their steps on that thread.
    /// </summary>
    internal static class AndroidHost
    {
        static readonly BlockingCollection<Action> steps = new BlockingCollection<Action>();

        static readonly Lazy<MainActivity> activity = new Lazy<MainActivity>(() => OnMain(() =>
        {
            var started = new MainActivity();
            started.PerformCreate(new Bundle());
            started.PerformStart();
            started.PerformResume();
            return started;
        }));

        internal static MainActivity Activity => activity.Value;

        static AndroidHost()
        {
            var home = Path.Combine(Path.GetTempPath(), "ixdetia-droid-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            System.Environment.SetEnvironmentVariable("HOME", home);
            new Thread(() =>
            {
                while (true)
                {
                    Forms.RunPending();
                    if (steps.TryTake(out var step, 10))
                        step();
                }
            }) { IsBackground = true, Name = "main" }.Start();
        }

        /// <summary>Runs a step on the main thread of the started app and waits for it.</summary>
        internal static T Run<T>(Func<T> step)
        {
            _ = Activity;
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
