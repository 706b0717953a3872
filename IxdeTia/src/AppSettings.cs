using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxdeTia
{
    /// <summary>
    /// App-wide constants (colours, poll times, keys, names) and the helpers that turn counts and
    /// ascents into display text.
    /// </summary>
    public static class AppSettings
    {
        #region Colours

        public static readonly Color MoonOrangeColor = Color.FromHex("#F39200");
        public static readonly Color MoonLightOrangeColor = Color.FromHex("#F8C57C");
        public static readonly Color MoonLighterOrangeColor = Color.FromHex("#FCE6B1");
        public static readonly Color MoonGreyColor = Color.FromHex("#343434");
        public static readonly Color MoonLightGreyColor = Color.FromHex("#CCCCCC");
        public static readonly Color MoonPaleGreyColor = Color.FromHex("#FAFAFA");
        public static readonly Color MoonBluetoothColor = Color.FromHex("#0082FC");

        #endregion

        #region Service

        /// <summary>
        /// Licence key handed to SyncfusionLicenseProvider at start-up.
        /// </summary>
        public const string Syncfusion = "{Your Syncfusion license key here}";

        /// <summary>
        /// OAuth client id sent with every token request.
        /// </summary>
        public const string Client = "IxdeTia";

        /// <summary>
        /// Seconds before a web API request is given up; the user's service timeout setting.
        /// </summary>
        public static int WebAPIRequestTimeout => App.Settings.ServiceTimeout;

        /// <summary>
        /// Minutes between two polls of the web API for new problems and other changes.
        /// </summary>
        public const int WebServicePollTime = 5;

        /// <summary>
        /// Wait before the system settings are asked for after a start or resume.
        /// </summary>
        public static readonly TimeSpan SystemPollTime = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Minutes between two checks for new shared items.
        /// </summary>
        public const int MessagesPollTime = 1;

        /// <summary>
        /// Minutes between two checks for new contact requests.
        /// </summary>
        public const int ContactRequestsPollTime = 1;

        /// <summary>
        /// Base address of the board directory images; an item's ImageUrl is appended.
        /// </summary>
        public static string MoonBoardDirectoryItemUrl => TextResources.MoonBoardDirectoryItemUrl;

        /// <summary>
        /// The app's version, sent to the web API and shown in the menu.
        /// </summary>
        public static string CurrentAppVersion => typeof(AppSettings).GetTypeInfo().Assembly.GetName().Version.ToString();

        #endregion

        #region Names

        /// <summary>
        /// Name of the special list that holds the bookmarked problems.
        /// </summary>
        public const string RecentProblemListName = "Bookmarked";

        /// <summary>
        /// Folder, under the app data folder, that holds the board renders.
        /// </summary>
        public const string MoonboardFolderName = "MoonBoard";

        public const string DefaultWaitText = "Please wait...";

        #endregion

        /// <summary>
        /// True only on Android when the device reports its animations as switched off.
        /// </summary>
        public static bool IsAndroidAndAnimationsAreDisabled =>
            Device.RuntimePlatform == Device.Android && DependencyService.Get<IAndroidAnimations>()?.AnimationsAreDisabled == true;

        #region Display text

        /// <summary>
        /// Count and noun, e.g. "1 problem", "12 problems"; the noun defaults to "problem".
        /// </summary>
        public static string CountToDisplayText(int count, string text = "problem")
        {
            return string.Empty.ToDisplayText(text, count);
        }

        /// <summary>
        /// e.g. "3 repeats".
        /// </summary>
        public static string RepeatsToDisplayText(int repeats)
        {
            return CountToDisplayText(repeats, "repeat");
        }

        /// <summary>
        /// "First ascent" for the setter; otherwise the tries text as logged ("Flashed", "2nd try",
        /// ...), with the attempts added for "more than 3 tries" and "Project" when there are any,
        /// e.g. "7 tries" or "Project (5 attempts)". No tries gives an empty text.
        /// </summary>
        public static string AscentToDisplayText(bool firstAscender, string numberOfTries, int attempts)
        {
            if (firstAscender)
                return "First ascent";

            if (numberOfTries.IsEmpty())
                return string.Empty;

            if (attempts > 0)
            {
                if (numberOfTries == LogbookEntryView.MoreThanThreeTries)
                    return $"{attempts} tries";

                if (numberOfTries == LogbookEntryView.Project)
                    return $"{numberOfTries} ({CountToDisplayText(attempts, "attempt")})";
            }

            return numberOfTries;
        }

        /// <summary>
        /// Colour of the ascent text.
        /// </summary>
        public static Color AscentToColor()
        {
            return MoonOrangeColor;
        }

        /// <summary>
        /// The climber's grade for a problem, in the comment cells.
        /// </summary>
        public static string UserGradeToDisplayText(string nickname, string grade)
        {
            return string.Format(TextResources.CommentCellUserGradeText, nickname, grade);
        }

        #endregion

        /// <summary>
        /// Name of the board render for a hold setup and its hold sets: the setup id followed by
        /// the hold set ids in ascending order, e.g. "2_4_7". Without hold sets, those of the setup
        /// are taken.
        /// </summary>
        public static string HoldsetpViewToUniqueImageId(HoldsetupView holdsetup, IEnumerable<HoldsetView> holdsets)
        {
            if (holdsetup.IsNull())
                return null;

            var ids = (holdsets ?? holdsetup.Holdsets ?? new List<HoldsetView>()).Select(it => it.Id).OrderBy(it => it);
            return string.Join("_", new[] { holdsetup.Id }.Concat(ids));
        }

        #region Measurement

        const string DefaultMeasurement = "Metric";

        static string MeasurementFile => Path.Combine(FileSystem.AppDataDirectory, "Measurement");

        /// <summary>
        /// "Metric" or "Imperial", as last stored; "Metric" until one is stored.
        /// </summary>
        public static async Task<string> GetUserMeasurementAsync()
        {
            if (!File.Exists(MeasurementFile))
                return DefaultMeasurement;

            using (var reader = new StreamReader(MeasurementFile))
            {
                var value = await reader.ReadToEndAsync().ConfigureAwait(false);
                return value.IsEmpty() ? DefaultMeasurement : value.Trim();
            }
        }

        public static async Task SetUserMeasurementAsync(string measurement)
        {
            using (var writer = new StreamWriter(MeasurementFile, false))
            {
                await writer.WriteAsync(measurement).ConfigureAwait(false);
            }
        }

        #endregion
    }
}
