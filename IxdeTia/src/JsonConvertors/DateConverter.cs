/*
 * Maps DateTime and DateTime? values to and from JSON text. ReadJson branches on the token type,
 * tries the fixed Format first and falls back to a general invariant parse; WriteJson writes
 * Format through the invariant culture, so no local calendar or separators get into the text.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace IxdeTia.JsonConvertors
{
    /// <summary>
    /// Writes a DateTime as "yyyy-MM-ddTHH:mm:ss" with no zone, in the invariant culture. Reads
    /// that form back, any other date text DateTime can parse, or a date token; null or empty
    /// text gives DateTime.MinValue.
    /// </summary>
    public class DateConverter : JsonConverter
    {
        public const string Format = "yyyy-MM-ddTHH:mm:ss";

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    // For DateTime? a null token stays null; only the non-nullable type falls back
                    // to default(DateTime).
                    return objectType == typeof(DateTime?) ? (object)null : default(DateTime);
                case JsonToken.Date:
                    // A reader with date parsing on may hand over a DateTimeOffset; its DateTime
                    // keeps the clock time and drops the offset, so 10:00+02:00 becomes 10:00.
                    return reader.Value is DateTimeOffset offset ? offset.DateTime : (DateTime)reader.Value;
                case JsonToken.String:
                    var text = (string)reader.Value;
                    if (string.IsNullOrWhiteSpace(text))
                        return objectType == typeof(DateTime?) ? (object)null : default(DateTime);
                    if (DateTime.TryParseExact(text, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                        return date;
                    // Text that matches neither form, such as "tomorrow", makes DateTime.Parse
                    // throw a FormatException instead of giving a default.
                    return DateTime.Parse(text, CultureInfo.InvariantCulture);
                default:
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType} when reading a date.");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            // The Kind is not written, so a UTC value and a local value with the same clock time
            // give the same text.
            writer.WriteValue(((DateTime)value).ToString(Format, CultureInfo.InvariantCulture));
        }
    }
}
