// Stand-in for the web API's stored reference data (the real service and its database can't be had):
// loads seed.json once at start — countries, the seed users (the setter of the seed problems, an admin), the hold
// setup with its hold sets, holds and configuration, and the seed problems — and builds the 11 x 18
// grid of board locations (A1..K18) that the holds sit on.
using System.Text.Json;

public class SeedCountry
{
    public int Id { get; set; }
    // The app's two country views read Id (IxdeTia.DataViews) or ApiId (IxdeTia.Shared); both carry the same number.
    public int ApiId => Id;
    public string Description { get; set; }
}

public class SeedConfiguration
{
    public int Id { get; set; }
    public string Description { get; set; }
    public string LowGrade { get; set; }
    public string HighGrade { get; set; }
}

public class SeedHoldset
{
    public int Id { get; set; }
    public string Description { get; set; }
    public string Color { get; set; }
    // "number location direction type", e.g. "7 B9 E Pinch" (Direction and HoldType as the app's enum names).
    public List<string> Holds { get; set; } = new();
}

public class SeedHoldsetup
{
    public int Id { get; set; }
    public string Description { get; set; }
    public int HoldLayoutId { get; set; }
    public bool AllowClimbMethods { get; set; }
    public DateTime DateInserted { get; set; }
    public DateTime? DateUpdated { get; set; }
    public List<SeedConfiguration> Configurations { get; set; } = new();
    public List<SeedHoldset> Holdsets { get; set; } = new();
}

public class SeedProblem
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Grade { get; set; }
    public string ProblemType { get; set; }
    public string Method { get; set; }
    public bool IsBenchmark { get; set; }
    public string SetbyId { get; set; }
    public int HoldsetupId { get; set; }
    public int ConfigurationId { get; set; }
    public DateTime DateInserted { get; set; }
    public List<string> Start { get; set; } = new();
    public List<string> Middle { get; set; } = new();
    public List<string> End { get; set; } = new();
}

/// <summary>A board location of the 11 x 18 grid: columns A..K, rows 1 (bottom) .. 18 (top).</summary>
public record BoardLocation(int Id, string Description);

/// <summary>A hold of a hold set, placed on a grid location.</summary>
public record BoardHold(int Number, int HoldsetId, BoardLocation Location, int Direction, int HoldType);

public class SeedData
{
    public List<SeedCountry> Countries { get; set; } = new();
    public List<User> Users { get; set; } = new();
    public List<SeedHoldsetup> Holdsetups { get; set; } = new();
    public List<SeedProblem> Problems { get; set; } = new();
}

public static class Seed
{
    // Direction and HoldType numbers as in IxdeTia/src/Shared/Enum.cs.
    static readonly string[] Directions = { "N", "NE", "SE", "S", "SW", "W", "NW", "E", "Center" };
    static readonly string[] HoldTypes = { "Unknown", "Crimp", "Sloper", "Pocket", "Jug", "Incut", "Edge", "Pinch", "Volume" };

    public const int Columns = 11, Rows = 18;

    static SeedData data;
    static List<BoardLocation> locations;
    static List<BoardHold> holds;

    public static SeedData Data => data ??= Load();

    /// <summary>The 198 locations A1..K18; Id = column * 18 + row (A1 = 1, K18 = 198).</summary>
    public static List<BoardLocation> Locations => locations ??= Enumerable.Range(0, Columns)
        .SelectMany(c => Enumerable.Range(1, Rows).Select(r => new BoardLocation(c * Rows + r, $"{(char)('A' + c)}{r}")))
        .ToList();

    public static BoardLocation Location(string description) =>
        Locations.FirstOrDefault(l => string.Equals(l.Description, description?.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>Every hold of every seeded hold set.</summary>
    public static List<BoardHold> Holds => holds ??= Data.Holdsetups
        .SelectMany(s => s.Holdsets)
        .SelectMany(hs => hs.Holds.Select(text => ParseHold(hs.Id, text)))
        .ToList();

    static BoardHold ParseHold(int holdsetId, string text)
    {
        var p = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var location = Location(p[1]) ?? throw new InvalidDataException($"seed.json: hold '{text}' is off the grid");
        int direction = Array.IndexOf(Directions, p[2]);
        int type = p.Length > 3 ? Array.IndexOf(HoldTypes, p[3]) : 0;
        if (direction < 0 || type < 0) throw new InvalidDataException($"seed.json: hold '{text}' has an unknown direction or type");
        return new BoardHold(int.Parse(p[0]), holdsetId, location, direction, type);
    }

    static SeedData Load()
    {
        var path = Path.Combine(AppContext.BaseDirectory, "seed.json");
        if (!File.Exists(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "seed.json");
        var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
        return JsonSerializer.Deserialize<SeedData>(File.ReadAllText(path), options);
    }
}
