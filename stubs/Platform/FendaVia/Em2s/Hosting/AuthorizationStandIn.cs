// Stand-in for the missing platform: authorization answered from the users' profiles on nodes and the platform roles.
using System.Security.Claims;
using Lordetro.Em2s.Application.Authorization;
using Microsoft.AspNetCore.Http;

namespace FendaVia.Em2s.Hosting;

/// <summary>
/// A user holds a permission on a node when a profile given to them on the node or on one of its
/// ancestors grants it; an administrator holds every permission.
/// </summary>
public class UserAuthorizationInfoProvider : IUserAuthorizationInfoProvider
{
    private readonly UserStore userStore;
    private readonly EntityStore entityStore;

    public UserAuthorizationInfoProvider(UserStore userStore, EntityStore entityStore)
    {
        this.userStore = userStore;
        this.entityStore = entityStore;
    }

    public Task<UserAuthorizationInfo> GetUserAuthorizationInfoAsync(ClaimsPrincipal user)
    {
        var stored = userStore.Find(user?.Identity?.IsAuthenticated == true ? user.Identity.Name : null);
        return Task.FromResult(stored == null ? null : new UserAuthorizationInfo
        {
            UserName = stored.UserName,
            IsAdministrator = stored.Roles.HasFlag(PlatformRoles.Admin),
            Profiles = stored.Profiles.ToList(),
            ProfileDefinitions = userStore.Profiles
        });
    }

    /// <summary>The profiles given on the node or its ancestors, each with its permissions as children.</summary>
    public IEnumerable<ProfilePermission> GetUserEntityProfiles(SecurableHierarchyNode node, UserAuthorizationInfo info)
    {
        if (info == null)
        {
            return [];
        }

        var nodeIds = AncestorsAndSelf(node.NodeId).ToHashSet();
        return info.Profiles.Where(p => nodeIds.Contains(p.NodeId))
            .Select(p => info.ProfileDefinitions.GetValueOrDefault(p.ProfileName))
            .Where(p => p != null)
            .DistinctBy(p => p.Name)
            .Select(p => new ProfilePermission(p.Name, p.Permissions.Select(name => (object)new ProfilePermission(name))))
            .ToList();
    }

    public IEnumerable<Guid> AncestorsAndSelf(Guid nodeId) => entityStore.GetEntity(nodeId)?.AncestorsAndSelf().Select(e => e.Id) ?? [nodeId];
}

public class AuthorizationProvider : IAuthorizationProvider
{
    private readonly UserStore userStore;

    public AuthorizationProvider(UserStore userStore) => this.userStore = userStore;

    public Task<IEnumerable<Profile>> GetProfilesAsync() => Task.FromResult<IEnumerable<Profile>>(userStore.Profiles.Values.ToList());

    public Task SaveProfileAsync(Profile profile)
    {
        userStore.SaveProfile(profile);
        return Task.CompletedTask;
    }

    public Task<bool> DeleteProfileAsync(string name) => Task.FromResult(userStore.DeleteProfile(name));
}

/// <summary>Answers for the user of the current request.</summary>
public class AuthorizationChecker : IAuthorizationChecker
{
    private readonly IHttpContextAccessor httpContextAccessor;
    private readonly UserAuthorizationInfoProvider infoProvider;

    public AuthorizationChecker(IHttpContextAccessor httpContextAccessor, UserAuthorizationInfoProvider infoProvider)
    {
        this.httpContextAccessor = httpContextAccessor;
        this.infoProvider = infoProvider;
    }

    private ClaimsPrincipal User => httpContextAccessor.HttpContext?.User;

    public Task<bool> IsCurrentUserAdmin() => Task.FromResult(User?.IsInRole(nameof(PlatformRoles.Admin)) == true);

    public Task<bool> IsInRoleAsync(string role) => Task.FromResult(User?.IsInRole(role) == true);

    public async Task<bool> HasProfilePermission(string permission)
    {
        var info = await infoProvider.GetUserAuthorizationInfoAsync(User);
        return info != null && (info.IsAdministrator || info.Profiles.Any(p => Grants(info, p.ProfileName, permission)));
    }

    public async Task<bool> IsGrantedAsync(string permission, SecurableHierarchyNode node)
    {
        var info = await infoProvider.GetUserAuthorizationInfoAsync(User);
        return info != null && (info.IsAdministrator || infoProvider.GetUserEntityProfiles(node, info).Any(p => Grants(info, p.Name, permission)));
    }

    private static bool Grants(UserAuthorizationInfo info, string profileName, string permission) =>
        info.ProfileDefinitions.TryGetValue(profileName, out var profile) && profile.Permissions.Contains(permission, StringComparer.OrdinalIgnoreCase);
}
