using System.Collections.Generic;
using Lordetro.Em2s.Application.Settings;
using Lordetro.Em2s.Application.Web.API.Abstractions.Menu;
using Lordetro.Em2s.Application.Web.API.Configuration;

namespace Lordetro.Em2s.Application.Web.API.Settings
{
    /// <summary>
    /// Holds application settings.
    /// </summary>
    public class ApplicationSettings
    {
        /// <summary>
        /// Gets the user settings.
        /// </summary>
        public UserSettings UserSettings { get; set; }

        /// <summary>
        /// Gets the list of user settings categories.
        /// </summary>
        public IReadOnlyList<UserSettingCategory> UserSettingCategories { get; set; }

        /// <summary>
        /// Gets the menu items.
        /// </summary>
        public IReadOnlyList<MenuItemBase> MenuItems { get; set; }

        /// <summary>
        /// User menu items, built from configuration by the application settings service.
        /// </summary>
        public IReadOnlyList<UserMenuItem> UserMenuItems { get; set; }
        /// <summary>
        /// Gets the visual settings.
        /// </summary>
        public WebClientVisualSettings VisualSettings { get; set; }

        /// <summary>
        /// Gets the version numbers of em2s and active integration modules.
        /// </summary>
        public IReadOnlyList<string> VersionNumbers { get; set; }

        /// <summary>
        /// Gets the workspace settings.
        /// </summary>
        public WorkspaceSettings WorkspaceSettings { get; set; }
        
        /// <summary>
        /// Gets the shell settings.
        /// </summary>
        public ShellSettings ShellSettings { get; set; }

        /// <summary>
        /// Gets the time settings
        /// </summary>
        public TimeSettings TimeSettings { get; set; }

        /// <summary>
        /// Gets the audit log settings
        /// </summary>
        public AuditLogSettings AuditLogSettings { get; set; }
        /// <summary>
        /// Set from the "EntityComment" feature flag on each request rather than from
        /// configuration.
        /// </summary>
        public bool IsEntityCommentEnabled { get; set; }
    }
}
