using System;
using System.Globalization;
using Newtonsoft.Json;

namespace IxdeTia.JsonConvertors
{
    /// <summary>
    /// Writes an int as a JSON number. Reads a number (a fraction is cut off) or numeric text;
    /// null, empty or non-numeric text gives 0.
    /// </summary>
    public class JsonIntConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(int) || objectType == typeof(int?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Integer:
                case JsonToken.Float:
                    return (int)Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.String:
                    return double.TryParse(((string)reader.Value).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? (int)number : 0;
                case JsonToken.Boolean:
                    return (bool)reader.Value ? 1 : 0;
                case JsonToken.Null:
                    return objectType == typeof(int?) ? (object)null : 0;
                default:
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType} when reading an int.");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteValue((int)value);
        }
    }
}
