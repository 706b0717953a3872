// Stand-in for the web API's logbook (entries added, listed since a date, removed; the problem's repeat
// count and rating follow), the user's problem lists, and the strength assessment (its problems and saving
// an assessment with its result).
using System.Text.Json.Nodes;

public static partial class Board
{
    static object LogbookEntryView(BoardLogbookEntry e)
    {
        var problem = Problems.FirstOrDefault(p => p.ApiId == e.ProblemId);
        return new
        {
            Id = e.ApiId,
            ApiId = e.ApiId,
            DateInserted = e.EntryDate,
            DateUpdated = (DateTime?)null,
            DateDeleted = (DateTime?)null,
            MoonBoard = e.MoonBoardId > 0 ? new { Id = e.MoonBoardId, ApiId = e.MoonBoardId } : null,
            Problem = problem != null ? ProblemView(problem) : new { ApiId = e.ProblemId },
            e.FirstAscender,
            e.NumberOfTries,
            e.Rating,
            e.Attempts,
            e.IsSuggestedBenchmark,
            e.Grade,
            e.Comment,
            e.DateClimbed,
            e.EntryDate,
        };
    }

    /// <summary>GET api/v1/logbook/ (all) or api/v1/logbook//{ticks} (entered after that date).</summary>
    static IResult GetLogbook(User user, string path)
    {
        var rest = path.Substring(path.IndexOf("/logbook", StringComparison.OrdinalIgnoreCase) + "/logbook".Length);
        var segments = rest.Split('/', StringSplitOptions.RemoveEmptyEntries);
        if (segments.Length > 1 || !TryTicks(segments.FirstOrDefault(), out var since)) return BadRequest("Invalid date.");
        var entries = Logbook.Where(e => e.UserId == user.Id && (since == null || e.EntryDate > since))
            .OrderBy(e => e.EntryDate).Select(LogbookEntryView).ToList();
        return Ok(entries);
    }

    static IResult AddLogbookEntry(User user, LogbookIn view)
    {
        if (view.Problem == null || string.IsNullOrWhiteSpace(view.NumberOfTries))
            return BadRequest("A logbook entry needs a problem and the number of tries.");
        var problem = Problems.FirstOrDefault(p => p.ApiId == view.Problem.ApiId && !p.IsPrivate && p.DateDeleted == null);
        if (problem == null) return NotFound("The problem was not found.");
        var climbed = view.DateClimbed == default ? Stamp() : view.DateClimbed;
        if (Logbook.Any(e => e.UserId == user.Id && e.ProblemId == problem.ApiId && e.DateClimbed.Date == climbed.Date))
            return Error(409, $"{problem.Name} is already in your logbook for {climbed:dd MMM yyyy}.");

        var entry = new BoardLogbookEntry
        {
            ApiId = nextEntryId++,
            UserId = user.Id,
            ProblemId = problem.ApiId,
            Grade = string.IsNullOrWhiteSpace(view.Grade) ? problem.Grade : view.Grade.Trim().ToUpperInvariant(),
            NumberOfTries = view.NumberOfTries,
            Attempts = view.Attempts,
            Rating = view.Rating,
            Comment = view.Comment,
            FirstAscender = problem.SetbyId == user.Id,
            IsSuggestedBenchmark = view.IsSuggestedBenchmark,
            MoonBoardId = view.MoonBoard?.ApiId ?? 0,
            DateClimbed = climbed,
            EntryDate = Stamp(),
        };
        Logbook.Add(entry);
        UpdateRepeats(problem.ApiId);
        return Ok(LogbookEntryView(entry));
    }

    /// <summary>Repeats = climbers other than the setter with a sent (not Project) entry; rating = their average.</summary>
    static void UpdateRepeats(int problemId)
    {
        var problem = Problems.FirstOrDefault(p => p.ApiId == problemId);
        if (problem == null) return;
        var entries = Logbook.Where(e => e.ProblemId == problemId).ToList();
        int repeats = entries.Where(e => e.NumberOfTries != Project && e.UserId != problem.SetbyId).Select(e => e.UserId).Distinct().Count();
        var rated = entries.Where(e => e.Rating > 0).ToList();
        short rating = rated.Count == 0 ? (short)0 : (short)Math.Round(rated.Average(e => e.Rating));
        if (repeats != problem.Repeats || rating != problem.UserRating)
        {
            problem.Repeats = repeats;
            problem.UserRating = rating;
            problem.DateUpdated = Stamp();
        }
    }

    /// <summary>logbookentry/remove-date/{dateTicks}/{holdsetupApiId}: the user's entries climbed that day on that setup.</summary>
    static IResult RemoveLogbookDate(User user, string dateTicks, string holdsetupApiId)
    {
        if (!TryTicks(dateTicks, out var date) || date == null || !TryId(holdsetupApiId, out var setupId)) return BadRequest("Invalid date or hold setup.");
        var removed = Logbook.Where(e => e.UserId == user.Id && e.DateClimbed.Date == date.Value.Date
            && Problems.Any(p => p.ApiId == e.ProblemId && p.HoldsetupId == setupId)).ToList();
        foreach (var e in removed) Logbook.Remove(e);
        foreach (var problemId in removed.Select(e => e.ProblemId).Distinct()) UpdateRepeats(problemId);
        return OkResponse($"{removed.Count} logbook {(removed.Count == 1 ? "entry" : "entries")} removed.");
    }

    /// <summary>logbookentry/remove/{problemApiId}/{entryApiId}.</summary>
    static IResult RemoveLogbookEntry(User user, string problemApiId, string entryApiId)
    {
        if (!TryId(problemApiId, out var problemId) || !TryId(entryApiId, out var entryId)) return BadRequest("Invalid id.");
        var entry = Logbook.FirstOrDefault(e => e.UserId == user.Id && e.ApiId == entryId && e.ProblemId == problemId);
        if (entry == null) return NotFound("The logbook entry was not found.");
        Logbook.Remove(entry);
        UpdateRepeats(problemId);
        return OkResponse("Logbook entry removed.", null, entry.ApiId);
    }

    // ---- lists ----

    static object ListView(BoardList l) => new
    {
        Id = l.ApiId,
        l.ConfigurationId,
        l.HoldsetupId,
        l.ApiId,
        l.Name,
        l.Description,
        l.Items,
        l.DateInserted,
        l.DateUpdated,
        DateDeleted = (DateTime?)null,
    };

    /// <summary>GET api/v1/lists/[insertedTicks]: the user's lists, or those made after that date.</summary>
    static IResult GetLists(User user, string inserted)
    {
        if (!TryTicks(inserted, out var since)) return BadRequest("Invalid date.");
        return Ok(Lists.Where(l => l.UserId == user.Id && (since == null || l.DateInserted > since))
            .OrderBy(l => l.DateInserted).Select(ListView).ToList());
    }

    /// <summary>list/add: adds, or updates the user's list with that ApiId (or else that name on that setup and configuration).</summary>
    static IResult AddList(User user, ListIn view)
    {
        if (string.IsNullOrWhiteSpace(view.Name)) return BadRequest("A list needs a name.");
        var list = FindList(user, view);
        var now = Stamp();
        if (list == null)
        {
            list = new BoardList { ApiId = nextListId++, UserId = user.Id, DateInserted = now };
            Lists.Add(list);
        }
        else
        {
            list.DateUpdated = now;
        }
        list.Name = view.Name.Trim();
        list.Description = view.Description;
        list.HoldsetupId = view.HoldsetupId;
        list.ConfigurationId = view.ConfigurationId;
        list.Items = (view.Items ?? new List<int>()).Distinct().ToList();
        return OkResponse($"List {list.Name} saved.", null, list.ApiId);
    }

    static IResult RemoveList(User user, ListIn view)
    {
        var list = FindList(user, view);
        if (list != null) Lists.Remove(list);
        return OkResponse("List removed.", null, list?.ApiId ?? view.ApiId);
    }

    static BoardList FindList(User user, ListIn view) =>
        (view.ApiId > 0 ? Lists.FirstOrDefault(l => l.UserId == user.Id && l.ApiId == view.ApiId) : null)
        ?? Lists.FirstOrDefault(l => l.UserId == user.Id && l.HoldsetupId == view.HoldsetupId && l.ConfigurationId == view.ConfigurationId
            && string.Equals(l.Name, view.Name?.Trim(), StringComparison.OrdinalIgnoreCase));

    // ---- assessment ----

    /// <summary>The benchmarks of that setup and configuration, with their style (ProblemType).</summary>
    static IResult GetAssessmentProblems(string holdsetupApiId, string configurationId)
    {
        if (!TryId(holdsetupApiId, out var setupId) || !TryId(configurationId, out var configId)) return BadRequest("Invalid hold setup or configuration.");
        var problems = Problems.Where(p => !p.IsPrivate && p.DateDeleted == null && p.IsBenchmark
                && p.HoldsetupId == setupId && p.MoonBoardConfigurationId == configId)
            .OrderBy(p => p.ApiId)
            .Select(p => new
            {
                ApiId = 0,
                Id = 0,
                ProblemId = p.ApiId,
                p.ProblemType,
                AssessmentProblemType = 0,   // Notset
                DateClimbed = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified),
                Attempts = 0,
                Repetitions = 0,
            }).ToList();
        return Ok(problems);
    }

    /// <summary>
    /// assessment/add: saves the assessment (ids given to it and its problems) and answers ApiResponse with
    /// Parameter = the AssessmentResultView (Messages, ExpectedRepetitions, GradeOffset, NumberOfProblems, Assessment).
    /// </summary>
    static IResult AddAssessment(User user, JsonObject view)
    {
        if (string.IsNullOrWhiteSpace(Text(view, "Gender"))) return BadRequest("Please give your gender.");
        var max = Node(view, "MaxProblem");
        var reps = Node(view, "RepetitionProblem");
        var maxProblem = Problems.FirstOrDefault(p => p.ApiId == Number(max, "ProblemId"));
        if (maxProblem == null) return BadRequest("The assessment needs the hardest problem you climbed.");

        view["ApiId"] = nextAssessmentId++;
        foreach (var problem in new[] { max, reps, Node(view, "AntiMaxProblem") })
            if (problem != null) problem["ApiId"] = nextAssessmentProblemId++;
        view["UserId"] = user.Id;
        Assessments.Add(view);

        // Repetitions expected on the practice problem (two grades below the hardest) for a climber of that level.
        const int expected = 8;
        int done = reps == null ? 0 : Number(reps, "Repetitions");
        int offset = done >= expected ? -1 : -2;
        var message = $"Your hardest problem was {maxProblem.Name} ({maxProblem.Grade}). You managed {done} of {expected} expected repetitions, "
            + (done >= expected ? "so your endurance is good: train on problems just below your maximum." : "so build endurance on problems two grades below your maximum.");
        var result = new
        {
            Messages = new[] { message },
            ExpectedRepetitions = expected,
            GradeOffset = offset,
            NumberOfProblems = 3,
            Assessment = view,
        };
        return OkResponse("Assessment saved.", result, Number(view, "ApiId"));
    }

    static JsonObject Node(JsonObject o, string name) =>
        o.FirstOrDefault(kv => string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)).Value as JsonObject;

    static string Text(JsonObject o, string name) =>
        o.FirstOrDefault(kv => string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)).Value is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;

    static int Number(JsonObject o, string name)
    {
        if (o?.FirstOrDefault(kv => string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)).Value is not JsonValue v) return 0;
        if (v.TryGetValue<int>(out var i)) return i;
        return v.TryGetValue<string>(out var s) && int.TryParse(s, out i) ? i : 0;
    }
}
