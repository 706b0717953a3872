// Stand-in for the profile side of the app's web API (the real service can't be had): my profile
// (read, update, privacy), another user's profile with the logbook summary the profile page shows,
// and the rankings. Logbook and problems are read from Board (S2's file).
public static partial class Accounts
{
    /// <summary>Font grades from easiest to hardest; a problem's points are 10 x (position + 1).</summary>
    static readonly string[] Grades =
    {
        "5+", "6A", "6A+", "6B", "6B+", "6C", "6C+", "7A", "7A+", "7B", "7B+", "7C", "7C+",
        "8A", "8A+", "8B", "8B+", "8C", "8C+", "9A", "9A+", "9B", "9B+",
    };

    static int GradeIndex(string grade) => Array.IndexOf(Grades, (grade ?? string.Empty).Trim().ToUpperInvariant());

    static int Points(string grade) => 10 * (GradeIndex(grade) + 1);

    /// <summary>One logbook entry of a user with what the summaries need of its problem.</summary>
    record Ascent(int EntryApiId, int ProblemApiId, string ProblemGrade, string Grade, string NumberOfTries, int Attempts,
                  short Rating, string Comment, DateTime DateClimbed, DateTime EntryDate, int HoldsetupApiId, int ConfigurationId,
                  int Repeats);

    const string Project = "Project";

    static void MapProfiles(WebApplication app)
    {
        app.MapGet("/api/v1/myprofile", (HttpContext ctx) =>
        {
            var me = UserOf(ctx);
            if (me == null) return Denied();
            lock (Gate)
            {
                return Json(MyProfile(me));
            }
        });

        app.MapPost("/api/v1/myprofile/update", Async(UpdateMyProfile));
        app.MapPost("/api/v1/myprofile/privacy", Async(UpdatePrivacy));

        app.MapGet("/api/v1/userprofile/{userId}/{holdsetupApiId:int}/{configurationId:int}", UserProfile);
        app.MapGet("/api/v1/rankings/{holdsetupApiId:int}/{configurationId:int}", Rankings);
    }

    static MyProfileDto MyProfile(User u) => new MyProfileDto
    {
        Id = u.Id,
        Firstname = u.Firstname,
        Lastname = u.Lastname,
        Nickname = u.Nickname,
        Username = u.Username,
        BiographicalInfo = u.BiographicalInfo,
        Country = u.Country,
        City = u.City,
        ImageUrl = u.ImageUrl,
        Email = u.Email,
        Age = u.Age,
        Gender = u.Gender,
        IsCompetitor = u.IsCompetitor,
        HasOwnMoonBoard = u.HasOwnMoonBoard,
        AgreeTerms = u.AgreeTerms,
        CanShareData = u.CanShareData,
        SubscribeToMarketingEmails = u.SubscribeToMarketingEmails,
    };

    /// <summary>
    /// POST api/v1/myprofile/update (MyProfileView): saves the editable fields (the username and image
    /// stay). Names and nickname are required; the answer is an ApiResponse either way.
    /// </summary>
    static async Task<IResult> UpdateMyProfile(HttpContext ctx)
    {
        var me = UserOf(ctx);
        if (me == null) return Denied();
        var view = await ReadBody<MyProfileDto>(ctx);
        if (view == null)
        {
            return Fail("The profile could not be read.");
        }
        if (string.IsNullOrWhiteSpace(view.Firstname) || string.IsNullOrWhiteSpace(view.Lastname) || string.IsNullOrWhiteSpace(view.Nickname))
        {
            return Fail("The first name, last name and nickname are required.");
        }
        lock (Gate)
        {
            me.Firstname = view.Firstname.Trim();
            me.Lastname = view.Lastname.Trim();
            me.Nickname = view.Nickname.Trim();
            me.BiographicalInfo = view.BiographicalInfo;
            me.Country = view.Country;
            me.City = view.City;
            me.Email = view.Email?.Trim();
            me.Age = view.Age;
            me.Gender = view.Gender;
            me.IsCompetitor = view.IsCompetitor;
            me.HasOwnMoonBoard = view.HasOwnMoonBoard;
            me.CanShareData = view.CanShareData;
            me.SubscribeToMarketingEmails = view.SubscribeToMarketingEmails;
            me.AgreeTerms = me.AgreeTerms || view.AgreeTerms;
        }
        return Ok("Your profile was updated.");
    }

    /// <summary>
    /// POST api/v1/myprofile/privacy (MyProfileView): the app sends it from the terms page with only
    /// AgreeTerms set, so only the agreement is taken from it (the other privacy flags are kept).
    /// </summary>
    static async Task<IResult> UpdatePrivacy(HttpContext ctx)
    {
        var me = UserOf(ctx);
        if (me == null) return Denied();
        var view = await ReadBody<MyProfileDto>(ctx);
        if (view == null)
        {
            return Fail("The privacy settings could not be read.");
        }
        if (!view.AgreeTerms)
        {
            return Fail("The terms must be agreed to use the app.");
        }
        lock (Gate)
        {
            me.AgreeTerms = true;
        }
        return Ok("Thank you, the terms are agreed.");
    }

    /// <summary>
    /// The user's logbook entries joined with their problems (Board.LogbookOf, Board.ProblemById);
    /// entries of removed or unknown problems are left out.
    /// </summary>
    static List<Ascent> AscentsOf(string userId)
    {
        var list = new List<Ascent>();
        foreach (var e in Board.LogbookOf(userId))
        {
            var p = Board.ProblemById(e.ProblemId);
            if (p == null || p.DateDeleted != null)
            {
                continue;
            }
            list.Add(new Ascent(e.ApiId, p.ApiId, p.Grade, string.IsNullOrEmpty(e.Grade) ? p.Grade : e.Grade, e.NumberOfTries,
                                e.Attempts, e.Rating, e.Comment, e.DateClimbed, e.EntryDate, p.HoldsetupId,
                                p.MoonBoardConfigurationId, p.Repeats));
        }
        return list;
    }

    /// <summary>True when the problem exists and is not removed.</summary>
    static bool ProblemExists(int apiId)
    {
        var p = Board.ProblemById(apiId);
        return p != null && p.DateDeleted == null;
    }

    /// <summary>The user's ascents on that hold setup and configuration (configuration 0 = any).</summary>
    static List<Ascent> AscentsOn(string userId, int holdsetupApiId, int configurationId) =>
        AscentsOf(userId)
            .Where(a => a.HoldsetupApiId == holdsetupApiId && (configurationId <= 0 || a.ConfigurationId <= 0 || a.ConfigurationId == configurationId))
            .ToList();

    /// <summary>Distinct problems climbed (projects left out), each once with its first entry.</summary>
    static List<Ascent> Climbed(IEnumerable<Ascent> ascents) =>
        ascents.Where(a => !string.Equals(a.NumberOfTries, Project, StringComparison.OrdinalIgnoreCase))
               .GroupBy(a => a.ProblemApiId)
               .Select(g => g.OrderBy(a => a.DateClimbed).ThenBy(a => a.EntryApiId).First())
               .ToList();

    record Score(User User, int Total, int Points);

    /// <summary>Every user's score on the setup, best first (points, then problems, then nickname).</summary>
    static List<Score> Scores(int holdsetupApiId, int configurationId)
    {
        return AllUsers()
            .Select(u =>
            {
                var climbed = Climbed(AscentsOn(u.Id, holdsetupApiId, configurationId));
                return new Score(u, climbed.Count, climbed.Sum(a => Points(a.ProblemGrade)));
            })
            .OrderByDescending(s => s.Points).ThenByDescending(s => s.Total).ThenBy(s => s.User.Nickname)
            .ToList();
    }

    /// <summary>Competition ranking (equal points share a place); 0 for a user with no ascent.</summary>
    static int RankOf(List<Score> scores, Score s) =>
        s.Total == 0 ? 0 : scores.Count(o => o.Points > s.Points) + 1;

    /// <summary>
    /// GET api/v1/rankings/{holdsetupApiId}/{configurationId}: the caller's own row first, then the
    /// users with at least one ascent on that setup, best first (at most 100). Score = sum over the
    /// distinct problems climbed (projects not counted) of 10 x (grade position + 1), 5+ = 10 ...
    /// 6A+ = 30 ... 8A = 140, by the problem's grade; Total = those problems.
    /// </summary>
    static IResult Rankings(HttpContext ctx, int holdsetupApiId, int configurationId)
    {
        var me = UserOf(ctx);
        if (me == null) return Denied();
        var scores = Scores(holdsetupApiId, configurationId);
        RankingDto Row(Score s) => new RankingDto
        {
            Id = s.User.Id,
            Nickname = s.User.Nickname,
            Total = s.Total,
            Score = s.Points,
            GlobalRanking = RankOf(scores, s),
        };
        var list = new List<RankingDto> { Row(scores.First(s => s.User.Id == me.Id)) };
        list.AddRange(scores.Where(s => s.Total > 0).Take(100).Select(Row));
        return Json(list);
    }

    /// <summary>
    /// GET api/v1/userprofile/{userId}/{holdsetupApiId}/{configurationId}: the user's public profile
    /// and, for that setup, the tries summary per grade (first entry of each problem, by its tries
    /// text), the hardest problem climbed with the number of problems climbed, the ranking row, and
    /// the entries of the last day climbed. 404 for an unknown user.
    /// </summary>
    static IResult UserProfile(HttpContext ctx, string userId, int holdsetupApiId, int configurationId)
    {
        var me = UserOf(ctx);
        if (me == null) return Denied();
        var user = FindUser(userId);
        if (user == null) return Fail("The user could not be found.", 404);

        var ascents = AscentsOn(user.Id, holdsetupApiId, configurationId);
        var climbed = Climbed(ascents);
        var scores = Scores(holdsetupApiId, configurationId);
        var mine = scores.First(s => s.User.Id == user.Id);

        var trySummary = ascents
            .GroupBy(a => a.ProblemApiId)
            .Select(g => g.OrderBy(a => a.DateClimbed).ThenBy(a => a.EntryApiId).First())
            .GroupBy(a => new { Grade = (a.ProblemGrade ?? string.Empty).ToUpperInvariant(), a.NumberOfTries })
            .Select(g => new LogbookTrySummaryDto { Grade = g.Key.Grade, NumberOfTries = g.Key.NumberOfTries, Total = g.Count() })
            .OrderBy(t => GradeIndex(t.Grade)).ThenBy(t => t.NumberOfTries)
            .ToList();

        UserLogbookSummaryDto summary = null;
        var hardest = climbed.OrderByDescending(a => GradeIndex(a.ProblemGrade)).ThenBy(a => a.DateClimbed).FirstOrDefault();
        if (hardest != null)
        {
            summary = new UserLogbookSummaryDto { ProblemId = hardest.ProblemApiId, Total = climbed.Count, HighestGrade = hardest.ProblemGrade };
        }

        var lastDay = ascents.Count == 0 ? (DateTime?)null : ascents.Max(a => a.DateClimbed.Date);
        var lastSession = ascents
            .Where(a => a.DateClimbed.Date == lastDay)
            .OrderBy(a => a.EntryApiId)
            .Select(a => new TempLogbookEntryDto
            {
                LogbookApiId = a.EntryApiId,
                CurrentGrade = a.Grade,
                Grade = a.Grade,
                Comment = a.Comment,
                NumberOfTries = a.NumberOfTries,
                Attempts = a.Attempts,
                Rating = a.Rating,
                UserGrade = a.Grade,
                UserRating = a.Rating,
                // The app groups the session by DateClimbed: one day, one group.
                DateClimbed = a.DateClimbed.Date,
                EntryDate = a.EntryDate,
                ProblemApiId = a.ProblemApiId,
                Repeats = a.Repeats,
            })
            .ToList();

        lock (Gate)
        {
            var shown = user;
            return Json(new UserProfileDto
            {
                Id = shown.Id,
                Firstname = shown.Firstname,
                Lastname = shown.Lastname,
                Nickname = shown.Nickname,
                BiographicalInfo = shown.BiographicalInfo,
                Country = shown.Country,
                City = shown.City,
                ImageUrl = shown.ImageUrl,
                LogbookTrySummary = trySummary,
                MoonBoardGlobalRanking = new GlobalRankingDto
                {
                    Id = shown.Id,
                    Nickname = shown.Nickname,
                    Sex = shown.Gender,
                    Total = mine.Total,
                    Score = mine.Points,
                    GlobalRanking = RankOf(scores, mine),
                    CanShareData = shown.CanShareData,
                },
                LogbookSummary = summary,
                LastSession = lastSession,
            });
        }
    }
}

public class MyProfileDto
{
    public string Id { get; set; }
    public string Firstname { get; set; }
    public string Lastname { get; set; }
    public string Nickname { get; set; }
    public string Username { get; set; }
    public string BiographicalInfo { get; set; }
    public string Country { get; set; }
    public string City { get; set; }
    public string ImageUrl { get; set; }
    public string Email { get; set; }
    public short Age { get; set; }
    public string Gender { get; set; }
    public bool IsCompetitor { get; set; }
    public bool HasOwnMoonBoard { get; set; }
    public bool AgreeTerms { get; set; }
    public bool CanShareData { get; set; }
    public bool SubscribeToMarketingEmails { get; set; }
}

public class RankingDto
{
    public string Id { get; set; }
    public string Nickname { get; set; }
    public int Total { get; set; }
    public int Score { get; set; }
    public int GlobalRanking { get; set; }
}

public class LogbookTrySummaryDto
{
    public string Grade { get; set; }
    public string NumberOfTries { get; set; }
    public int Total { get; set; }
}

public class UserLogbookSummaryDto
{
    public int ProblemId { get; set; }
    public int Total { get; set; }
    public string HighestGrade { get; set; }
}

public class GlobalRankingDto
{
    public string Id { get; set; }
    public string Nickname { get; set; }
    public string Sex { get; set; }
    public int Total { get; set; }
    public int Score { get; set; }
    public long GlobalRanking { get; set; }
    public bool CanShareData { get; set; }
}

public class TempLogbookEntryDto
{
    public int LogbookApiId { get; set; }
    public string CurrentGrade { get; set; }
    public string Grade { get; set; }
    public string Comment { get; set; }
    public string NumberOfTries { get; set; }
    public int Attempts { get; set; }
    public short Rating { get; set; }
    public bool HasBetaVideo { get; set; }
    public bool Upgraded { get; set; }
    public bool Downgraded { get; set; }
    public DateTime DateClimbed { get; set; }
    public DateTime EntryDate { get; set; }
    public int ProblemApiId { get; set; }
    public string UserGrade { get; set; }
    public short UserRating { get; set; }
    public int Repeats { get; set; }
}

public class UserProfileDto
{
    public string Id { get; set; }
    public string Firstname { get; set; }
    public string Lastname { get; set; }
    public string Nickname { get; set; }
    public string BiographicalInfo { get; set; }
    public string Country { get; set; }
    public string City { get; set; }
    public string ImageUrl { get; set; }
    public List<LogbookTrySummaryDto> LogbookTrySummary { get; set; }
    public GlobalRankingDto MoonBoardGlobalRanking { get; set; }
    public UserLogbookSummaryDto LogbookSummary { get; set; }
    public List<TempLogbookEntryDto> LastSession { get; set; }
}
