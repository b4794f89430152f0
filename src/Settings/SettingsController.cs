/*
 * Exposes the current user's settings over HTTP to callers granted KnownUser. The GET action
 * collects stored user settings, categories, menus, visual, workspace, shell, time and audit log
 * settings, version strings and the entity comment feature flag into one ApplicationSettings
 * object. PUT stores new settings for the current user, and both actions key on the identity
 * service's current user id. A separate endpoint returns only the categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Lordetro.Em2s.Application.Authentification.Common;
using Lordetro.Em2s.Application.Web.API.Services.Settings;
using Lordetro.Em2s.Application.Web.API.Menu;
using Lordetro.Em2s.Application.Web.API.Identity;
using Lordetro.Em2s.Application.Web.API.Settings;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Settings;
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;
using Microsoft.FeatureManagement;

namespace Lordetro.Em2s.Application.Web.API.Settings
{
    /// <summary>
    /// Represents a controller class that gets and updates user settings.
    /// </summary>
    [ApiController]
    [Route("api/em2s.platform/[controller]")]
    [ApiExplorerSettings(GroupName = ApiGroupNames.CommonV1)]
    [Grant("KnownUser")]
    public class SettingsController : ControllerBase
    {
        private readonly ILogger<SettingsController> logger;
        private readonly IIdentityService identityService;
        private readonly IUserSettingsService userSettingsService;
        private readonly IMenuService menuService;
        private readonly IApplicationSettingsService applicationSettingsService;
        private readonly IModuleService moduleService;
        private readonly IFeatureManager featureManager;

        /// <summary>
        /// Initializes an instance of <see cref="SettingsController"/> class.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="identityService"></param>
        /// <param name="userSettingsService"></param>
        /// <param name="menuService"></param>
        /// <param name="applicationSettingsService"></param>
        public SettingsController(ILogger<SettingsController> logger,
            IIdentityService identityService,
            IUserSettingsService userSettingsService,
            IMenuService menuService,
            IApplicationSettingsService applicationSettingsService,
            IModuleService moduleService,
            IFeatureManager featureManager)
        {
            // Validation covers the logger and the identity, user settings, menu and application
            // settings services; a null one throws before any field is set.
            ValidationHelper.IsNotNull(logger, nameof(logger));
            ValidationHelper.IsNotNull(identityService, nameof(identityService));
            ValidationHelper.IsNotNull(userSettingsService, nameof(userSettingsService));
            ValidationHelper.IsNotNull(menuService, nameof(menuService));
            ValidationHelper.IsNotNull(applicationSettingsService, nameof(applicationSettingsService));

            this.logger = logger;
            this.identityService = identityService;
            this.userSettingsService = userSettingsService;
            this.menuService = menuService;
            this.applicationSettingsService = applicationSettingsService;
            this.moduleService = moduleService;
            this.featureManager = featureManager;
        }

        /// <summary>
        /// Gets current application settings.
        /// </summary>
        /// <returns>The application settings.</returns>
        [HttpGet]
        public async Task<ApplicationSettings> GetSettings()
        {
            this.logger.LogDebug($"Retrieving settings of '{this.identityService.CurrentUserId}'");
            // With UserSettingsService, a user without stored settings yields null here, and that
            // null is passed on in the response.
            var userSettings = this.userSettingsService.GetUserSettings(this.identityService.CurrentUserId);
            var userSettingCategories = this.userSettingsService.GetUserSettingsCategories();

            this.logger.LogDebug("Retrieving menu items");
            // Menu items come from the menu service, while the user menu items below come from the
            // application settings service.
            var menuItems = await this.menuService.GetMenuAsync();

            this.logger.LogDebug("Retrieving user menu items");
            var userMenuItems = await applicationSettingsService.GetUserMenuItemsAsync();

            this.logger.LogDebug("Retrieving customization");
            // With ApplicationSettingsService, visual settings already carry the logo and favicon
            // embedded as base64, so the client needs no separate file request.
            var visualSettings = applicationSettingsService.GetVisualSettings();
            var workspaceSettings = applicationSettingsService.GetWorkspaceSettings();
            var shellSettings = applicationSettingsService.GetShellSettings();
            // With ApplicationSettingsService, this throws InvalidTimeZoneException when the time
            // zone could not be resolved, which fails the whole GET request.
            var timeSettings = applicationSettingsService.GetTimeSettings();

            this.logger.LogDebug("Retrieving audit logs settings");
            var auditLogSettings = applicationSettingsService.GetAuditLogSettings();
            
            this.logger.LogDebug("Retrieving version numbers");
            var versionNumbers = GetVersionNumbers();

            // Workspace settings are not passed through whole: a new object carries only
            // EnableDataEdition, so other workspace properties reach the client with their
            // defaults.
            var settings = new ApplicationSettings
            {
                VisualSettings = visualSettings,
                MenuItems = menuItems,
                UserMenuItems = userMenuItems,
                UserSettings = userSettings,
                UserSettingCategories = userSettingCategories,
                
                VersionNumbers = versionNumbers,
                WorkspaceSettings = new WorkspaceSettings { EnableDataEdition = workspaceSettings.EnableDataEdition },
                TimeSettings = timeSettings,
                AuditLogSettings = auditLogSettings,
                ShellSettings = shellSettings
            };
            // The EntityComment feature flag is evaluated on every GET, so each response carries
            // the flag's value at request time.
            settings.IsEntityCommentEnabled = await featureManager.IsEnabledAsync("EntityComment");
            return settings;
        }

        /// <summary>
        /// Gets list of user settings categories.
        /// </summary>
        /// <returns>The list of user settings categories.</returns>
        [HttpGet]
        [Route("categories")]
        public IReadOnlyList<UserSettingCategory> GetUserSettingCategories()
        {
            // Returns the same category list that GetSettings includes; with UserSettingsService
            // this is a fresh copy on each call.
            return this.userSettingsService.GetUserSettingsCategories();
        }

        /// <summary>
        /// Updates current user settings.
        /// </summary>
        /// <causes>
        /// InvalidInput - when given input is null.
        /// </causes>
        [HttpPut]
        public void UpdateUserSettings(UserSettings settings)
        {
            // A null body is rejected before logging or storage, and the target user is always the
            // caller rather than a user named in the request.
            ValidationHelper.IsNotNull(settings, nameof(settings));
            this.logger.LogDebug($"Update settings of '{this.identityService.CurrentUserId}'");
            this.userSettingsService.UpdateUserSettings(this.identityService.CurrentUserId, settings);
        }

        private List<string> GetVersionNumbers()
        {
            // The first entry is always the platform version without its commit id, formatted as
            // "EM2S : " followed by the version.
            var versionNumbers = new List<string>
            {
                $"EM2S : {ApplicationVersionInfo.ProductVersionWithoutCommitId}"
            };

            // Modules follow in the order GetModules returns them, and only those with ShowVersion
            // set are included; for example, a module displayed as X with version 2.1 yields "X :
            // 2.1".
            versionNumbers.AddRange(
                moduleService
                    .GetModules()
                    .Where(m =>m.ShowVersion)
                    .Select(module => $"{module.ModuleDisplayNameInVersion} : {module.Version}")
            );

            return versionNumbers;
        }
    }
}
