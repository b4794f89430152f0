/*
 * Menu item target for in-app router navigation, carrying query parameters, their handling mode
 * and flags for maintenance mode and entity comments.
 */
using System.Collections.Generic;

namespace Lordetro.Em2s.Application.Web.API.Menu
{
    public class RouterLinkMenuItemTarget : MenuItemTargetBase
    {
        public override MenuItemTargetType Type => MenuItemTargetType.RouterLink;

        public Dictionary<string, string> QueryParams { get; set; }
        public string QueryParamsHandling { get; set; }
        public string RouterLink { get; set; }
        public bool AllowedInMaintenanceMode { get; set; }
        public bool DisableEntityComments { get; set; }
    }
}
