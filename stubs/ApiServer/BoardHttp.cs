// Stand-in for the web API's board part: request bodies, answers and the small HTTP helpers the board
// endpoints share (bearer check through Accounts.UserOf, ticks in paths, ApiResponse answers).
using System.Text.Json;

public class HoldsetupIn
{
    public int Id { get; set; }
    public int ApiId { get; set; }
    public string Description { get; set; }
}

/// <summary>The app's ProblemView as posted (add, update, publish) — only what is read.</summary>
public class ProblemIn
{
    public int Id { get; set; }
    public int ApiId { get; set; }
    public string Name { get; set; }
    public string Grade { get; set; }
    public string Method { get; set; }
    public int MoonBoardConfigurationId { get; set; }
    public HoldsetupIn Holdsetup { get; set; }
    public List<BoardMove> Moves { get; set; }
}

public class ApiIdIn
{
    public int ApiId { get; set; }
}

/// <summary>The app's LogbookEntryView as posted.</summary>
public class LogbookIn
{
    public ApiIdIn Problem { get; set; }
    public ApiIdIn MoonBoard { get; set; }
    public string NumberOfTries { get; set; }
    public short Rating { get; set; }
    public int Attempts { get; set; }
    public string Grade { get; set; }
    public string Comment { get; set; }
    public bool FirstAscender { get; set; }
    public bool IsSuggestedBenchmark { get; set; }
    public DateTime DateClimbed { get; set; }
}

/// <summary>The app's APIListView as posted.</summary>
public class ListIn
{
    public int Id { get; set; }
    public int ApiId { get; set; }
    public int HoldsetupId { get; set; }
    public int ConfigurationId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public List<int> Items { get; set; }
}

public static partial class Board
{
    // ApiStatus (IxdeTia/src/Shared/Enum.cs): 1 = Ok, 2 = Error.
    static object Response(int status, string message, object parameter = null, int? apiId = null) =>
        new { Parameter = parameter, Message = message, Status = status, ApiId = apiId };

    static IResult Ok(object value) => Results.Json(value, Json);
    static IResult OkResponse(string message, object parameter = null, int? apiId = null) => Results.Json(Response(1, message, parameter, apiId), Json);
    static IResult Error(int statusCode, string message) => Results.Json(Response(2, message), Json, statusCode: statusCode);
    static IResult BadRequest(string message) => Error(400, message);
    static IResult NotFound(string message) => Error(404, message);
    static IResult Forbidden(string message) => Error(403, message);

    /// <summary>Runs the handler for the signed-in user under the data lock; 401 without a valid bearer token.</summary>
    static IResult Authorised(HttpContext ctx, Func<User, IResult> handler)
    {
        var user = Accounts.UserOf(ctx);
        if (user == null) return Error(401, "Authorization has been denied for this request.");
        lock (Gate) return handler(user);
    }

    /// <summary>As Authorised, with the JSON body read (case-insensitively) first; 400 if it doesn't parse.</summary>
    static async Task WithBody<T>(HttpContext ctx, Func<User, T, IResult> handler) where T : class
    {
        IResult result;
        var user = Accounts.UserOf(ctx);
        if (user == null)
        {
            result = Error(401, "Authorization has been denied for this request.");
        }
        else
        {
            T body = null;
            try { body = await JsonSerializer.DeserializeAsync<T>(ctx.Request.Body, Json); }
            catch (JsonException) { }
            if (body == null) result = BadRequest("The request body could not be read.");
            else lock (Gate) result = handler(user, body);
        }
        await result.ExecuteAsync(ctx);
    }

    /// <summary>Path ticks (DateTime.Ticks, no zone) to a date; null for a missing segment, false for a bad one.</summary>
    static bool TryTicks(string text, out DateTime? date)
    {
        date = null;
        if (string.IsNullOrEmpty(text)) return true;
        if (!long.TryParse(text, out var ticks) || ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks) return false;
        date = new DateTime(ticks);
        return true;
    }

    static bool TryId(string text, out int id) => int.TryParse(text, out id);

    /// <summary>
    /// The time of a change, whole seconds (what the app's dates carry) with no zone, and always later than
    /// the previous stamp so "changed since" by the app's watermark never misses a change in the same second.
    /// </summary>
    static DateTime Stamp()
    {
        var n = DateTime.Now;
        var t = new DateTime(n.Year, n.Month, n.Day, n.Hour, n.Minute, n.Second, DateTimeKind.Unspecified);
        if (t <= lastStamp) t = lastStamp.AddSeconds(1);
        return lastStamp = t;
    }
}
