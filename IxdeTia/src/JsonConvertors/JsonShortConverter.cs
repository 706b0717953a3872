using System;

namespace IxdeTia.JsonConvertors
{
    /// <summary>
    /// Writes a short as a JSON number. Reads a number (a fraction is cut off) or numeric text;
    /// null, empty or non-numeric text gives 0. Reads and writes as JsonIntConverter does.
    /// </summary>
    public class JsonShortConverter : JsonIntConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(short) || objectType == typeof(short?);
        }
    }
}
