// Stand-in for the missing platform: permissions, roles and the authorization contracts.
using System.Security.Claims;
using FendaVia.Em2s.Hierarchies;

namespace Lordetro.Em2s.Application.Authorization;

[Flags]
public enum PlatformRoles
{
    None = 0,
    Admin = 1,
    SuperAdmin = 2,
    MessageAreaManager = 4
}

/// <summary>A permission, or a profile whose child permissions are the permissions it grants.</summary>
public sealed class ProfilePermission : IEquatable<ProfilePermission>
{
    public ProfilePermission(string name, IEnumerable<object> childPermissions = null)
    {
        Name = name;
        ChildPermissions = childPermissions?.ToList() ?? [];
    }

    public string Name { get; }

    public IReadOnlyList<object> ChildPermissions { get; }

    public static implicit operator string(ProfilePermission permission) => permission?.Name;

    public static bool operator ==(ProfilePermission left, ProfilePermission right) => Equals(left, right);

    public static bool operator !=(ProfilePermission left, ProfilePermission right) => !Equals(left, right);

    public bool Equals(ProfilePermission other) => other is not null && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);

    public override bool Equals(object obj) => obj is ProfilePermission other && Equals(other);

    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Name);

    public override string ToString() => Name;
}

public static class PlatformHierarchicalPermissions
{
    public static readonly ProfilePermission AcquisitionAccess = new(nameof(AcquisitionAccess));
    public static readonly ProfilePermission ManageUser = new(nameof(ManageUser));
    public static readonly ProfilePermission DataAdministration = new(nameof(DataAdministration));
    public static readonly ProfilePermission WorkspaceAccess = new(nameof(WorkspaceAccess));
    public static readonly ProfilePermission WorkspacePublicViewsEdition = new(nameof(WorkspacePublicViewsEdition));
    public static readonly ProfilePermission ViewData = new(nameof(ViewData));
    public static readonly ProfilePermission DashboardAccess = new(nameof(DashboardAccess));
    public static readonly ProfilePermission DashboardEdition = new(nameof(DashboardEdition));
    public static readonly ProfilePermission ManualDataEntry = new(nameof(ManualDataEntry));
    public static readonly ProfilePermission DataEditionAndValidation = new(nameof(DataEditionAndValidation));
    public static readonly ProfilePermission ConfigureEntities = new(nameof(ConfigureEntities));
    public static readonly ProfilePermission ViewEntityComment = new(nameof(ViewEntityComment));
    public static readonly ProfilePermission ManageEntityComment = new(nameof(ManageEntityComment));

    public static IReadOnlyList<ProfilePermission> All { get; } =
    [
        AcquisitionAccess, ManageUser, DataAdministration, WorkspaceAccess, WorkspacePublicViewsEdition, ViewData, DashboardAccess,
        DashboardEdition, ManualDataEntry, DataEditionAndValidation, ConfigureEntities, ViewEntityComment, ManageEntityComment
    ];
}

public static class PlatformApplicationPermissions
{
    public const string AccessConfiguratorInReadOnlyMode = nameof(AccessConfiguratorInReadOnlyMode);
    public const string AccessConfiguratorInEdition = nameof(AccessConfiguratorInEdition);
}

public sealed class SecurableHierarchyNode
{
    public SecurableHierarchyNode(Guid nodeId) => NodeId = nodeId;

    public Guid NodeId { get; }
}

public interface IAuthorizationChecker
{
    Task<bool> IsCurrentUserAdmin();

    Task<bool> IsInRoleAsync(string role);

    Task<bool> HasProfilePermission(string permission);

    Task<bool> IsGrantedAsync(string permission, SecurableHierarchyNode node);

    Task<bool> IsGrantedAsync(string permission, Guid nodeId) => IsGrantedAsync(permission, new SecurableHierarchyNode(nodeId));

    Task<bool> CanAccessDashboardAsync(Guid nodeId) => IsGrantedAsync(PlatformHierarchicalPermissions.DashboardAccess, nodeId);

    Task<bool> CanEditDashboardAsync(Guid nodeId) => IsGrantedAsync(PlatformHierarchicalPermissions.DashboardEdition, nodeId);

    Task<bool> CanManageWorkspacePublicViewsAsync(Guid nodeId) => IsGrantedAsync(PlatformHierarchicalPermissions.WorkspacePublicViewsEdition, nodeId);

    Task<bool> CanConfigureEntitiesFromWorkspaceAsync(Guid nodeId) => IsGrantedAsync(PlatformHierarchicalPermissions.ConfigureEntities, nodeId);

    Task<bool> CanViewTimeSeriesDataAsync(Guid nodeId) => IsGrantedAsync(PlatformHierarchicalPermissions.ViewData, nodeId);

    Task<bool> CanEnterTimeSeriesDataInWorkspaceAsync(Guid nodeId) => IsGrantedAsync(PlatformHierarchicalPermissions.ManualDataEntry, nodeId);

    Task<bool> CanEditAndValidateTimeSeriesDataAsync(Guid nodeId) => IsGrantedAsync(PlatformHierarchicalPermissions.DataEditionAndValidation, nodeId);

    Task<bool> CanAccessDataAdministrationToolAsync(Guid nodeId) => IsGrantedAsync(PlatformHierarchicalPermissions.DataAdministration, nodeId);
}

public static class AuthorizationCheckerHelper
{
    public static Task<bool> CanViewEntityCommentAsync(IAuthorizationChecker checker, Guid nodeId) => checker.IsGrantedAsync(PlatformHierarchicalPermissions.ViewEntityComment, nodeId);

    public static Task<bool> CanManageEntityCommentAsync(IAuthorizationChecker checker, Guid nodeId) => checker.IsGrantedAsync(PlatformHierarchicalPermissions.ManageEntityComment, nodeId);
}

/// <summary>A profile: a name (its id), the permissions it grants, and whether a user made it (else it is built in).</summary>
public class Profile
{
    public string Name { get; set; }

    public string DisplayName { get; set; }

    public bool UserDefined { get; set; }

    public List<string> Permissions { get; set; } = [];
}

/// <summary>A profile given to a user on a node (and the nodes below it).</summary>
public class UserProfileAssignment
{
    public Guid NodeId { get; set; }

    public string ProfileName { get; set; }
}

public class User
{
    public string UserName { get; set; }

    public string FirstName { get; set; }

    public string LastName { get; set; }

    public string Email { get; set; }

    public PlatformRoles Roles { get; set; }

    public List<UserProfileAssignment> Profiles { get; set; } = [];
}

public class UserAuthorizationInfo
{
    public string UserName { get; init; }

    public bool IsAdministrator { get; init; }

    public IReadOnlyList<UserProfileAssignment> Profiles { get; init; } = [];

    public IReadOnlyDictionary<string, Profile> ProfileDefinitions { get; init; } = new Dictionary<string, Profile>();

    public IReadOnlyDictionary<Guid, IReadOnlyList<Profile>> GetProfilesByNodeIdDictionary() =>
        Profiles.GroupBy(p => p.NodeId)
            .ToDictionary(g => g.Key, g => (IReadOnlyList<Profile>)g.Select(p => ProfileDefinitions.GetValueOrDefault(p.ProfileName)).Where(p => p != null).ToList());
}

public interface IUserAuthorizationInfoProvider
{
    Task<UserAuthorizationInfo> GetUserAuthorizationInfoAsync(ClaimsPrincipal user);

    IEnumerable<ProfilePermission> GetUserEntityProfiles(SecurableHierarchyNode node, UserAuthorizationInfo info);
}

public interface IAuthorizationProvider
{
    Task<IEnumerable<Profile>> GetProfilesAsync();

    /// <summary>Adds the profile, or replaces the one of the same name.</summary>
    Task SaveProfileAsync(Profile profile);

    Task<bool> DeleteProfileAsync(string name);
}

public static class HierarchyNodeViewAuthorizationExtensions
{
    /// <summary>The profiles given on the node or on one of its ancestors.</summary>
    public static IEnumerable<Profile> GetAggregatedPermissionsFromAncestors(this HierarchyNodeView node, IReadOnlyDictionary<Guid, IReadOnlyList<Profile>> profilesByNodeId)
    {
        var profiles = new List<Profile>();
        for (var current = node.Node; current != null; current = current.Parent)
        {
            if (profilesByNodeId.TryGetValue(current.Id, out var nodeProfiles))
            {
                profiles.AddRange(nodeProfiles.Where(p => profiles.All(known => known.Name != p.Name)));
            }
        }

        return profiles;
    }
}
