/*
 * Runs the Android app in a test host and checks what it shows. A fresh install must open on the
 * sign-in or sign-up choice. Every XAML page and content view in the app's assembly must be built
 * and pushed on the flyout's detail navigation. The second test keeps one set of types already
 * seen on screen across its loop, and collects every failure into a single assertion, including
 * crashes the host queues after a push.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace IxdeTia.Droid.Tests
{
    public class StartTests
    {
        [Fact]
        public void ANewInstallStartsOnTheChoiceToSignInOrSignUp()
        {
            var output = AndroidHost.RunHost(AndroidHost.NewInstall(), 30, "show");
            Assert.Contains("page PreAuthorisation", output);
            Assert.Contains("button \"LOG IN\"", output);
            Assert.Contains("button \"SIGN UP\"", output);
        }

        /// <summary>
        /// Each page is built from its XAML and opened on the app's navigation as the app opens
        /// it, renderers and all; then each content view no page showed is opened on a page of
        /// its own. A missing resource, converter or named element fails it.
        /// </summary>
        [Fact]
        public void EveryPageAndContentViewOpensWithItsViewModel()
        {
            // Only types with a private InitializeComponent are kept, so only views built from
            // XAML. Pages sort before content views, so a content view that already showed inside
            // a page is skipped when its turn comes.
            var views = typeof(App).Assembly.GetTypes()
                .Where(it => !it.IsAbstract && (typeof(Page).IsAssignableFrom(it) || typeof(ContentView).IsAssignableFrom(it))
                    && it.GetMethod("InitializeComponent", BindingFlags.NonPublic | BindingFlags.Instance) != null)
                .OrderBy(it => typeof(Page).IsAssignableFrom(it) ? 0 : 1).ThenBy(it => it.Name)
                .ToList();
            // The main page is open already, so its type starts the set and it is never pushed a
            // second time.
            var shown = new HashSet<Type> { AndroidHost.Run(() => Application.Current.MainPage.GetType()) };
            var failures = new List<string>();
            // TimerSettings opens from the Timer page, which has a timer.
            AndroidHost.Run(() => App.Locator.Timer.Timer = new DataViews.MoonTimerView());
            foreach (var type in views.Where(it => !shown.Contains(it)))
            {
                var push = AndroidHost.Run(() =>
                {
                    try
                    {
                        var view = (VisualElement)Activator.CreateInstance(type);
                        // A content view can't be pushed by itself, so it is wrapped in a bare
                        // ContentPage. Only real pages are checked for a view model below.
                        var page = view as Page ?? new ContentPage { Content = (View)view };
                        var opened = ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(page);
                        AndroidHost.Host.Execute("wait 0.2");
                        if (view is Page && page.BindingContext == null)
                            return Task.FromException(new Exception("no view model"));
                        shown.UnionWith(page.Descendants().Select(it => it.GetType()));
                        return opened;
                    }
                    catch (Exception e)
                    {
                        // Errors from building or pushing come back as a faulted task, so the loop
                        // records them and moves on to the next type.
                        return Task.FromException(e);
                    }
                });
                if (push.IsFaulted)
                    failures.Add(type.Name + ": " + push.Exception.GetBaseException());
                // Crashes the host queued during this push are charged to the type just opened.
                while (AndroidHost.Crashes.TryDequeue(out var crash))
                    failures.Add(type.Name + " (later): " + crash);
                // Going back to the root makes each push start from the same page.
                AndroidHost.Run(() => ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopToRootAsync());
            }
            Assert.True(failures.Count == 0, string.Join("\n", failures));
        }
    }
}
