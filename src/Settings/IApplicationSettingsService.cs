/*
 * Exposes application settings: menu items loaded asynchronously and the other settings groups
 * read synchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lordetro.Em2s.Application.Web.API.Abstractions.Menu;
using Lordetro.Em2s.Application.Web.API.Configuration;
using Lordetro.Em2s.Application.Web.API.Menu;

namespace Lordetro.Em2s.Application.Web.API.Settings;

public interface IApplicationSettingsService
{
    /// <summary>
    /// Returns every menu item as the base menu item type.
    /// </summary>
    Task<IReadOnlyList<MenuItemBase>> GetAllMenuItemsAsync();

    /// <summary>
    /// Returns the menu items as the user menu item type, unlike the full list.
    /// </summary>
    Task<IReadOnlyList<UserMenuItem>> GetUserMenuItemsAsync();

    /// <summary>
    /// These getters are synchronous, unlike the two menu queries.
    /// </summary>
    DataDisplayTimezone GetTimeZone();

    WebClientVisualSettings GetVisualSettings();

    ShellSettings GetShellSettings();

    WorkspaceSettings GetWorkspaceSettings();

    TimeSettings GetTimeSettings();

    AuditLogSettings GetAuditLogSettings();
}
