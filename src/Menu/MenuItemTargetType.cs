namespace Lordetro.Em2s.Application.Web.API.Menu;

/// <summary>
/// Identifies the type of target a menu item is meant for.
/// </summary>
public enum MenuItemTargetType
{
    /// <summary>
    /// Identifies what a menu item opens; Group holds other items.
    /// </summary>
    ExternalUrl,
    Group,
    Iframe,
    RouterLink,
    TemplatedDashboard
}
