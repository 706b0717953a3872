/*
 * A Json.NET contract resolver that keeps only those properties whose JSON names are in a supplied
 * list, so a serializer using it writes nothing else.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
namespace IxdeTia.Shared
{
    /// <summary>
    /// Contract resolver that serializes only the given properties.
    /// </summary>
    public class DynamicContractResolver : DefaultContractResolver
    {
        IList<string> _propertiesToSerialize;
        public DynamicContractResolver(IList<string> propertiesToSerialize)
        {
            _propertiesToSerialize = propertiesToSerialize;
        }

        protected override IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
        {

            // Matching uses the JSON name after any renaming and the list's own Contains, so an
            // ordinary string list matches case-sensitively.
            return base.CreateProperties(type, memberSerialization).Where(p => _propertiesToSerialize.Contains(p.PropertyName)).ToList();
        }
    }
}
