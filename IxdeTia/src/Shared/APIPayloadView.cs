using IxdeTia.Extensions;
using Newtonsoft.Json;

namespace IxdeTia.Shared
{
    /// <summary>
    /// Wraps a view sent to the API together with device and account information.
    /// </summary>
    public class APIPayloadView<T>
    {
        /// <summary>
        /// The token generated from OneSignal when setting the subscription.
        /// </summary>
        public string DeviceToken { get; set; }

        /// <summary>  
        /// The date for when switching profiles. so app can manage which profile is on which date
        /// </summary>
        public string Date { get; set; }

        /// <summary>  
        /// Id, so webpage can manage. Basically active account
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// View is serialized with the wrapper; its type decides the JSON shape sent.
        /// </summary>
        private T view;

        public T View
        {
            get { return view; }
            set { view = value; }
        }

        /// <summary>
        /// Nulls are left out, so an unset Date or DeviceToken does not appear in the JSON.
        /// </summary>
        public override string ToString()
        {
            var setting = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            return JsonConvert.SerializeObject(this, setting);
        }
    }
}
