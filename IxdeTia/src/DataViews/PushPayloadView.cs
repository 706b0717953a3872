using IxdeTia.Extensions;
using Newtonsoft.Json;

namespace IxdeTia.DataViews
{
    /// <summary>
    /// Payload for registering or removing a device for push notifications.
    /// </summary>
    public class PushPayloadView
    {
        /// <summary>
        /// The token generated from OneSignal when setting the subscription.
        /// saving onesignal id as device token
        /// </summary>
        public string DeviceToken { get; set; }


        /// <summary>
        /// saving onesignal id as device token
        /// </summary>
        public string OldToken { get; set; }


        /// <summary>
        /// saving onesignal id on turning off notifications
        /// </summary>
        public string OneSignalId { get; set; }
        /// <summary>
        /// Serializes to JSON with null properties left out, so a payload that sets only one of the
        /// three tokens sends just that field.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }
    }
}
