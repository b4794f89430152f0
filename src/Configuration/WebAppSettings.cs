/*
 * Root settings object grouping the main and user menus with the visual, dashboard, audit log,
 * workspace, configurator, shell and time sections.
 */
using System.Collections.Generic;
using Lordetro.Em2s.Application.Web.API.Menu;

namespace Lordetro.Em2s.Application.Web.API.Configuration
{
    public class WebAppSettings
    {
        /// <summary>
        /// Creates every section and both menu lists, so a fresh instance has no null member and
        /// each section starts at its own defaults. The public setters can still assign null later.
        /// </summary>
        public WebAppSettings()
        {
            MenuItems = new();
            UserMenuItems = new();
            VisualSettings = new();
            Dashboard = new();
            Workspace = new();
            Configurator = new();
            Shell = new();
            Time = new();
            AuditLog = new();
        }


        public List<MenuItemModel> MenuItems { get; set; }
        public List<UserMenuItemModel> UserMenuItems { get; set; }
        public WebClientVisualSettings VisualSettings { get; set; }
        public DashboardSettings Dashboard { get; set; }
        public AuditLogSettings AuditLog { get; set; }
        public WorkspaceSettings Workspace { get; set; }
        public ConfiguratorSettings Configurator { get; set; }
        public ShellSettings Shell { get; set; }
        public TimeSettings Time { get; set; }
    }
}
