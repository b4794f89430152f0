// Stand-in for the missing platform: the seed data file (users, profiles, directory and entity tree) loaded at start.
using System.Text.Json;
using Lordetro.Em2s.Application.Authorization;

namespace FendaVia.Em2s.Hosting;

public class SeedUser
{
    public string UserName { get; set; }

    public string Password { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string Email { get; set; }

    public List<string> Roles { get; set; } = [];

    public List<UserProfileAssignment> Profiles { get; set; } = [];
}

public class SeedDirectoryEntry
{
    public string UserName { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string Email { get; set; }
}

public class SeedUnit
{
    public string Name { get; set; }

    public string Symbol { get; set; }
}

public class SeedQuantity
{
    public Guid Id { get; set; }

    public string Name { get; set; }

    public string Symbol { get; set; }

    public SeedUnit Unit { get; set; }

    public int DecimalPlaces { get; set; } = 2;
}

public class SeedSamples
{
    public DateTime Start { get; set; }

    public TimeSpan Step { get; set; } = TimeSpan.FromHours(1);

    public List<double?> Values { get; set; } = [];

    public List<int> Invalid { get; set; } = [];

    public Dictionary<int, string> Comments { get; set; } = [];
}

public class SeedCompute
{
    public List<Guid> Inputs { get; set; } = [];

    public double Factor { get; set; } = 1;
}

public class SeedEntity
{
    public Guid Id { get; set; }

    public string Type { get; set; }

    public string Name { get; set; }

    public string Mnemonic { get; set; }

    public Lordetro.Em2s.Configuration.Abstractions.Entities.Location Location { get; set; }

    public string Quantity { get; set; }

    public List<string> Tags { get; set; } = [];

    public Guid? Connector { get; set; }

    public bool UserInput { get; set; }

    public bool AllowManualDataEntry { get; set; }

    public SeedCompute Compute { get; set; }

    public SeedSamples Samples { get; set; }

    public List<SeedEntity> Children { get; set; } = [];
}

public class SeedData
{
    public List<Profile> Profiles { get; set; } = [];

    public List<SeedUser> Users { get; set; } = [];

    public List<SeedDirectoryEntry> Directory { get; set; } = [];

    public List<SeedQuantity> Quantities { get; set; } = [];

    public List<SeedEntity> Entities { get; set; } = [];

    public static SeedData Load(string path) => JsonSerializer.Deserialize<SeedData>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerOptions.Web) { ReadCommentHandling = JsonCommentHandling.Skip });
}
