// Stand-in for the social side of the app's web API (the real service can't be had): contacts
// (request, approve, block, remove, incremental list), user search, share items sent to a contact,
// beta videos, and the post-embed lookup the app's InstagramEmbedApi setting names. In memory.
using System.Net;
using System.Text.RegularExpressions;
using System.Text.Json.Serialization;

public static partial class Accounts
{
    // ContactStatus numbers (IxdeTia/src/Shared/Enum.cs).
    const int Pending = 0, Approved = 1, Blocked = 2, RequestSent = 3, Deletion = 4;

    /// <summary>
    /// One side of a contact: what Owner sees of Other. Both sides exist once a request is sent;
    /// ActionBy is the user whose action set the current status (the app drops a contact that someone
    /// else blocked).
    /// </summary>
    class ContactLink
    {
        public string OwnerId;
        public string OtherId;
        public int Status;
        public string ActionBy;
        public DateTime DateInserted;
        public DateTime DateUpdated;
    }

    static readonly List<ContactLink> contacts = new List<ContactLink>();

    class ShareItem
    {
        public ShareDto View;
        public bool Removed;
    }

    static readonly List<ShareItem> shareItems = new List<ShareItem>();
    static int lastShareId;

    /// <summary>Beta video embed codes by problem ApiId.</summary>
    static readonly Dictionary<int, List<string>> betaVideos = new Dictionary<int, List<string>>();

    static void MapSocial(WebApplication app)
    {
        // GET api/v1/contacts[/insertedTicks][/updatedTicks]
        app.MapGet("/api/v1/contacts", (HttpContext ctx) => Contacts(ctx, null, null));
        app.MapGet("/api/v1/contacts/{ins:long}", (HttpContext ctx, long ins) => Contacts(ctx, ins, null));
        app.MapGet("/api/v1/contacts/{ins:long}/{upd:long}", (HttpContext ctx, long ins, long upd) => Contacts(ctx, ins, upd));

        app.MapPost("/api/v1/contact/request", Async(ctx => ContactAction(ctx, "request")));
        app.MapPost("/api/v1/contact/approve", Async(ctx => ContactAction(ctx, "approve")));
        app.MapPost("/api/v1/contact/block", Async(ctx => ContactAction(ctx, "block")));
        app.MapPost("/api/v1/contact/remove", Async(ctx => ContactAction(ctx, "remove")));

        app.MapPost("/api/v1/users/search", Async(SearchUsers));

        // GET api/v1/shareitems[/insertedTicks]
        app.MapGet("/api/v1/shareitems", (HttpContext ctx) => ShareItems(ctx, null));
        app.MapGet("/api/v1/shareitems/{ins:long}", (HttpContext ctx, long ins) => ShareItems(ctx, ins));
        app.MapPost("/api/v1/shareitem/add", Async(AddShareItem));
        app.MapPost("/api/v1/shareitem/remove", Async(RemoveShareItems));

        app.MapPost("/api/v1/betavideo/add", Async(AddBetaVideo));
        app.MapGet("/oembed", OEmbed);
    }

    static MoonBoardUserDto UserDto(ContactLink link)
    {
        var other = users.FirstOrDefault(u => u.Id == link.OtherId);
        return new MoonBoardUserDto
        {
            Id = link.OtherId,
            Firstname = other?.Firstname,
            Lastname = other?.Lastname,
            Nickname = other?.Nickname,
            Status = link.Status,
            ActionByMoonId = link.ActionBy,
            DateInserted = link.DateInserted,
            DateUpdated = link.DateUpdated,
        };
    }

    /// <summary>
    /// The caller's contacts; with ticks, only those inserted after the first or updated after the
    /// second (one value alone bounds both, as the app moves a lone date to the first place).
    /// </summary>
    static IResult Contacts(HttpContext ctx, long? ins, long? upd)
    {
        var me = UserOf(ctx);
        if (me == null) return Denied();
        upd ??= ins;
        lock (Gate)
        {
            var list = contacts
                .Where(c => c.OwnerId == me.Id)
                .Where(c => ins == null || c.DateInserted.Ticks > ins || c.DateUpdated.Ticks > upd)
                .OrderBy(c => c.DateInserted)
                .Select(UserDto)
                .ToList();
            return Json(list);
        }
    }

    static async Task<IResult> ContactAction(HttpContext ctx, string action)
    {
        var me = UserOf(ctx);
        if (me == null) return Denied();
        var view = await ReadBody<AddContactDto>(ctx);
        var other = view == null ? null : FindUser(view.ContactId);
        if (other == null || other.Id == me.Id)
        {
            return Fail("That user could not be found.");
        }

        lock (Gate)
        {
            var now = Stamp();
            var mine = contacts.FirstOrDefault(c => c.OwnerId == me.Id && c.OtherId == other.Id);
            var theirs = contacts.FirstOrDefault(c => c.OwnerId == other.Id && c.OtherId == me.Id);

            ContactLink Ensure(ref ContactLink link, string owner, string otherId)
            {
                if (link == null)
                {
                    link = new ContactLink { OwnerId = owner, OtherId = otherId, DateInserted = now };
                    contacts.Add(link);
                }
                return link;
            }

            void Set(ContactLink link, int status)
            {
                link.Status = status;
                link.ActionBy = me.Id;
                link.DateUpdated = now;
            }

            switch (action)
            {
                case "request":
                    if (theirs != null && theirs.Status == Blocked)
                    {
                        return Fail($"A contact request cannot be sent to {other.Nickname}.");
                    }
                    if (mine != null && mine.Status != Deletion)
                    {
                        return Fail($"{other.Nickname} is already in your contacts.");
                    }
                    // A fresh request: both sides are (re)inserted now.
                    contacts.Remove(mine);
                    contacts.Remove(theirs);
                    mine = null;
                    theirs = null;
                    Set(Ensure(ref mine, me.Id, other.Id), RequestSent);
                    Set(Ensure(ref theirs, other.Id, me.Id), Pending);
                    return Ok($"A contact request was sent to {other.Nickname}.", now);

                case "approve":
                    if (mine == null || (mine.Status != Pending && mine.Status != Blocked && mine.Status != Approved))
                    {
                        return Fail($"There is no contact request from {other.Nickname} to approve.");
                    }
                    if (theirs != null && theirs.Status == Blocked && theirs.ActionBy == other.Id)
                    {
                        return Fail($"{other.Nickname} cannot be approved.");
                    }
                    Set(mine, Approved);
                    Set(Ensure(ref theirs, other.Id, me.Id), Approved);
                    return Ok($"{other.Nickname} is now one of your contacts.", now);

                case "block":
                    Set(Ensure(ref mine, me.Id, other.Id), Blocked);
                    Set(Ensure(ref theirs, other.Id, me.Id), Blocked);
                    return Ok($"{other.Nickname} is blocked.", now);

                default: // remove
                    if (mine == null)
                    {
                        return Fail($"{other.Nickname} is not in your contacts.");
                    }
                    contacts.Remove(mine);
                    if (theirs != null && !(theirs.Status == Blocked && theirs.ActionBy == other.Id))
                    {
                        Set(theirs, Deletion);
                    }
                    return Ok($"{other.Nickname} was removed from your contacts.", now);
            }
        }
    }

    /// <summary>
    /// POST api/v1/users/search (SearchView): users whose username, nickname, first or last name
    /// contains the query (2 characters at least), other than the caller and the users already linked
    /// to the caller; at most 50.
    /// </summary>
    static async Task<IResult> SearchUsers(HttpContext ctx)
    {
        var me = UserOf(ctx);
        if (me == null) return Denied();
        var view = await ReadBody<SearchDto>(ctx);
        var query = view?.Query?.Trim();
        if (string.IsNullOrEmpty(query) || query.Length < 2)
        {
            return Fail("The search text must be at least 2 characters long.");
        }
        bool Has(string s) => s != null && s.Contains(query, StringComparison.OrdinalIgnoreCase);
        lock (Gate)
        {
            var linked = contacts.Where(c => c.OwnerId == me.Id && c.Status != Deletion).Select(c => c.OtherId).ToHashSet();
            var found = users
                .Where(u => u.Id != me.Id && !linked.Contains(u.Id))
                .Where(u => Has(u.Username) || Has(u.Nickname) || Has(u.Firstname) || Has(u.Lastname))
                .OrderBy(u => u.Lastname).ThenBy(u => u.Firstname)
                .Take(50)
                .Select(u => new MoonBoardUserDto
                {
                    Id = u.Id,
                    Firstname = u.Firstname,
                    Lastname = u.Lastname,
                    Nickname = u.Nickname,
                    Status = Pending,
                    DateInserted = u.DateInserted,
                })
                .ToList();
            return Json(found);
        }
    }

    /// <summary>GET api/v1/shareitems[/ticks]: the items shared to the caller and not yet removed.</summary>
    static IResult ShareItems(HttpContext ctx, long? ins)
    {
        var me = UserOf(ctx);
        if (me == null) return Denied();
        lock (Gate)
        {
            var list = shareItems
                .Where(s => !s.Removed && s.View.ToId == me.Id)
                .Where(s => ins == null || s.View.DateInserted.Value.Ticks > ins)
                .OrderBy(s => s.View.ApiId)
                .Select(s => s.View)
                .ToList();
            return Json(list);
        }
    }

    /// <summary>POST api/v1/shareitem/add (ShareView): shares items with an approved contact.</summary>
    static async Task<IResult> AddShareItem(HttpContext ctx)
    {
        var me = UserOf(ctx);
        if (me == null) return Denied();
        var view = await ReadBody<ShareDto>(ctx);
        if (view == null || view.Items == null || view.Items.Count == 0)
        {
            return Fail("There is nothing to share.");
        }
        lock (Gate)
        {
            var link = contacts.FirstOrDefault(c => c.OwnerId == me.Id && c.OtherId == view.ToId);
            if (link == null || link.Status != Approved)
            {
                return Fail("Items can only be shared with an approved contact.");
            }
            var now = Stamp();
            view.ApiId = ++lastShareId;
            view.FromId = me.Id;
            view.DateInserted = now;
            view.DateUpdated = now;
            view.DateDeleted = null;
            shareItems.Add(new ShareItem { View = view });
            return Ok("Shared.", now, view.ApiId);
        }
    }

    /// <summary>POST api/v1/shareitem/remove (APIPayloadView with the list of share ids in View).</summary>
    static async Task<IResult> RemoveShareItems(HttpContext ctx)
    {
        var me = UserOf(ctx);
        if (me == null) return Denied();
        var payload = await ReadBody<PayloadDto<List<int>>>(ctx);
        if (payload?.View == null)
        {
            return Fail("No share items were given.");
        }
        lock (Gate)
        {
            var now = Stamp();
            var removed = 0;
            foreach (var item in shareItems.Where(s => !s.Removed && payload.View.Contains(s.View.ApiId)
                                                     && (s.View.ToId == me.Id || s.View.FromId == me.Id)))
            {
                item.Removed = true;
                item.View.DateDeleted = now;
                removed++;
            }
            return Ok($"{removed} shared item(s) removed.");
        }
    }

    /// <summary>POST api/v1/betavideo/add (BetaVideoView; EmbedCode holds the embed html by then).</summary>
    static async Task<IResult> AddBetaVideo(HttpContext ctx)
    {
        var me = UserOf(ctx);
        if (me == null) return Denied();
        var view = await ReadBody<BetaVideoDto>(ctx);
        if (view == null || string.IsNullOrWhiteSpace(view.EmbedCode) || view.ProblemApiId <= 0)
        {
            return Fail("The beta video could not be read.");
        }
        if (!ProblemExists(view.ProblemApiId))
        {
            return Fail("The problem could not be found.");
        }
        lock (Gate)
        {
            if (!betaVideos.TryGetValue(view.ProblemApiId, out var list))
            {
                betaVideos[view.ProblemApiId] = list = new List<string>();
            }
            if (list.Contains(view.EmbedCode))
            {
                return Fail("This beta video was already added to the problem.");
            }
            list.Add(view.EmbedCode);
            Board.MarkBetaVideo(view.ProblemApiId);
            return Ok("Beta video added.", null, view.ProblemApiId);
        }
    }

    static readonly Regex PostUrl = new Regex(@"^https?://[^/]+/p/([A-Za-z0-9_\-.~]+)/?$", RegexOptions.Compiled);

    /// <summary>
    /// GET /oembed?url=POST_URL&amp;hidecaption=true&amp;omitscript=true: { version, title, author_name,
    /// author_url, html } for a post link of the form https://host/p/ID, the html being a blockquote
    /// that links the post; 404 for any other url.
    /// </summary>
    static IResult OEmbed(HttpContext ctx)
    {
        // Only the url and hidecaption query values are read here. omitscript, maxwidth and format
        // are ignored, so no script tag is ever added and the answer is always JSON. Under the
        // oEmbed standard, by contrast, a provider answers a format it cannot give with 501.
        string url = ctx.Request.Query["url"];
        var match = url == null ? null : PostUrl.Match(url.Trim());
        if (match == null || !match.Success)
        {
            return Results.NotFound();
        }
        var link = WebUtility.HtmlEncode(url.Trim());
        var host = new Uri(url.Trim()).GetLeftPart(UriPartial.Authority);
        bool hideCaption = string.Equals(ctx.Request.Query["hidecaption"], "true", StringComparison.OrdinalIgnoreCase);
        var html = $"<blockquote class=\"embedded-post\" data-permalink=\"{link}\"{(hideCaption ? " data-captioned=\"false\"" : string.Empty)}>"
                 + $"<a href=\"{link}\" target=\"_blank\">View this post ({WebUtility.HtmlEncode(match.Groups[1].Value)})</a></blockquote>";
        // The oEmbed standard requires a type member (photo, video, link or rich), and a rich
        // answer must also give width and height beside html. This stub sends none of these: only
        // version, an empty title and author_name, author_url set to the scheme and host of the
        // post link, and the blockquote html.
        return Json(new OEmbedDto
        {
            Version = "1.0",
            Title = string.Empty,
            AuthorName = string.Empty,
            AuthorUrl = host,
            Html = html,
        });
    }
}

public class MoonBoardUserDto
{
    public string Nickname { get; set; }
    public string Firstname { get; set; }
    public string Lastname { get; set; }
    public int Status { get; set; }
    public string Id { get; set; }
    public string ActionByMoonId { get; set; }
    public DateTime? DateInserted { get; set; }
    public DateTime? DateUpdated { get; set; }
    public DateTime? DateDeleted { get; set; }
}

public class AddContactDto
{
    public string ContactId { get; set; }
}

public class SearchDto
{
    public string Query { get; set; }
}

public class ShareDto
{
    public int ApiId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Meta { get; set; }
    public string FromId { get; set; }
    public string ToId { get; set; }
    public List<int> Items { get; set; }
    public int OfType { get; set; }
    public int HoldsetupId { get; set; }
    public int ConfigurationId { get; set; }
    public DateTime? DateInserted { get; set; }
    public DateTime? DateUpdated { get; set; }
    public DateTime? DateDeleted { get; set; }
}

public class PayloadDto<T>
{
    public string DeviceToken { get; set; }
    public string Date { get; set; }
    public int Id { get; set; }
    public T View { get; set; }
}

public class BetaVideoDto
{
    public string EmbedCode { get; set; }
    public int ProblemApiId { get; set; }
}

public class OEmbedDto
{
    [JsonPropertyName("version")] public string Version { get; set; }
    [JsonPropertyName("title")] public string Title { get; set; }
    [JsonPropertyName("author_name")] public string AuthorName { get; set; }
    [JsonPropertyName("author_url")] public string AuthorUrl { get; set; }
    [JsonPropertyName("html")] public string Html { get; set; }
}
