/*
 * Drives the started app from its home page with Host commands and checks what Android's side
 * leaves behind: the page after leaving rankings, the web view's overlay, a shared picture, and
 * the pages that notifications open. Every step runs on the app's main thread through
 * AndroidHost.Run. Commands gathers the commands' results and the app's console output into one
 * text, in order.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace IxdeTia.Droid.Tests
{
    /// <summary>Jobs that rest on Android's part: pages appearing, web pages, shares, push notifications.</summary>
    public class PlatformTests
    {
        /// <summary>From the home page, the typed commands; what they and the app printed.</summary>
        static string Commands(params string[] commands)
        {
            var output = new StringWriter();
            var console = Console.Out;
            // Console.Out is process-wide, so whatever the main thread writes during the commands
            // also lands in output. The finally restores the old writer even when a step throws.
            Console.SetOut(output);
            try
            {
                // Popping to the root makes every call start from the home page, whatever page the
                // last test left open.
                AndroidHost.Run(() => ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopToRootAsync());
                foreach (var command in commands)
                    output.WriteLine(AndroidHost.Run(() => AndroidHost.Host.Execute(command)));
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void GoingBackFromRankingsHidesTheirProgress()
        {
            var output = Commands("tap START CLIMBING!", "wait 1", "menu", "row list 12", "wait 1", "back", "wait 1", "show");
            Assert.Contains("row 12: RANKING", output);
            // Only the text after the last "page " is checked, which is the final show's listing,
            // so progress text in earlier listings does not count.
            Assert.DoesNotContain("Loading rankings...", output.Substring(output.LastIndexOf("page ")));
        }

        [Fact]
        public void RankingsLoseTheirOverlayOnceLoadedAndTheirPageOpensAUsersProfile()
        {
            // Nothing answers on the API host here: the page fails to load, and Navigated clears the overlay all the same.
            var output = Commands("tap START CLIMBING!", "wait 1", "menu", "row list 12", "wait 2", "show", "script", "show", "script u1", "wait 1", "show");
            // Splitting on "page " and dropping the text before the first one leaves one element
            // per show, in order, as long as no other output contains "page ".
            var shows = output.Split("page ").Skip(1).ToArray();
            Assert.Contains("web view wbvBrowser http://localhost:5080/ranking/", shows[0]);
            Assert.DoesNotContain("Please wait...", shows[0]);
            Assert.StartsWith("Browser", shows[1]);
            Assert.StartsWith("UserProfile", shows[2]);
        }

        [Fact]
        public void SharingTheBoardWritesItsPictureAndOffersIt()
        {
            var picture = Path.Combine(AndroidHost.Run(() => App.LocalStorageFolder), "MoonBoard", "moonboard.jpg");
            var share = new[] { "tap START CLIMBING!", "wait 1", "row LstVwProblems 0", "menu", "row list 18" };
            Commands(share);
            // The first share asks for the storage permission: the user grants it and shares again.
            AndroidHost.Run(() =>
            {
                // ToList takes a copy of the keys, so answering a request can change
                // PendingPermissionRequests without disturbing the loop.
                foreach (var request in AndroidHost.Activity.PendingPermissionRequests.Keys.ToList())
                    AndroidHost.Activity.AnswerPermissionRequest(request, true);
            });
            var output = Commands(share);
            Assert.Contains("started intent: android.intent.action.CHOOSER, title Share FIRST LIGHT, intent {android.intent.action.SEND, type image/*, stream content://", output);
            Assert.True(File.Exists(picture));
        }

        [Fact]
        public void TheInstallHasAPushTokenAndATappedNotificationOpensItsPage()
        {
            Assert.NotEmpty(AndroidHost.Run(() => App.Settings.DeviceToken));
            var output = Commands("notify Ann sent you a contact request", "wait 1", "show", "notify Ann has shared a List called Projects", "wait 1", "show");
            Assert.Contains("page Contacts \"\"", output);
            Assert.Contains("Pending requests", output);
            Assert.Contains("page SharedItems", output);
        }
    }
}
