/*
 * Request holding one contact id; ToString serializes it to JSON and leaves ContactId out when it
 * is null.
 */
using IxdeTia.ViewModels;
using Newtonsoft.Json;

namespace IxdeTia.Shared.Views
{
    public class AddContactView
    {
        public string ContactId { get; set; }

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
