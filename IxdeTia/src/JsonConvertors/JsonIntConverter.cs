/*
 * Reads loosely typed JSON into int and int?, and through the subclass into short and short?.
 * ReadJson finds the underlying type, turns each accepted token into a truncated number and
 * converts it with Convert.ChangeType, so one body serves both widths.
 */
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
            // For int? this is int; comparing it with objectType later tells nullable targets from
            // plain ones.
            var type = Nullable.GetUnderlyingType(objectType) ?? objectType;
            switch (reader.TokenType)
            {
                case JsonToken.Integer:
                case JsonToken.Float:
                    // Truncation goes toward zero: 3.9 gives 3 and -3.9 gives -3. A value outside
                    // the target range, such as 40000 for a short, makes ChangeType throw an
                    // OverflowException.
                    return Convert.ChangeType(Math.Truncate(Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture)), type, CultureInfo.InvariantCulture);
                case JsonToken.String:
                    // " 12.7 " is trimmed and gives 12; "abc" fails the parse and gives 0.
                    return Convert.ChangeType(double.TryParse(((string)reader.Value).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? Math.Truncate(number) : 0, type, CultureInfo.InvariantCulture);
                case JsonToken.Boolean:
                    // true becomes 1 and false becomes 0.
                    return Convert.ChangeType((bool)reader.Value ? 1 : 0, type, CultureInfo.InvariantCulture);
                case JsonToken.Null:
                    // Nullable targets read null as null, plain ones as 0.
                    return type != objectType ? null : Convert.ChangeType(0, type, CultureInfo.InvariantCulture);
                default:
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType} when reading {type.Name}.");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteValue(value);
        }
    }
}
