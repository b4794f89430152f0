using Lordetro.Em2s.Application.Settings;

namespace Lordetro.Em2s.Application.Web.API.Services.Settings;

/// <summary>
/// Reads and stores the settings of each user.
/// </summary>
public interface IUserSettingsService
{
    UserSettings GetUserSettings(string userId);

    void UpdateUserSettings(string userId, UserSettings userSettings);

    bool DeleteUserSettings(string userId);

    IReadOnlyList<UserSettingCategory> GetUserSettingsCategories();
}
