// Stand-in for the missing platform: the user management service, over the identity stand-in's user store and directory.
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.UserManagement;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

public class UserManagementService : IUserManagementService
{
    public Task<bool> CanBeManagedByCurrentUser(User user) => throw new NotImplementedException();

    public Task AddAsync(User user, string password) => throw new NotImplementedException();

    public Task ChangePasswordAsync(string oldPassword, string newPassword) => throw new NotImplementedException();

    public Task<User> GetUserAsync(string userName) => throw new NotImplementedException();

    public Task DeleteAsync(string userName) => throw new NotImplementedException();

    public Task<User> GetCurrentUserAsync() => throw new NotImplementedException();

    public Task<User> GetUserFromLdapAsync(string userName) => throw new NotImplementedException();

    public Task<UserManagementSettings> GetUserManagementSettings() => throw new NotImplementedException();

    public Task<IReadOnlyCollection<User>> GetUsersAsync() => throw new NotImplementedException();

    public Task ResetPasswordAsync(string userName, string newPassword) => throw new NotImplementedException();

    public Task UpdateAsync(User user) => throw new NotImplementedException();
}

internal static class UserManagementStandInServiceCollectionExtensions
{
    public static IServiceCollection AddUserManagementStandIn(this IServiceCollection services) => services.AddSingleton<IUserManagementService, UserManagementService>();
}
