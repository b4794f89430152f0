// Stand-in for the missing platform: the user management service contract.
using Lordetro.Em2s.Application.Authorization;

namespace Lordetro.Em2s.Application.UserManagement;

public class UserManagementSettings
{
    public bool IsLdapEnabled { get; init; }

    public bool CanChangePassword { get; init; }
}

public interface IUserManagementService
{
    Task<bool> CanBeManagedByCurrentUser(User user);

    Task AddAsync(User user, string password);

    Task ChangePasswordAsync(string oldPassword, string newPassword);

    Task<User> GetUserAsync(string userName);

    Task DeleteAsync(string userName);

    Task<User> GetCurrentUserAsync();

    Task<User> GetUserFromLdapAsync(string userName);

    Task<UserManagementSettings> GetUserManagementSettings();

    Task<IReadOnlyCollection<User>> GetUsersAsync();

    Task ResetPasswordAsync(string userName, string newPassword);

    Task UpdateAsync(User user);
}
