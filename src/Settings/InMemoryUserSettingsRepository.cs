/*
 * Stores each user's settings as a JSON string, so every read deserializes a new object, and later
 * edits to the caller's object never reach the store.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using Lordetro.Em2s.Application.Settings;

namespace Lordetro.Em2s.Application.Web.API.Settings;

/// <summary>
/// Keeps the settings of each user in memory; it hands out copies.
/// </summary>
internal class InMemoryUserSettingsRepository : IUserSettingsRepository
{
    private readonly ConcurrentDictionary<string, string> settingsByUser = new();

    /// <summary>
    /// Returns null for a user with no stored settings.
    /// </summary>
    public UserSettings GetUserSettings(string userId) =>
        settingsByUser.TryGetValue(userId, out var json) ? JsonSerializer.Deserialize<UserSettings>(json) : null;

    /// <summary>
    /// Overwrites any settings already stored for the user.
    /// </summary>
    public void UpdateUserSettings(string userId, UserSettings userSettings) => settingsByUser[userId] = JsonSerializer.Serialize(userSettings);

    public bool DeleteUserSettings(string userId) => settingsByUser.TryRemove(userId, out _);
}
