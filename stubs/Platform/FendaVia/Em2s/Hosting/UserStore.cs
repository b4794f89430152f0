// Stand-in for the missing platform: the identity server's user store (users, passwords, roles, profiles) and its sign-in log.
using Lordetro.Em2s.Application.Authorization;

namespace FendaVia.Em2s.Hosting;

/// <summary>An attempt to sign in, good or bad.</summary>
public sealed record SignInAttempt(string Login, string ClientId, DateTime TimeStamp, bool Succeeded);

public class StoredUser
{
    public string UserName { get; init; }

    public string Password { get; set; }

    public User ToUser() => new()
    {
        UserName = UserName,
        FirstName = FirstName,
        LastName = LastName,
        Email = Email,
        Roles = Roles,
        Profiles = Profiles.Select(p => new UserProfileAssignment { NodeId = p.NodeId, ProfileName = p.ProfileName }).ToList()
    };

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string Email { get; set; }

    public PlatformRoles Roles { get; set; }

    public List<UserProfileAssignment> Profiles { get; set; } = [];
}

public class UserStore
{
    private readonly object sync = new();
    private readonly Dictionary<string, StoredUser> users = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, Profile> profiles = new(StringComparer.OrdinalIgnoreCase);
    private readonly List<SignInAttempt> signInAttempts = [];

    public UserStore(SeedData seed)
    {
        foreach (var profile in seed.Profiles)
        {
            profiles[profile.Name] = profile;
        }

        foreach (var user in seed.Users)
        {
            users[user.UserName] = new StoredUser
            {
                UserName = user.UserName,
                Password = user.Password,
                FirstName = user.FirstName,
                LastName = user.LastName,
                Email = user.Email,
                Roles = user.Roles.Aggregate(PlatformRoles.None, (roles, role) => roles | Enum.Parse<PlatformRoles>(role)),
                Profiles = user.Profiles
            };
        }

        Directory = seed.Directory;
    }

    public IReadOnlyList<SeedDirectoryEntry> Directory { get; }

    public StoredUser Find(string userName)
    {
        lock (sync)
        {
            return userName != null && users.TryGetValue(userName, out var user) ? user : null;
        }
    }

    public IReadOnlyList<StoredUser> Users
    {
        get
        {
            lock (sync)
            {
                return users.Values.ToList();
            }
        }
    }

    public IReadOnlyDictionary<string, Profile> Profiles
    {
        get
        {
            lock (sync)
            {
                return new Dictionary<string, Profile>(profiles, StringComparer.OrdinalIgnoreCase);
            }
        }
    }

    /// <summary>Checks the password and keeps the attempt in the sign-in log.</summary>
    public StoredUser SignIn(string userName, string password, string clientId)
    {
        lock (sync)
        {
            var user = userName != null && users.TryGetValue(userName, out var found) && found.Password == password ? found : null;
            signInAttempts.Add(new SignInAttempt(userName, clientId, DateTime.UtcNow, user != null));
            return user;
        }
    }

    public IReadOnlyList<SignInAttempt> SignInAttempts
    {
        get
        {
            lock (sync)
            {
                return signInAttempts.ToList();
            }
        }
    }

    public void Save(StoredUser user)
    {
        lock (sync)
        {
            users[user.UserName] = user;
        }
    }

    public bool Delete(string userName)
    {
        lock (sync)
        {
            return users.Remove(userName);
        }
    }

    public void SaveProfile(Profile profile)
    {
        lock (sync)
        {
            profiles[profile.Name] = profile;
        }
    }

    public bool DeleteProfile(string name)
    {
        lock (sync)
        {
            return profiles.Remove(name);
        }
    }
}
