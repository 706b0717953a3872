// Stand-in for the OneSignal push SDK (Com.OneSignal, Com.OneSignal.Abstractions): no push service exists here, so
// nothing is registered with one and no notification or id ever arrives.
namespace Com.OneSignal
{
    using System.Collections.Generic;
    using Com.OneSignal.Abstractions;

    public class OneSignal
    {
        OneSignal() { }

        public static OneSignal Current { get; } = new OneSignal();

        public Builder StartInit(string appId) => new Builder();

        /// <summary>The ids come from the push service, which does not exist here: the callback is never called.</summary>
        public void IdsAvailable(IdsAvailableCallback callback) { }

        public void SetSubscription(bool enable) { }

        public class Builder
        {
            internal Builder() { }

            public Builder HandleNotificationReceived(NotificationReceived handler) => this;

            public Builder HandleNotificationOpened(NotificationOpened handler) => this;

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
