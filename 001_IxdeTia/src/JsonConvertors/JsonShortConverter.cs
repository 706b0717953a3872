using System;
using System.Globalization;
using Newtonsoft.Json;

namespace IxdeTia.JsonConvertors
{
    /// <summary>
    /// Writes a short as a JSON number. Reads a number (a fraction is cut off) or numeric text;
    /// null, empty or non-numeric text gives 0.
    /// </summary>
    public class JsonShortConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(short) || objectType == typeof(short?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Integer:
                case JsonToken.Float:
                    return (short)Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.String:
                    return double.TryParse(((string)reader.Value).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? (short)number : (short)0;
                case JsonToken.Boolean:
                    return (bool)reader.Value ? (short)1 : (short)0;
                case JsonToken.Null:
                    return objectType == typeof(short?) ? (object)null : (short)0;
                default:
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType} when reading a short.");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteValue((short)value);
        }
    }
}
