/*
 * Serves per-user settings from a repository with an in-memory cache in front of it. Reads check
 * the cache first and fill it when the repository finds settings, while updates and deletes write
 * to the repository and then bring the cache in line. The cache is a separate injected object, so
 * its contents are shared by every service that receives the same cache instance. Settings
 * categories are copied once at construction and handed out as fresh arrays.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Settings;
using Lordetro.Em2s.Application.Web.API.Settings;

namespace Lordetro.Em2s.Application.Web.API.Services.Settings
{
    /// <summary>
    /// Represents a user settings service, that by default reads from <see cref="IUserSettingsRepository"/> and caches readed data.
    /// </summary>
    public class UserSettingsService : IUserSettingsService
    {
        readonly IUserSettingsRepository repository;
        readonly UserSettingsServiceCache userSettingsServiceCache;
        readonly UserSettingCategory[] userSettingsCategories;

        /// <summary>
        /// Initializes an instance of <see cref="UserSettingsService"/> class.
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="userSettingsCategories"></param>
        public UserSettingsService(IUserSettingsRepository repository, IEnumerable<UserSettingCategory> userSettingsCategories, UserSettingsServiceCache userSettingsServiceCache)
        {
            ValidationHelper.IsNotNull(repository, nameof(repository));
            this.repository = repository;
            // The categories sequence is copied into an array once here; it is not null-checked,
            // so a null sequence throws.
            this.userSettingsCategories = userSettingsCategories.ToArray();
            this.userSettingsServiceCache = userSettingsServiceCache;
        }

        /// <inheritdoc/>
        public bool DeleteUserSettings(string userId)
        {
            ValidationHelper.IsNotNullOrWhiteSpace(userId, nameof(userId));
            bool isDeleted = this.repository.DeleteUserSettings(userId);
            // Only a successful repository delete evicts the cache entry; if the repository
            // reports nothing deleted, any cached copy stays.
            if (isDeleted)
            {
                this.userSettingsServiceCache.DeleteUserSettings(userId);
            }
            return isDeleted;
        }

        /// <inheritdoc/>
        public UserSettings GetUserSettings(string userId)
        {
            ValidationHelper.IsNotNullOrWhiteSpace(userId, nameof(userId));

            if(this.userSettingsServiceCache.TryGetUserSettings(userId, out var cachedUserSettings))
            {
                return cachedUserSettings;
            }

            var userSettings = this.repository.GetUserSettings(userId);
            // A null result is not cached, so a user without stored settings goes to the
            // repository on every call.
            if (userSettings is not null)
            {
                this.userSettingsServiceCache.AddOrUpdateUserSettings(userId, userSettings);
            }
            return userSettings;
        }

        /// <inheritdoc/>
        public IReadOnlyList<UserSettingCategory> GetUserSettingsCategories()
        {
            // Returns a new copy so callers cannot change the array held by this service.
            return this.userSettingsCategories.ToArray();
        }

        /// <inheritdoc/>
        public void UpdateUserSettings(string userId, UserSettings userSettings)
        {
            ValidationHelper.IsNotNullOrWhiteSpace(userId, nameof(userId));
            ValidationHelper.IsNotNull(userSettings, nameof(userSettings));
            this.repository.UpdateUserSettings(userId, userSettings);
            // The cache is written only after the repository call returns, so a repository
            // exception leaves the cached copy unchanged.
            this.userSettingsServiceCache.AddOrUpdateUserSettings(userId, userSettings);
        }

    }
    public class UserSettingsServiceCache
    {
        internal ConcurrentDictionary<string, UserSettings> CachedSettings { get; } = new ConcurrentDictionary<string, UserSettings>();

        public void AddOrUpdateUserSettings(string id, UserSettings userSettings)
        {
            // The add and update paths both store the given instance, so the last writer wins.
            CachedSettings.AddOrUpdate(id, userSettings, (key, value) => userSettings);
        }
        public bool TryGetUserSettings(string id, out UserSettings userSettings)
        {
            return CachedSettings.TryGetValue(id, out userSettings);
        }
        public void DeleteUserSettings(string id)
        {
            CachedSettings.Remove(id, out var _);
        }
    }
}
