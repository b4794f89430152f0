/*
 * Reads, replaces and deletes the settings stored for a user id.
 */
using Lordetro.Em2s.Application.Settings;

namespace Lordetro.Em2s.Application.Web.API.Settings;

public interface IUserSettingsRepository
{
    UserSettings GetUserSettings(string userId);
    void UpdateUserSettings(string userId, UserSettings userSettings);
    /// <summary>
    /// Returns a flag for the result of the deletion.
    /// </summary>
    bool DeleteUserSettings(string userId);
}
