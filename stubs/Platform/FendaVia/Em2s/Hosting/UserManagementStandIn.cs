// Stand-in for the missing platform: the user management service, over the identity stand-in's user store and directory.
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.UserManagement;
using Lordetro.Em2s.Identity.HttpClients;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

/// <summary>
/// Works on the user store; an unknown user gives an <see cref="ApiException"/> with status 404, as the identity server's client does.
/// </summary>
public class UserManagementService : IUserManagementService
{
    private readonly UserStore userStore;
    private readonly UserAuthorizationInfoProvider infoProvider;
    private readonly IHttpContextAccessor httpContextAccessor;

    public UserManagementService(UserStore userStore, UserAuthorizationInfoProvider infoProvider, IHttpContextAccessor httpContextAccessor)
    {
        this.userStore = userStore;
        this.infoProvider = infoProvider;
        this.httpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    /// An administrator manages everyone. Another user manages the given user if that user has no platform role that the
    /// caller lacks and the caller holds each of that user's profiles on the profile's node or one of its ancestors.
    /// </summary>
    public async Task<bool> CanBeManagedByCurrentUser(User user)
    {
        var info = await infoProvider.GetUserAuthorizationInfoAsync(httpContextAccessor.HttpContext?.User);
        if (info == null || user == null || info.IsAdministrator)
        {
            return info != null;
        }

        var callerRoles = userStore.Find(info.UserName)?.Roles ?? PlatformRoles.None;
        return (user.Roles & ~callerRoles) == PlatformRoles.None
            && (user.Profiles ?? []).All(p => infoProvider.GetUserEntityProfiles(new SecurableHierarchyNode(p.NodeId), info).Any(held => string.Equals(held.Name, p.ProfileName, StringComparison.OrdinalIgnoreCase)));
    }

    public Task AddAsync(User user, string password)
    {
        if (userStore.Find(user.UserName) != null)
        {
            throw new ApiException(409, $"The user '{user.UserName}' already exists.");
        }

        Save(user, password);
        return Task.CompletedTask;
    }

    public Task ChangePasswordAsync(string oldPassword, string newPassword)
    {
        var user = userStore.Find(httpContextAccessor.HttpContext?.User.Identity?.Name);
        if (user == null || user.Password != oldPassword)
        {
            throw new ApiException(400, "The old password is wrong.");
        }

        Save(user.ToUser(), newPassword);
        return Task.CompletedTask;
    }

    public Task<User> GetUserAsync(string userName) => Task.FromResult(Get(userName).ToUser());

    public Task DeleteAsync(string userName)
    {
        if (!userStore.Delete(userName))
        {
            throw NotFound(userName);
        }

        return Task.CompletedTask;
    }

    public Task<User> GetCurrentUserAsync() => Task.FromResult(userStore.Find(httpContextAccessor.HttpContext?.User.Identity?.Name)?.ToUser());

    public Task<User> GetUserFromLdapAsync(string userName)
    {
        var entry = userStore.Directory.FirstOrDefault(e => string.Equals(e.UserName, userName, StringComparison.OrdinalIgnoreCase)) ?? throw NotFound(userName);
        return Task.FromResult(new User { UserName = entry.UserName, FirstName = entry.FirstName, LastName = entry.LastName, Email = entry.Email });
    }

    public Task<UserManagementSettings> GetUserManagementSettings() =>
        Task.FromResult(new UserManagementSettings { IsLdapEnabled = userStore.Directory.Count > 0, CanChangePassword = true });

    public Task<IReadOnlyCollection<User>> GetUsersAsync() => Task.FromResult<IReadOnlyCollection<User>>(userStore.Users.OrderBy(u => u.UserName).Select(u => u.ToUser()).ToList());

    public Task ResetPasswordAsync(string userName, string newPassword)
    {
        Save(Get(userName).ToUser(), newPassword);
        return Task.CompletedTask;
    }

    /// <summary>Replaces the user's names, e-mail, roles and profiles; the password stays.</summary>
    public Task UpdateAsync(User user)
    {
        Save(user, Get(user.UserName).Password);
        return Task.CompletedTask;
    }

    private StoredUser Get(string userName) => userStore.Find(userName) ?? throw NotFound(userName);

    private static ApiException NotFound(string userName) => new(404, $"The user '{userName}' does not exist.");

    private void Save(User user, string password) => userStore.Save(new StoredUser
    {
        UserName = user.UserName,
        Password = password,
        FirstName = user.FirstName,
        LastName = user.LastName,
        Email = user.Email,
        Roles = user.Roles,
        Profiles = (user.Profiles ?? []).Select(p => new UserProfileAssignment { NodeId = p.NodeId, ProfileName = p.ProfileName }).ToList()
    });
}

internal static class UserManagementStandInServiceCollectionExtensions
{
    public static IServiceCollection AddUserManagementStandIn(this IServiceCollection services) => services.AddSingleton<IUserManagementService, UserManagementService>();
}
