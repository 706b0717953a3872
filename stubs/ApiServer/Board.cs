// Stand-in for the web API's board part (the real service can't be had): hold setups with their hold
// sets, holds, locations and configurations; problems (paged as ApiResult, incremental by the last id
// and the inserted/updated/deleted ticks the app sends; add, update, publish, remove), my problems,
// logbook entries (add, list since a date, remove; a problem's repeat count and rating follow), lists,
// assessment problems and saving an assessment. Data in memory for the run, seeded from seed.json.
// Answers use the app's payload property names (IxdeTia.DataViews and IxdeTia.Shared views).
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

public class BoardMove
{
    public string Description { get; set; }
    public bool IsStart { get; set; }
    public bool IsEnd { get; set; }
}

public class BoardProblem
{
    public int ApiId { get; set; }
    public string Name { get; set; }
    public string Grade { get; set; }
    public string ProblemType { get; set; }
    public string Setby { get; set; }
    public string SetbyId { get; set; }
    public int Repeats { get; set; }
    public short UserRating { get; set; }
    public bool IsBenchmark { get; set; }
    public bool IsMaster { get; set; }
    public bool HasBetaVideo { get; set; }
    public bool Upgraded { get; set; }
    public bool Downgraded { get; set; }
    public string Method { get; set; }
    public int HoldsetupId { get; set; }
    public int MoonBoardConfigurationId { get; set; }
    /// <summary>True for a "my problem" (personal project) of SetbyId; false for a public problem.</summary>
    public bool IsPrivate { get; set; }
    public List<BoardMove> Moves { get; set; } = new();
    public List<int> HoldsetIds { get; set; } = new();
    public DateTime DateInserted { get; set; }
    public DateTime? DateUpdated { get; set; }
    public DateTime? DateDeleted { get; set; }
}

public class BoardLogbookEntry
{
    public int ApiId { get; set; }
    public string UserId { get; set; }
    public int ProblemId { get; set; }
    public string Grade { get; set; }
    public string NumberOfTries { get; set; }
    public int Attempts { get; set; }
    public short Rating { get; set; }
    public string Comment { get; set; }
    public bool FirstAscender { get; set; }
    public bool IsSuggestedBenchmark { get; set; }
    public int MoonBoardId { get; set; }
    public DateTime DateClimbed { get; set; }
    public DateTime EntryDate { get; set; }
}

public class BoardList
{
    public int ApiId { get; set; }
    public string UserId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public int HoldsetupId { get; set; }
    public int ConfigurationId { get; set; }
    public List<int> Items { get; set; } = new();
    public DateTime DateInserted { get; set; }
    public DateTime? DateUpdated { get; set; }
}

public static partial class Board
{
    const int PageSize = 3;          // problems per ApiResult page (small, so the seed already pages)
    const string Project = "Project";

    /// <summary>Answers with the app's property names; bodies read case-insensitively.</summary>
    public static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = null,
        PropertyNameCaseInsensitive = true,
        NumberHandling = JsonNumberHandling.AllowReadingFromString,
        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,   // "6B+" rather than "6B\u002B"
    };

    static readonly object Gate = new();
    static readonly List<BoardProblem> Problems = new();
    static readonly List<BoardLogbookEntry> Logbook = new();
    static readonly List<BoardList> Lists = new();
    static readonly List<JsonNode> Assessments = new();
    static int nextProblemId, nextEntryId = 1, nextListId = 1, nextAssessmentId = 1, nextAssessmentProblemId = 1;
    static DateTime lastStamp;

    static Board()
    {
        foreach (var s in Seed.Data.Problems)
        {
            var setup = Seed.Data.Holdsetups.First(h => h.Id == s.HoldsetupId);
            var moves = s.Start.Select(d => new BoardMove { Description = d, IsStart = true })
                .Concat(s.Middle.Select(d => new BoardMove { Description = d }))
                .Concat(s.End.Select(d => new BoardMove { Description = d, IsEnd = true }))
                .ToList();
            var holdsets = HoldsetsOf(setup, moves, out var error) ?? throw new InvalidDataException($"seed.json: problem {s.Id}: {error}");
            Problems.Add(new BoardProblem
            {
                ApiId = s.Id, Name = s.Name, Grade = s.Grade, ProblemType = s.ProblemType, Method = s.Method,
                IsBenchmark = s.IsBenchmark, SetbyId = s.SetbyId,
                Setby = Seed.Data.Users.FirstOrDefault(u => u.Id == s.SetbyId)?.Nickname,
                HoldsetupId = s.HoldsetupId, MoonBoardConfigurationId = s.ConfigurationId,
                Moves = moves, HoldsetIds = holdsets,
                DateInserted = s.DateInserted, DateUpdated = s.DateInserted,
            });
        }
        nextProblemId = Problems.Select(p => p.ApiId).DefaultIfEmpty(0).Max() + 1;
    }

    // ---- for Accounts (profiles, rankings) ----

    /// <summary>The logbook entries of one user (copies of the list, oldest climb first).</summary>
    public static List<BoardLogbookEntry> LogbookOf(string userId)
    {
        lock (Gate) return Logbook.Where(e => e.UserId == userId).OrderBy(e => e.DateClimbed).ToList();
    }

    /// <summary>A problem by its ApiId (public or private, removed ones too: see DateDeleted), or null.</summary>
    public static BoardProblem ProblemById(int apiId)
    {
        lock (Gate) return Problems.FirstOrDefault(p => p.ApiId == apiId);
    }

    /// <summary>Marks the problem as having a beta video, as the app marks it locally; the feed sends it as updated.</summary>
    public static void MarkBetaVideo(int apiId)
    {
        lock (Gate)
        {
            var problem = Problems.First(p => p.ApiId == apiId);
            problem.HasBetaVideo = true;
            problem.DateUpdated = Stamp();
        }
    }

    /// <summary>A problem as the app's ProblemView JSON object.</summary>
    public static object ProblemViewOf(BoardProblem p) => ProblemView(p);

    // ---- endpoints ----

    public static void MapBoard(this WebApplication app)
    {
        app.MapGet("api/v1/holdsetups/{inserted?}/{updated?}", (HttpContext ctx, string inserted, string updated) =>
            Authorised(ctx, user => GetHoldsetups(inserted, updated)));

        app.MapGet("api/v1/problems/{lastProblemId}/{inserted?}/{updated?}/{deleted?}",
            (HttpContext ctx, string lastProblemId, string inserted, string updated, string deleted) =>
            Authorised(ctx, user => GetProblems(lastProblemId, inserted, updated, deleted)));

        app.MapPost("api/v1/problem/add", async ctx => await WithBody<ProblemIn>(ctx, (user, view) => AddProblem(user, view, ProblemTarget.Public)));
        app.MapPost("api/v1/myproblem/add", async ctx => await WithBody<ProblemIn>(ctx, (user, view) => AddProblem(user, view, ProblemTarget.Private)));
        app.MapPost("api/v1/myproblem/publish", async ctx => await WithBody<ProblemIn>(ctx, (user, view) => AddProblem(user, view, ProblemTarget.Publish)));
        app.MapGet("api/v1/problem/remove/{id}", (HttpContext ctx, string id) => Authorised(ctx, user => RemoveProblem(user, id, false)));
        app.MapGet("api/v1/myproblem/remove/{id}", (HttpContext ctx, string id) => Authorised(ctx, user => RemoveProblem(user, id, true)));
        app.MapGet("api/v1/myproblems", (HttpContext ctx) => Authorised(ctx, GetMyProblems));

        // The app always adds a "/" after the logbook route, and a date brings its own "/", so the path is
        // api/v1/logbook/ or api/v1/logbook//{ticks}: the path is read raw.
        app.MapGet("api/v1/logbook/{**rest}", (HttpContext ctx) => Authorised(ctx, user => GetLogbook(user, ctx.Request.Path.Value)));
        app.MapPost("api/v1/logbookentry/add", async ctx => await WithBody<LogbookIn>(ctx, AddLogbookEntry));
        app.MapGet("api/v1/logbookentry/remove-date/{dateTicks}/{holdsetupApiId}", (HttpContext ctx, string dateTicks, string holdsetupApiId) =>
            Authorised(ctx, user => RemoveLogbookDate(user, dateTicks, holdsetupApiId)));
        app.MapGet("api/v1/logbookentry/remove/{problemApiId}/{entryApiId}", (HttpContext ctx, string problemApiId, string entryApiId) =>
            Authorised(ctx, user => RemoveLogbookEntry(user, problemApiId, entryApiId)));

        app.MapGet("api/v1/lists/{inserted?}", (HttpContext ctx, string inserted) => Authorised(ctx, user => GetLists(user, inserted)));
        app.MapPost("api/v1/list/add", async ctx => await WithBody<ListIn>(ctx, AddList));
        app.MapPost("api/v1/list/remove", async ctx => await WithBody<ListIn>(ctx, RemoveList));

        app.MapGet("api/v1/assessment/problems/{holdsetupApiId}/{configurationId}", (HttpContext ctx, string holdsetupApiId, string configurationId) =>
            Authorised(ctx, user => GetAssessmentProblems(holdsetupApiId, configurationId)));
        app.MapPost("api/v1/assessment/add", async ctx => await WithBody<JsonObject>(ctx, AddAssessment));
    }

    // ---- hold setups ----

    static IResult GetHoldsetups(string inserted, string updated)
    {
        if (!TryTicks(inserted, out var ins) || !TryTicks(updated, out var upd)) return BadRequest("Invalid date.");
        upd ??= ins;
        var setups = Seed.Data.Holdsetups
            .Where(s => ins == null || s.DateInserted > ins || (s.DateUpdated ?? s.DateInserted) > upd)
            .Select(HoldsetupView).ToList();
        return Ok(setups);
    }

    static object HoldsetupView(SeedHoldsetup s) => new
    {
        Id = s.Id,
        ApiId = s.Id,
        DateInserted = s.DateInserted,
        DateUpdated = s.DateUpdated ?? s.DateInserted,
        DateDeleted = (DateTime?)null,
        s.HoldLayoutId,
        s.AllowClimbMethods,
        s.Description,
        Holdsets = s.Holdsets.Select(hs => new
        {
            Id = hs.Id,
            ApiId = hs.Id,
            hs.Description,
            hs.Color,
            s.HoldLayoutId,
            Holds = Seed.Holds.Where(h => h.HoldsetId == hs.Id).Select(h => new
            {
                Id = h.Number,
                ApiId = h.Number,
                Number = h.Number.ToString(),
                HoldType = h.HoldType,
                Location = new
                {
                    Id = h.Location.Id,
                    ApiId = h.Location.Id,
                    Holdset = hs.Description,
                    Description = h.Location.Description,
                    HoldNumber = h.Number.ToString(),
                    // Direction before Rotation: the app's Direction setter overwrites Rotation.
                    Direction = h.Direction,
                    Rotation = Rotation(h.Direction),
                },
            }),
        }),
        MoonBoardConfigurations = s.Configurations.Select(c => new { c.Id, c.Description, c.LowGrade, c.HighGrade }),
    };

    /// <summary>Degrees for a Direction number, as the app's LocationView.GetRotation.</summary>
    static int Rotation(int direction) => direction switch
    {
        1 => 45,    // NE
        7 => 90,    // E
        2 => 135,   // SE
        3 => 180,   // S
        4 => 225,   // SW
        5 => 270,   // W
        6 => 315,   // NW
        _ => 0,
    };

    static SeedHoldsetup SetupOf(int id) => Seed.Data.Holdsetups.FirstOrDefault(s => s.Id == id);

    /// <summary>The hold sets a problem's moves stand on, or null (with a message) if a move is on no hold.</summary>
    static List<int> HoldsetsOf(SeedHoldsetup setup, List<BoardMove> moves, out string error)
    {
        error = null;
        var setIds = setup.Holdsets.Select(hs => hs.Id).ToHashSet();
        var result = new List<int>();
        foreach (var m in moves)
        {
            var hold = Seed.Holds.FirstOrDefault(h => setIds.Contains(h.HoldsetId)
                && string.Equals(h.Location.Description, m.Description, StringComparison.OrdinalIgnoreCase));
            if (hold == null)
            {
                error = $"There is no hold at {m.Description} on {setup.Description}.";
                return null;
            }
            if (!result.Contains(hold.HoldsetId)) result.Add(hold.HoldsetId);
        }
        result.Sort();
        return result;
    }
}
