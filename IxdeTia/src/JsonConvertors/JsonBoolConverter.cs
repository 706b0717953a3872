/*
 * Lets bool fields take the loose forms an API may send. ReadJson switches on the token: booleans
 * pass through, numbers are compared with zero, and strings are trimmed and tried first as bool
 * words, then as invariant numbers.
 */
using System;
using Newtonsoft.Json;

namespace IxdeTia.JsonConvertors
{
    /// <summary>
    /// Writes a plain JSON true/false. Reads true/false, a number (anything but 0 is true) or
    /// text such as "true", "True", "1" or "0"; null, empty or other text gives false.
    /// </summary>
    public class JsonBoolConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool) || objectType == typeof(bool?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Boolean:
                    return (bool)reader.Value;
                case JsonToken.Integer:
                case JsonToken.Float:
                    // Integers and floats both go through double, so 0.5 and -1 are true and 0.0
                    // is false.
                    return Convert.ToDouble(reader.Value) != 0;
                case JsonToken.String:
                    var text = ((string)reader.Value).Trim();
                    if (bool.TryParse(text, out var result))
                        return result;
                    // "yes" fails both parses and gives false; " 2 " is trimmed, parses as 2 and
                    // gives true.
                    return double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number) && number != 0;
                case JsonToken.Null:
                    // Only bool? keeps null; a plain bool reads null as false.
                    return objectType == typeof(bool?) ? (object)null : false;
                default:
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType} when reading a bool.");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteValue((bool)value);
        }
    }
}
