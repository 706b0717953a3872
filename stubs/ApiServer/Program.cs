// Stand-in for the app's web API host (the real service can't be had): an ASP.NET Core minimal API on
// http://localhost:5080/ (or the --urls given), data in memory for the run, seeded from seed.json.
// JSON is System.Text.Json with the C# property names of the app's payload classes (no naming policy),
// request bodies read case-insensitively, enums as numbers, dates written as yyyy-MM-ddTHH:mm:ss
// (the app's DateConverter format).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

var builder = WebApplication.CreateBuilder(args);

if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://localhost:5080");
}

builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);

builder.Services.ConfigureHttpJsonOptions(o => ApiJson.Configure(o.SerializerOptions));

var app = builder.Build();

app.MapAccounts();
app.MapBoard();

app.Run();

/// <summary>JSON settings shared by every endpoint.</summary>
public static class ApiJson
{
    public static readonly JsonSerializerOptions Options = Configure(new JsonSerializerOptions());

    public static JsonSerializerOptions Configure(JsonSerializerOptions o)
    {
        o.PropertyNamingPolicy = null;
        o.PropertyNameCaseInsensitive = true;
        o.NumberHandling = JsonNumberHandling.AllowReadingFromString;
        o.ReadCommentHandling = JsonCommentHandling.Skip;
        o.AllowTrailingCommas = true;
        o.Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        if (!o.Converters.Any(c => c is PlainDateConverter))
        {
            o.Converters.Add(new PlainDateConverter());
        }
        return o;
    }
}

/// <summary>
/// Writes DateTime as yyyy-MM-ddTHH:mm:ss (no zone), as the app's DateConverter does; reads that or
/// any ISO form (an offset is turned into local time), empty text giving DateTime.MinValue.
/// </summary>
public class PlainDateConverter : JsonConverter<DateTime>
{
    public const string Format = "yyyy-MM-ddTHH:mm:ss";

    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var text = reader.GetString();
        if (string.IsNullOrWhiteSpace(text))
        {
            return DateTime.MinValue;
        }
        if (DateTime.TryParseExact(text, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var exact))
        {
            return exact;
        }
        var parsed = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        return parsed.Kind == DateTimeKind.Utc ? parsed.ToLocalTime() : parsed;
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString(Format, CultureInfo.InvariantCulture));
    }
}
