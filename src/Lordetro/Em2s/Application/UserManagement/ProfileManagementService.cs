/*
 * Wraps the authorization provider's profiles as CustomProfile objects. Create and Update both
 * write a user-defined profile through SaveAsync. Update and Delete first look up the id among
 * user-defined profiles only, which leaves built-in profiles untouched.
 */
using Lordetro.Em2s.Application.Authorization;

namespace Lordetro.Em2s.Application.UserManagement;

/// <summary>
/// The profiles of the platform's authorization provider: the built-in ones and those made here (which alone can be changed or deleted).
/// A profile's id is the name that users are given it by.
/// </summary>
internal class ProfileManagementService : IProfileManagementService
{
    private readonly IAuthorizationProvider authorizationProvider;

    public ProfileManagementService(IAuthorizationProvider authorizationProvider) => this.authorizationProvider = authorizationProvider;

    /// <summary>
    /// False sorts before true, so built-in profiles come first, each group ordered by display name
    /// or, failing that, name.
    /// </summary>
    public async Task<IReadOnlyCollection<CustomProfile>> GetAllAsync() =>
        (await authorizationProvider.GetProfilesAsync()).OrderBy(p => p.UserDefined).ThenBy(p => p.DisplayName ?? p.Name).Select(ToCustomProfile).ToList();

    /// <summary>
    /// The id is a new Guid string, so display names may repeat between profiles.
    /// </summary>
    public async Task<CustomProfile> CreateAsync(CustomProfileCreationRequest customProfile) =>
        await SaveAsync(Guid.NewGuid().ToString(), customProfile.DisplayName, customProfile.Permissions);

    /// <summary>
    /// Returns null without saving when no user-defined profile has this id, whether the id is
    /// unknown or belongs to a built-in profile.
    /// </summary>
    public async Task<CustomProfile> UpdateAsync(CustomProfileUpdateRequest profile) =>
        await FindUserDefinedAsync(profile.Id) == null ? null : await SaveAsync(profile.Id, profile.DisplayName, profile.Permissions);

    /// <summary>
    /// Returns false without calling the provider for unknown or built-in ids.
    /// </summary>
    public async Task<bool> DeleteAsync(string profileId) =>
        await FindUserDefinedAsync(profileId) != null && await authorizationProvider.DeleteProfileAsync(profileId);

    /// <summary>
    /// Lists every platform permission, using its name as both the id and the display name.
    /// </summary>
    public Task<IReadOnlyCollection<CustomProfilePermission>> GetPermissionsAsync() =>
        Task.FromResult<IReadOnlyCollection<CustomProfilePermission>>(PlatformHierarchicalPermissions.All.Select(p => new CustomProfilePermission { Id = p.Name, DisplayName = p.Name }).ToList());

    private async Task<Profile> FindUserDefinedAsync(string profileId) =>
        (await authorizationProvider.GetProfilesAsync()).FirstOrDefault(p => p.UserDefined && string.Equals(p.Name, profileId, StringComparison.OrdinalIgnoreCase));

    private async Task<CustomProfile> SaveAsync(string id, string displayName, IEnumerable<string> permissions)
    {
        // Distinct uses the default case-sensitive comparison, so ["A","A","a"] becomes ["A","a"].
        var profile = new Profile { Name = id, DisplayName = displayName, UserDefined = true, Permissions = permissions.Distinct().ToList() };
        await authorizationProvider.SaveProfileAsync(profile);
        return ToCustomProfile(profile);
    }

    private static CustomProfile ToCustomProfile(Profile profile) => new()
    {
        Id = profile.Name,
        DisplayName = profile.DisplayName ?? profile.Name,
        Permissions = profile.Permissions.ToList(),
        UserDefined = profile.UserDefined
    };
}
