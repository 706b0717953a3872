// Stand-in for the OneSignal push SDK (Com.OneSignal, Com.OneSignal.Abstractions): no push service exists here, so
// nothing is registered with one and no notification arrives by itself. The install gets its player id and push
// token once, made at random and kept in the app's personal folder; a tap on a notification comes from the host
// (OpenNotification) and goes to the opened handler.
namespace Com.OneSignal
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Com.OneSignal.Abstractions;

    public class OneSignal
    {
        NotificationOpened opened;

        OneSignal() { }

        public static OneSignal Current { get; } = new OneSignal();

        public Builder StartInit(string appId) => new Builder(this);

        /// <summary>The install's ids, made the first time and kept for the install, as the SDK keeps them.</summary>
        public void IdsAvailable(IdsAvailableCallback callback)
        {
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".onesignal-ids");
            if (!File.Exists(file))
                File.WriteAllLines(file, new[] { Guid.NewGuid().ToString(), Guid.NewGuid().ToString("N") });
            var ids = File.ReadAllLines(file);
            callback(ids[0], ids[1]);
        }

        public void SetSubscription(bool enable) { }

        /// <summary>The user taps a notification with this body: the opened handler gets it.</summary>
        public void OpenNotification(string body) => opened?.Invoke(new OSNotificationOpenedResult
        {
            action = new OSNotificationAction { type = OSNotificationAction.ActionType.Opened },
            notification = new OSNotification { payload = new OSNotificationPayload { body = body } }
        });

        public class Builder
        {
            readonly OneSignal owner;

            internal Builder(OneSignal owner) { this.owner = owner; }

            public Builder HandleNotificationReceived(NotificationReceived handler) => this;

            public Builder HandleNotificationOpened(NotificationOpened handler) { owner.opened = handler; return this; }

            public Builder InFocusDisplaying(OSInFocusDisplayOption option) => this;

            public Builder Settings(Dictionary<string, bool> settings) => this;

            public void EndInit() { }
        }
    }
}

namespace Com.OneSignal.Abstractions
{
    public delegate void NotificationReceived(OSNotification notification);

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public class OSNotificationPayload
    {
        public string body;
    }

    public class OSNotification
    {
        public OSNotificationPayload payload;
    }

    public class OSNotificationAction
    {
        public enum ActionType { Opened, ActionTaken }

        public ActionType type;
    }

    public class OSNotificationOpenedResult
    {
        public OSNotificationAction action;
        public OSNotification notification;
    }
}
