/*
 * Holds app settings, sync timestamps and login tokens for binding, and writes them to the single
 * settings row. Update loads the first row from the settings repository and copies the flags,
 * tokens and timeouts. It stores each nullable timestamp as its tick count in text, or null when
 * unset. Only HasLoggedIn raises change notification. SetLogbookLastInsertedDate changes just the
 * in-memory value, so Update must follow to persist it.
 */
using System;
using System.Linq;
using SQLite;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
namespace IxdeTia.DataViews
{
	public class SettingsView : BaseNotify
	{
		/// <summary>
		/// Backing field for HasLoggedIn, the only notifying property here.
		/// </summary>
		private bool hasLoggedIn;

		/// <summary>
		/// Not used by Update, which always edits the repository's first row.
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Set from the newest logbook row by SetLogbookLastInsertedDate.
		/// </summary>
		public DateTime? LogbookEntryLastInserted { get; set; }

		public DateTime? MyListLastInserted { get; set; }

		public int LastProblemId { get; set; }

		/// <summary>
		/// Like the other nullable timestamps, Update saves this as DateTime.Ticks text. Ticks
		/// carry no DateTimeKind, so the kind is lost on the way to storage.
		/// </summary>
		public DateTime? ProblemsLastInserted { get; set; }

        public DateTime? ProblemsLastUpdated { get; set; }

        public DateTime? ProblemsLastDeleted { get; set; }

        public DateTime? ContactListLastInserted { get; set; }

        public DateTime? ContactListLastUpdated { get; set; }

		public DateTime? ShareItemsLastInserted { get; set; }

        public DateTime? HoldsetupsLastInserted { get; set; }
        
        public DateTime? HoldsetupsLastUpdated { get; set; }

        public DateTime? HoldsetupsLastDeleted { get; set; }

		public bool HasPerformedSetup { get; set; }

		public string DeviceToken { get; set; }

		public string OneSignalId { get; set; }

		public bool AllowNotifications { get; set; }

		public bool HasUpgraded { get; set; }

		public bool AgreeTerms { get; set; }

		public bool DismissedMBSplash { get; set; }

        public bool ShowMBSplashOnNextBoot { get; set; }

		/// <summary>
		/// Saved as-is by Update; its unit is not set here.
		/// </summary>
		public int BluetoothTimeout { get; set; }

		public bool LightOnSwipe { get; set; }

		public int ServiceTimeout { get; set; }

		public string LastKnownId { get; set; }

		public string RefreshToken { get; set; }

		/// <summary>
		/// Saved with RefreshToken, Issued, Expires and ExpiresIn on every Update.
		/// </summary>
		public string AccessToken { get; set; }
		public DateTimeOffset Issued { get; set; }

		public DateTimeOffset Expires { get; set; }

		/// <summary>
		/// Persisted but not read by TokenHasExpired, which uses Expires only.
		/// </summary>
		public int ExpiresIn { get; set; }

		/// <summary>
		/// Reports expiry from 120 seconds before Expires onward. With Expires at 10:00:00, the
		/// difference is -120 at 09:58:00, giving true, and -121 at 09:57:59, giving false.
		/// </summary>
		public bool TokenHasExpired() => (DateTimeOffset.Now - Expires).TotalSeconds >= -120;

		/// <summary>
		/// Routed through BaseNotify's SetPropertyChanged so bindings observe login changes.
		/// </summary>
		public bool HasLoggedIn
		{
			get => hasLoggedIn;
			set => SetPropertyChanged(ref hasLoggedIn, value);
		}

		/// <summary>
		/// Takes the newest dateinserted from the logbook table. An empty table leaves
		/// LogbookEntryLastInserted unchanged, and nothing is saved until Update.
		/// </summary>
		public void SetLogbookLastInsertedDate()
		{
			var lastEntity = App.Workunit.LogbookRepository.GetWithRawSql(
				"select * from logbookentry order by dateinserted desc limit 1").FirstOrDefault();
			if (lastEntity.IsNotNull())
			{
				LogbookEntryLastInserted = lastEntity.DateInserted;
			}
		}

		/// <summary>
		/// Edits the existing first settings row in place rather than inserting one, so a settings
		/// row is expected to exist already.
		/// </summary>
		public void Update()
		{
			var settingsEntity = App.Workunit.SettingsRepository.First();
			settingsEntity.HasLoggedIn = HasLoggedIn;
			settingsEntity.HasPerformedSetup = HasPerformedSetup;
			settingsEntity.DeviceToken = DeviceToken;
			settingsEntity.AllowNotifications = AllowNotifications;
			settingsEntity.AccessToken = AccessToken;
			settingsEntity.RefreshToken = RefreshToken;
			settingsEntity.Expires = Expires;
			settingsEntity.ExpiresIn = ExpiresIn;
			settingsEntity.Issued = Issued;
			settingsEntity.OneSignalId = OneSignalId;
			settingsEntity.LastKnownId = LastKnownId;
			settingsEntity.BluetoothTimeout = BluetoothTimeout;
			settingsEntity.ServiceTimeout = ServiceTimeout;
			settingsEntity.HasUpgraded = HasUpgraded;
			settingsEntity.LastProblemId = LastProblemId;
			settingsEntity.LightOnSwipe = LightOnSwipe;
			settingsEntity.AgreeTerms = AgreeTerms;
			settingsEntity.DismissedMBSplash = DismissedMBSplash;
            settingsEntity.ShowMBSplashOnNextBoot = ShowMBSplashOnNextBoot;

			// Each timestamp becomes its tick count as a string, e.g. DateTime.MinValue becomes
			// "0". A missing value clears the stored column to null rather than keeping the old
			// one.
			if (ProblemsLastUpdated.HasValue)
            {
                settingsEntity.ProblemsLastUpdated = ProblemsLastUpdated.Value.Ticks.ToString();
            }
            else
            {
                settingsEntity.ProblemsLastUpdated = null;
            }

            if (ProblemsLastDeleted.HasValue)
            {
                settingsEntity.ProblemsLastDeleted = ProblemsLastDeleted.Value.Ticks.ToString();
            }
            else
            {
                settingsEntity.ProblemsLastDeleted = null;
            }

            if (ProblemsLastInserted.HasValue)
            {
                settingsEntity.ProblemsLastInserted = ProblemsLastInserted.Value.Ticks.ToString();
            }
            else
            {
                settingsEntity.ProblemsLastInserted = null;
            }

			if (LogbookEntryLastInserted.HasValue)
            {
                settingsEntity.LogbookEntryLastInserted = LogbookEntryLastInserted.Value.Ticks.ToString();
            }
            else
            {
                settingsEntity.LogbookEntryLastInserted = null;
            }

            if (ContactListLastInserted.HasValue)
            {
                settingsEntity.ContactListLastInserted = ContactListLastInserted.Value.Ticks.ToString();
            }
            else
            {
                settingsEntity.ContactListLastInserted = null;
            }

            if (ContactListLastUpdated.HasValue)
            {
                settingsEntity.ContactListLastUpdated = ContactListLastUpdated.Value.Ticks.ToString();
            }
            else
            {
                settingsEntity.ContactListLastUpdated = null;
            }

            if (ShareItemsLastInserted.HasValue)
            {
                settingsEntity.ShareItemsLastInserted = ShareItemsLastInserted.Value.Ticks.ToString();
            }
            else
            {
                settingsEntity.ShareItemsLastInserted = null;
            }

            if (MyListLastInserted.HasValue)
            {
                settingsEntity.MyListLastInserted = MyListLastInserted.Value.Ticks.ToString();
            }
            else
            {
                settingsEntity.MyListLastInserted = null;

            }

            if (HoldsetupsLastInserted.HasValue)
            {
                settingsEntity.HoldsetupsLastInserted = HoldsetupsLastInserted.Value.Ticks.ToString();
            }
            else
            {
                settingsEntity.HoldsetupsLastInserted = null;

            }

            if (HoldsetupsLastUpdated.HasValue)
            {
                settingsEntity.HoldsetupsLastUpdated = HoldsetupsLastUpdated.Value.Ticks.ToString();
            }
            else
            {
                settingsEntity.HoldsetupsLastUpdated = null;

            }

            if (HoldsetupsLastDeleted.HasValue)
            {
                settingsEntity.HoldsetupsLastDeleted = HoldsetupsLastDeleted.Value.Ticks.ToString();
            }
            else
            {
                settingsEntity.HoldsetupsLastDeleted = null;

            }

			// One update writes every field copied above in a single call.
			App.Workunit.SettingsRepository.Update(settingsEntity);
		}
    }
}
