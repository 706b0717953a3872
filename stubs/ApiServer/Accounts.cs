// Stand-in for the accounts side of the app's web API (the real service can't be had): users and
// sign-up, the OAuth token endpoint (password and refresh_token grants, tokens with an expiry), the
// BEARER check, countries, system settings, the wall directory and device tokens. Contacts, share
// items, beta videos and the embed lookup are in AccountsSocial.cs; profiles and rankings in
// AccountsProfiles.cs. All data is in memory for the run.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>A registered user (seed users are registered at start).</summary>
public class User
{
    public string Id { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }
    public string Firstname { get; set; }
    public string Lastname { get; set; }
    public string Nickname { get; set; }
    public string Email { get; set; }
    public string City { get; set; }
    public string Country { get; set; }
    public string Gender { get; set; }
    public short Age { get; set; }
    public string BiographicalInfo { get; set; }
    public string ImageUrl { get; set; } = string.Empty;
    public string Role { get; set; } = "User";
    public bool IsCommercial { get; set; }
    public bool HasOwnMoonBoard { get; set; }
    public bool AgreeTerms { get; set; }
    public bool CanShareData { get; set; }
    public bool SubscribeToMarketingEmails { get; set; }
    public bool IsCompetitor { get; set; }
    public DateTime DateInserted { get; set; }
    public HashSet<string> DeviceTokens { get; } = new HashSet<string>();
}

public static partial class Accounts
{
    /// <summary>The client id the app sends with every token request (AppSettings.Client).</summary>
    public const string ClientId = "IxdeTia";

    /// <summary>Access token lifetime in seconds (expires_in).</summary>
    const int TokenLifetimeSeconds = 3600;

    /// <summary>Refresh token lifetime: 14 days.</summary>
    public static int RefreshLifetimeSeconds = 14 * 24 * 3600;

    /// <summary>One lock for all the data of this file and its partner files.</summary>
    static readonly object Gate = new object();

    static readonly List<User> users = new List<User>();

    record Token(string UserId, DateTime Expires);

    static readonly Dictionary<string, Token> accessTokens = new Dictionary<string, Token>();
    static readonly Dictionary<string, Token> refreshTokens = new Dictionary<string, Token>();

    public const int StatusOk = 1;
    public const int StatusError = 2;

    /// <summary>Local time cut to whole seconds, the precision the app's dates travel with.</summary>
    public static DateTime Now()
    {
        var now = DateTime.Now;
        return new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Unspecified);
    }

    static DateTime lastStamp;

    /// <summary>
    /// Now() but always after the previous stamp (call under Gate): contacts and share items are
    /// fetched by "changed after the ticks of the newest one I have", so two changes never share a stamp.
    /// </summary>
    static DateTime Stamp()
    {
        var t = Now();
        if (t <= lastStamp) t = lastStamp.AddSeconds(1);
        return lastStamp = t;
    }

    /// <summary>
    /// The user whose unexpired access token is in the "Authorization: BEARER token" header (scheme
    /// case-insensitive), else null; callers answer <see cref="Denied"/> then.
    /// </summary>
    public static User UserOf(HttpContext ctx)
    {
        string header = ctx.Request.Headers.Authorization;
        if (string.IsNullOrWhiteSpace(header))
        {
            return null;
        }
        var parts = header.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != 2 || !parts[0].Equals("Bearer", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        lock (Gate)
        {
            if (accessTokens.TryGetValue(parts[1].Trim(), out var token) && token.Expires > DateTime.Now)
            {
                return users.FirstOrDefault(u => u.Id == token.UserId);
            }
        }
        return null;
    }

    /// <summary>The 401 answer for a missing, unknown or expired access token (an ApiResponse body).</summary>
    public static IResult Denied() =>
        Json(new ApiResponseDto { Status = StatusError, Message = "Authorization has been denied for this request." }, 401);

    /// <summary>The user with that id, or null.</summary>
    public static User FindUser(string id)
    {
        lock (Gate)
        {
            return users.FirstOrDefault(u => string.Equals(u.Id, id, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>A snapshot of all users.</summary>
    public static List<User> AllUsers()
    {
        lock (Gate)
        {
            return users.ToList();
        }
    }

    /// <summary>
    /// Makes an async handler taking only the HttpContext a route handler (a plain method group or
    /// lambda of that shape would be taken as a RequestDelegate and its IResult dropped).
    /// </summary>
    static Delegate Async(Func<HttpContext, Task<IResult>> handler) => handler;

    static IResult Json(object value, int status = 200) => Results.Json(value, ApiJson.Options, statusCode: status);

    static IResult Ok(string message, object parameter = null, int? apiId = null) =>
        Json(new ApiResponseDto { Status = StatusOk, Message = message, Parameter = parameter, ApiId = apiId });

    /// <summary>A refused request: 400 with an ApiResponse body (Status Error and the message).</summary>
    static IResult Fail(string message, int status = 400) =>
        Json(new ApiResponseDto { Status = StatusError, Message = message }, status);

    /// <summary>Reads the JSON body as T, or null when it is missing or not JSON of that shape.</summary>
    static async Task<T> ReadBody<T>(HttpContext ctx) where T : class
    {
        try
        {
            return await JsonSerializer.DeserializeAsync<T>(ctx.Request.Body, ApiJson.Options);
        }
        catch (Exception e) when (e is JsonException || e is NotSupportedException)
        {
            return null;
        }
    }

    static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();

    public static void MapAccounts(this WebApplication app)
    {
        SeedUsers();

        app.MapPost("/api/v1/account/register", Async(Register));
        app.MapPost("/api/v1/token", Async(TokenEndpoint));

        app.MapGet("/api/v1/countries", () => Json(Seed.Data.Countries.Select(c => new CountryDto
        {
            Id = c.ApiId,
            ApiId = c.ApiId,
            Description = c.Description,
        }).ToList()));

        app.MapGet("/api/v1/systemsettings", (HttpContext ctx) =>
        {
            if (UserOf(ctx) == null) return Denied();
            // The qualifiers are live while the MastersQualifiersLive setting is true (e.g. --MastersQualifiersLive true).
            return Json(new SystemSettingsDto { MoonBoardMastersQualifiersLive = app.Configuration.GetValue<bool>("MastersQualifiersLive"), MoonBoardMastersQualifiersLiveDate = DateTime.Today });
        });

        app.MapGet("/api/v1/directory", Directory);

        app.MapPost("/api/v1/devicetoken/register", Async(ctx => DeviceToken(ctx, true)));
        app.MapPost("/api/v1/devicetoken/unregister", Async(ctx => DeviceToken(ctx, false)));

        MapProfiles(app);
        MapSocial(app);
    }

    /// <summary>Registers the seed users (the setter of the seed problems, an admin) under their seed ids.</summary>
    static void SeedUsers()
    {
        lock (Gate)
        {
            foreach (var seed in Seed.Data.Users)
            {
                if (users.Any(u => u.Id == seed.Id || u.Username.Equals(seed.Username, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                // The seed wall counts as the own wall of the user who set its problems.
                seed.HasOwnMoonBoard = Seed.Data.Problems.Any(p => p.SetbyId == seed.Id);
                seed.AgreeTerms = true;
                seed.CanShareData = true;
                seed.DateInserted = Now();
                users.Add(seed);
            }
        }
    }

    /// <summary>
    /// POST api/v1/account/register (UserView). 200 with an ApiResponse on success (the app then asks
    /// for a token); 400 with { Message, ModelState } otherwise, which the app's ApiError turns into
    /// the lines of ModelState shown on the sign-up page.
    /// </summary>
    static async Task<IResult> Register(HttpContext ctx)
    {
        var view = await ReadBody<UserViewDto>(ctx);
        var errors = new List<string>();
        if (view == null)
        {
            errors.Add("The sign-up details could not be read.");
        }
        else
        {
            view.Username = view.Username?.Trim();
            view.Email = view.Email?.Trim();
            view.Password = view.Password?.Trim();
            if (string.IsNullOrEmpty(view.Username) || view.Username.Length < 5 || view.Username.Length > 35)
                errors.Add("The username must be 5 to 35 characters long.");
            if (string.IsNullOrEmpty(view.Password) || view.Password.Length < 6)
                errors.Add("The password must be at least 6 characters long.");
            if (!string.IsNullOrEmpty(view.ConfirmPassword) && view.ConfirmPassword.Trim() != view.Password)
                errors.Add("The password and its confirmation do not match.");
            if (string.IsNullOrWhiteSpace(view.Nickname))
                errors.Add("The nickname is required.");
            if (string.IsNullOrWhiteSpace(view.Firstname) || string.IsNullOrWhiteSpace(view.Lastname))
                errors.Add("The first name and last name are required.");
        }

        User user = null;
        if (errors.Count == 0)
        {
            lock (Gate)
            {
                if (users.Any(u => u.Username.Equals(view.Username, StringComparison.OrdinalIgnoreCase)))
                {
                    errors.Add($"The username {view.Username} is already taken.");
                }
                else
                {
                    user = new User
                    {
                        Id = Guid.NewGuid().ToString(),
                        Username = view.Username,
                        Password = view.Password,
                        Firstname = view.Firstname.Trim(),
                        Lastname = view.Lastname.Trim(),
                        Nickname = view.Nickname.Trim(),
                        Email = view.Email,
                        City = view.City,
                        Country = view.Country,
                        Gender = view.Gender,
                        Age = view.Age,
                        IsCommercial = view.IsGymUser,
                        HasOwnMoonBoard = view.HasOwnMoonBoard,
                        AgreeTerms = view.AgreeTerms,
                        CanShareData = view.CanShareData,
                        SubscribeToMarketingEmails = view.SubscribeToMarketingEmails,
                        DateInserted = Now(),
                    };
                    users.Add(user);
                }
            }
        }

        if (user == null)
        {
            return Json(new ModelErrorDto
            {
                Message = "The request is invalid.",
                ModelState = new Dictionary<string, List<string>> { ["model"] = errors },
            }, 400);
        }

        return Ok("Registered.", user.Id);
    }

    /// <summary>
    /// POST api/v1/token (form). grant_type=password (username, password, client_id) or
    /// grant_type=refresh_token (refresh_token, client_id). 200 with the token JSON the app's
    /// AuthSettingsView reads; 400 { error, error_description } otherwise (the app shows
    /// error_description after a failed sign-in, and a failed refresh raises AuthorisationFailed).
    /// </summary>
    static async Task<IResult> TokenEndpoint(HttpContext ctx)
    {
        if (!ctx.Request.HasFormContentType)
        {
            return OAuthError("invalid_request", "The request must be form-encoded.");
        }
        var form = await ctx.Request.ReadFormAsync();
        string grant = form["grant_type"];
        string client = form["client_id"];

        if (!string.Equals(client, ClientId, StringComparison.Ordinal))
        {
            return OAuthError("invalid_client", "The client is not known.");
        }

        User user;
        lock (Gate)
        {
            if (grant == "password")
            {
                string username = form["username"];
                string password = form["password"];
                user = users.FirstOrDefault(u => u.Username.Equals((username ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase));
                if (user == null || user.Password != (password ?? string.Empty).Trim())
                {
                    return OAuthError("invalid_grant", "The user name or password is incorrect.");
                }
            }
            else if (grant == "refresh_token")
            {
                string refresh = form["refresh_token"];
                if (string.IsNullOrEmpty(refresh) || !refreshTokens.TryGetValue(refresh, out var old) || old.Expires <= DateTime.Now)
                {
                    return OAuthError("invalid_grant", "The refresh token is not valid or has expired.");
                }
                // A refresh token is used once: the new answer carries its successor.
                refreshTokens.Remove(refresh);
                user = users.FirstOrDefault(u => u.Id == old.UserId);
                if (user == null)
                {
                    return OAuthError("invalid_grant", "The user no longer exists.");
                }
            }
            else
            {
                return OAuthError("unsupported_grant_type", "The grant type is not supported.");
            }

            var now = DateTime.Now;
            foreach (var expired in accessTokens.Where(t => t.Value.Expires <= now).Select(t => t.Key).ToList())
            {
                accessTokens.Remove(expired);
            }

            var access = NewToken();
            var refreshToken = NewToken();
            accessTokens[access] = new Token(user.Id, now.AddSeconds(TokenLifetimeSeconds));
            refreshTokens[refreshToken] = new Token(user.Id, now.AddSeconds(RefreshLifetimeSeconds));

            return Json(new TokenDto
            {
                AccessToken = access,
                TokenType = "bearer",
                ExpiresIn = TokenLifetimeSeconds,
                RefreshToken = refreshToken,
                UserId = user.Id,
                Username = user.Username,
                Firstname = user.Firstname,
                Lastname = user.Lastname,
                Nickname = user.Nickname,
                Role = user.Role,
                IsCommercial = user.IsCommercial,
                AgreeTerms = user.AgreeTerms,
            });
        }
    }

    static IResult OAuthError(string error, string description) =>
        Json(new OAuthErrorDto { Error = error, Description = description }, 400);

    /// <summary>
    /// GET api/v1/directory: the walls of the users who said they have one (HasOwnMoonBoard) or who
    /// are a commercial wall (IsGymUser at sign-up), placed by the city and country of their profile.
    /// </summary>
    static IResult Directory(HttpContext ctx)
    {
        if (UserOf(ctx) == null) return Denied();
        lock (Gate)
        {
            var items = users
                .Where(u => u.HasOwnMoonBoard || u.IsCommercial)
                .OrderBy(u => u.DateInserted)
                .Select((u, i) => new DirectoryDto
                {
                    Id = i + 1,
                    Name = u.IsCommercial ? u.Nickname : u.Nickname + "'s wall",
                    Description = u.BiographicalInfo,
                    City = u.City,
                    Country = u.Country,
                    FullAddress = string.Join(", ", new[] { u.City, u.Country }.Where(s => !string.IsNullOrWhiteSpace(s))),
                    Email = u.CanShareData ? u.Email : null,
                    ImageUrl = string.Empty,
                    IsLed = true,
                    IsCommercial = u.IsCommercial,
                })
                .ToList();
            return Json(items);
        }
    }

    /// <summary>
    /// POST api/v1/devicetoken/register|unregister (PushPayloadView). Register keeps DeviceToken (and
    /// drops OldToken); unregister drops DeviceToken and OneSignalId. The app only reads the status.
    /// </summary>
    static async Task<IResult> DeviceToken(HttpContext ctx, bool register)
    {
        var user = UserOf(ctx);
        if (user == null) return Denied();
        var view = await ReadBody<PushPayloadDto>(ctx);
        if (view == null) return Fail("The device token could not be read.");
        lock (Gate)
        {
            if (register)
            {
                if (!string.IsNullOrEmpty(view.OldToken)) user.DeviceTokens.Remove(view.OldToken);
                if (string.IsNullOrEmpty(view.DeviceToken)) return Fail("No device token was given.");
                user.DeviceTokens.Add(view.DeviceToken);
                return Ok("Device registered.");
            }
            if (!string.IsNullOrEmpty(view.DeviceToken)) user.DeviceTokens.Remove(view.DeviceToken);
            if (!string.IsNullOrEmpty(view.OneSignalId)) user.DeviceTokens.Remove(view.OneSignalId);
            return Ok("Device unregistered.");
        }
    }
}

// ---- payloads (property names as in the app's classes) ----

public class ApiResponseDto
{
    public object Parameter { get; set; }
    public string Message { get; set; }
    public int Status { get; set; }
    public int? ApiId { get; set; }
}

public class ModelErrorDto
{
    public string Message { get; set; }
    public Dictionary<string, List<string>> ModelState { get; set; }
}

public class OAuthErrorDto
{
    [JsonPropertyName("error")] public string Error { get; set; }
    [JsonPropertyName("error_description")] public string Description { get; set; }
}

public class TokenDto
{
    [JsonPropertyName("access_token")] public string AccessToken { get; set; }
    [JsonPropertyName("token_type")] public string TokenType { get; set; }
    [JsonPropertyName("expires_in")] public int ExpiresIn { get; set; }
    [JsonPropertyName("refresh_token")] public string RefreshToken { get; set; }
    [JsonPropertyName("userName")] public string Username { get; set; }
    public string UserId { get; set; }
    public string Firstname { get; set; }
    public string Lastname { get; set; }
    public string Nickname { get; set; }
    public string Role { get; set; }
    public bool IsCommercial { get; set; }
    public bool AgreeTerms { get; set; }
}

public class UserViewDto
{
    public string Firstname { get; set; }
    public string Lastname { get; set; }
    public short Age { get; set; }
    public string Gender { get; set; }
    public bool IsGymUser { get; set; }
    public bool HasOwnMoonBoard { get; set; }
    public bool AgreeTerms { get; set; }
    public bool CanShareData { get; set; }
    public bool SubscribeToMarketingEmails { get; set; }
    public string City { get; set; }
    public string Country { get; set; }
    public string Password { get; set; }
    public string ConfirmPassword { get; set; }
    public string Username { get; set; }
    public string Nickname { get; set; }
    public string Email { get; set; }
}

public class CountryDto
{
    public int Id { get; set; }
    public int ApiId { get; set; }
    public string Description { get; set; }
}

public class SystemSettingsDto
{
    public bool MoonBoardMastersQualifiersLive { get; set; }
    public DateTime MoonBoardMastersQualifiersLiveDate { get; set; }
}

public class DirectoryDto
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string FullAddress { get; set; }
    public string City { get; set; }
    public string Country { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string Url { get; set; }
    public string Email { get; set; }
    public string Telephone { get; set; }
    public string ImageUrl { get; set; }
    public bool IsLed { get; set; }
    public bool IsCommercial { get; set; }
}

public class PushPayloadDto
{
    public string DeviceToken { get; set; }
    public string OldToken { get; set; }
    public string OneSignalId { get; set; }
}
