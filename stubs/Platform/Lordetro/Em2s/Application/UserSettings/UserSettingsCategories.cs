// Stand-in for the missing platform: the user-setting categories that the platform defines.
using Lordetro.Em2s.Application.Settings;

namespace Lordetro.Em2s.Application.UserSettings;

public static class UserSettingsCategories
{
    public static UserSettingCategory CultureUserSettingsCategories { get; } = new() { Id = "culture", Label = "Culture", Settings = ["culture", "timeZone"] };
}
