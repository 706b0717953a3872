/*
 * Holds the app's persisted state on one entity: first-run and consent flags, push notification
 * identifiers, the OAuth access and refresh tokens with their issue and expiry values, Bluetooth
 * and service timeouts, and one text marker for each synced table and kind of change.
 */
using System;
using SQLite;

namespace IxdeTia.Data.Entities
{
    /// <summary>
    /// The app's settings, kept as a single row. The sync dates are stored as text, which
    /// SettingsView.Update writes as ticks.
    /// </summary>
    public class Settings : BaseEntity
    {
        /// <summary>
        /// The bool flags default to false on a new row, so each reads as not done or not allowed
        /// until it is set.
        /// </summary>
        public bool HasLoggedIn { get; set; }


        public bool HasPerformedSetup { get; set; }


        public bool HasUpgraded { get; set; }


        public bool AgreeTerms { get; set; }


        public bool DismissedMBSplash { get; set; }


        public bool ShowMBSplashOnNextBoot { get; set; }


        public bool AllowNotifications { get; set; }


        public string DeviceToken { get; set; }


        public string OneSignalId { get; set; }


        public string LastKnownId { get; set; }


        /// <summary>
        /// Both tokens are strings that stay null until set; Issued, Expires and ExpiresIn sit next
        /// to them as the token's timing.
        /// </summary>
        public string AccessToken { get; set; }


        public string RefreshToken { get; set; }


        public DateTimeOffset Issued { get; set; }


        public DateTimeOffset Expires { get; set; }


        public int ExpiresIn { get; set; }


        public int BluetoothTimeout { get; set; }


        public int ServiceTimeout { get; set; }


        /// <summary>
        /// App.Settings reads null as true.
        /// </summary>
        public bool? LightOnSwipe { get; set; }


        public int LastProblemId { get; set; }


        /// <summary>
        /// Each sync marker pairs a table with LastInserted, LastUpdated or LastDeleted, and not
        /// every table has all three: ShareItems and MyList track inserts only. An unset marker is
        /// null.
        /// </summary>
        public string ProblemsLastInserted { get; set; }


        public string ProblemsLastUpdated { get; set; }


        public string ProblemsLastDeleted { get; set; }


        public string LogbookEntryLastInserted { get; set; }


        public string ContactListLastInserted { get; set; }


        public string ContactListLastUpdated { get; set; }


        public string ShareItemsLastInserted { get; set; }


        public string MyListLastInserted { get; set; }


        public string HoldsetupsLastInserted { get; set; }


        public string HoldsetupsLastUpdated { get; set; }


        public string HoldsetupsLastDeleted { get; set; }
    }
}
