/*
 * Menu item target that opens a dashboard built from the given template id and attribute values.
 */
using System.Collections.Generic;

namespace Lordetro.Em2s.Application.Web.API.Menu
{
    public class TemplatedDashboardMenuItemTarget : MenuItemTargetBase
    {
        public override MenuItemTargetType Type => MenuItemTargetType.TemplatedDashboard;

        public string TemplateId { get; set; }
        public Dictionary<string, string> TemplateAttributes { get; set; }
    }
}
