// Stand-in for the OneSignal push SDK (Com.OneSignal, Com.OneSignal.Abstractions): no push service exists here, so
// nothing arrives by itself; the settings are kept and the host/tests can deliver a notification with Raise*.
namespace Com.OneSignal
{
    using System.Collections.Generic;
    using Com.OneSignal.Abstractions;

    public class OneSignal
    {
        NotificationReceived received;
        NotificationOpened opened;

        OneSignal() { }

        public static OneSignal Current { get; } = new OneSignal();

        public string AppId { get; private set; }

        public OSInFocusDisplayOption InFocusDisplayType { get; private set; }

        public Dictionary<string, bool> InitSettings { get; private set; }

        public bool Subscribed { get; private set; } = true;

        public Builder StartInit(string appId) { AppId = appId; return new Builder(this); }

        /// <summary>The ids come from the push service, which does not exist here: the callback is never called.</summary>
        public void IdsAvailable(IdsAvailableCallback callback) { }

        public void SetSubscription(bool enable) => Subscribed = enable;

        public void RaiseNotificationReceived(OSNotification notification) => received?.Invoke(notification);

        public void RaiseNotificationOpened(OSNotificationOpenedResult result) => opened?.Invoke(result);

        public class Builder
        {
            readonly OneSignal owner;
            NotificationReceived received;
            NotificationOpened opened;
            OSInFocusDisplayOption display = OSInFocusDisplayOption.InAppAlert;
            Dictionary<string, bool> settings;

            internal Builder(OneSignal owner) { this.owner = owner; }

            public Builder HandleNotificationReceived(NotificationReceived handler) { received = handler; return this; }

            public Builder HandleNotificationOpened(NotificationOpened handler) { opened = handler; return this; }

            public Builder InFocusDisplaying(OSInFocusDisplayOption option) { display = option; return this; }

            public Builder Settings(Dictionary<string, bool> settings) { this.settings = settings; return this; }

            public void EndInit() { owner.received = received; owner.opened = opened; owner.InFocusDisplayType = display; owner.InitSettings = settings; }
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
