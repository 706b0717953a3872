// Stand-in for the web API's problems: the paged, incremental problem sync (ApiResult<List<ProblemView>>),
// adding/updating/removing public problems, the user's own "my problems" (personal projects) and
// publishing one of them as a public problem.
public static partial class Board
{
    enum ProblemTarget { Public, Private, Publish }

    /// <summary>The setter manages a problem; an "Admin" (the role the app shows Edit/Delete for) any public one.</summary>
    static bool CanManage(User user, BoardProblem p) => p.SetbyId == user.Id || (!p.IsPrivate && IsAdmin(user));

    static bool IsAdmin(User user) => string.Equals(user.Role, "Admin", StringComparison.OrdinalIgnoreCase);

    static object ProblemView(BoardProblem p)
    {
        var setup = SetupOf(p.HoldsetupId);
        return new
        {
            Id = p.ApiId,
            ApiId = p.ApiId,
            p.DateInserted,
            p.DateUpdated,
            p.DateDeleted,
            p.Name,
            p.Grade,
            p.ProblemType,
            p.Setby,
            p.SetbyId,
            p.Repeats,
            p.IsBenchmark,
            p.IsMaster,
            p.MoonBoardConfigurationId,
            p.HasBetaVideo,
            p.Upgraded,
            p.Downgraded,
            p.Method,
            p.UserRating,
            Holdsetup = setup == null ? null : new
            {
                Id = setup.Id,
                ApiId = setup.Id,
                setup.Description,
                setup.HoldLayoutId,
                setup.AllowClimbMethods,
            },
            Holdsets = p.HoldsetIds
                .Select(id => setup?.Holdsets.FirstOrDefault(hs => hs.Id == id))
                .Where(hs => hs != null)
                .Select(hs => new { Id = hs.Id, ApiId = hs.Id, hs.Description, hs.Color }),
            // MoveType (IxdeTia/src/Shared/Enum.cs): 1 = Start, 2 = Problem, 3 = End.
            Moves = p.Moves.Select(m => new { m.Description, m.IsStart, m.IsEnd, MoveType = m.IsStart ? 1 : m.IsEnd ? 3 : 2 }),
        };
    }

    /// <summary>
    /// GET problems/{lastProblemId}[/inserted][/updated][/deleted]. Without ticks (first sync): the public
    /// problems after lastProblemId. With ticks: those inserted or updated since, and those removed since
    /// (sent with DateDeleted), still after lastProblemId (the app pages with the last id it got). Ordered by
    /// ApiId, PageSize a page; Total counts the whole remaining set (the app reads it from the first page only).
    /// </summary>
    static IResult GetProblems(string lastProblemId, string inserted, string updated, string deleted)
    {
        if (!TryId(lastProblemId, out var lastId)
            || !TryTicks(inserted, out var ins) || !TryTicks(updated, out var upd) || !TryTicks(deleted, out var del))
            return BadRequest("Invalid problem id or date.");
        // A missing date drops its segment, so fewer segments mean the later dates are missing.
        upd ??= ins;
        del ??= ins;

        var matching = Problems.Where(p => !p.IsPrivate && p.ApiId > lastId);
        matching = ins == null
            ? matching.Where(p => p.DateDeleted == null)
            : matching.Where(p => p.DateDeleted == null
                ? p.DateInserted > ins || p.DateUpdated > upd
                : p.DateDeleted > del);
        var all = matching.OrderBy(p => p.ApiId).ToList();
        return Ok(new { Total = all.Count, Data = all.Take(PageSize).Select(ProblemView).ToList() });
    }

    static IResult GetMyProblems(User user)
    {
        var mine = Problems.Where(p => p.IsPrivate && p.SetbyId == user.Id && p.DateDeleted == null).OrderBy(p => p.ApiId).ToList();
        return Ok(new { Total = mine.Count, Data = mine.Select(ProblemView).ToList() });
    }

    /// <summary>
    /// problem/add (ApiId 0 adds, otherwise the setter updates), myproblem/add (the same for the user's own
    /// projects) and myproblem/publish (the project becomes a new public problem and leaves my problems).
    /// Answers ApiResponse with Parameter = the saved ProblemView.
    /// </summary>
    static IResult AddProblem(User user, ProblemIn view, ProblemTarget target)
    {
        if (string.IsNullOrWhiteSpace(view.Name) || string.IsNullOrWhiteSpace(view.Grade) || view.Moves == null || view.Moves.Count == 0)
            return BadRequest("A problem needs a name, a grade and at least one move.");

        var setup = (view.Holdsetup?.ApiId > 0 ? SetupOf(view.Holdsetup.ApiId) : null)
            ?? Seed.Data.Holdsetups.FirstOrDefault(s => string.Equals(s.Description, view.Holdsetup?.Description, StringComparison.OrdinalIgnoreCase));
        if (setup == null) return BadRequest("Unknown hold setup.");
        if (setup.Configurations.Count > 0 && !setup.Configurations.Any(c => c.Id == view.MoonBoardConfigurationId))
            return BadRequest("Unknown board configuration.");

        var moves = view.Moves.Select(m => new BoardMove { Description = m.Description?.Trim().ToUpperInvariant(), IsStart = m.IsStart, IsEnd = m.IsEnd }).ToList();
        if (moves.Any(m => string.IsNullOrEmpty(m.Description)) || moves.Select(m => m.Description).Distinct().Count() != moves.Count)
            return BadRequest("Each move needs a hold of its own.");
        var holdsets = HoldsetsOf(setup, moves, out var holdError);
        if (holdsets == null) return BadRequest(holdError);

        var name = view.Name.Trim().ToUpperInvariant();
        var grade = view.Grade.Trim().ToUpperInvariant();
        var isPrivate = target == ProblemTarget.Private;

        BoardProblem existing = null;
        if (target != ProblemTarget.Publish && view.ApiId > 0)
        {
            existing = Problems.FirstOrDefault(p => p.ApiId == view.ApiId && p.IsPrivate == isPrivate && p.DateDeleted == null);
            if (existing == null) return NotFound("The problem was not found.");
            if (!CanManage(user, existing)) return Forbidden("Only the setter can change this problem.");
        }

        // Names are unique per setup and configuration among public problems, and among one user's projects.
        bool clash = Problems.Any(p => p != existing && p.DateDeleted == null && p.IsPrivate == isPrivate
            && (!isPrivate || p.SetbyId == user.Id)
            && p.HoldsetupId == setup.Id && p.MoonBoardConfigurationId == view.MoonBoardConfigurationId
            && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        if (clash) return BadRequest($"A problem named {name} already exists.");

        var now = Stamp();
        var problem = existing;
        if (problem == null)
        {
            problem = new BoardProblem
            {
                ApiId = nextProblemId++,
                SetbyId = user.Id,
                Setby = user.Nickname,
                IsPrivate = isPrivate,
                HoldsetupId = setup.Id,
                MoonBoardConfigurationId = view.MoonBoardConfigurationId,
                DateInserted = now,
            };
            Problems.Add(problem);
        }
        problem.Name = name;
        problem.Grade = grade;
        problem.Method = view.Method;
        problem.Moves = moves;
        problem.HoldsetIds = holdsets;
        problem.DateUpdated = now;

        if (target == ProblemTarget.Publish)
        {
            // The project the app published (its ApiId) leaves my problems.
            Problems.RemoveAll(p => p.IsPrivate && p.ApiId == view.ApiId && p.SetbyId == user.Id);
        }

        var message = existing != null ? $"{name} updated." : target == ProblemTarget.Publish ? $"{name} published." : $"{name} added.";
        return OkResponse(message, ProblemView(problem), problem.ApiId);
    }

    /// <summary>problem/remove/{id} (the setter, while nobody has repeated it) and myproblem/remove/{id}.</summary>
    static IResult RemoveProblem(User user, string id, bool isPrivate)
    {
        if (!TryId(id, out var apiId)) return BadRequest("Invalid problem id.");
        var problem = Problems.FirstOrDefault(p => p.ApiId == apiId && p.IsPrivate == isPrivate && p.DateDeleted == null);
        if (problem == null) return NotFound("The problem was not found.");
        if (!CanManage(user, problem)) return Forbidden("Only the setter can remove this problem.");
        if (isPrivate)
        {
            Problems.Remove(problem);
        }
        else
        {
            if (problem.Repeats > 0 && !IsAdmin(user)) return BadRequest($"{problem.Name} has been repeated and can no longer be removed.");
            // Kept with DateDeleted so the other devices' incremental sync removes it too.
            problem.DateDeleted = Stamp();
        }
        return OkResponse($"{problem.Name} removed.", null, problem.ApiId);
    }
}
