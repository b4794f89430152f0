/*
 * Shell options: the menu is enabled and collapsed by default, and the idle logout section is
 * always created but stays off until Enabled is set.
 */
using System;

namespace Lordetro.Em2s.Application.Web.API.Configuration
{
    public class IdleUserLogoutSettings
    {
        public bool Enabled { get; set; }
        /// <summary>
        /// An idle period of 30 minutes with a 1-minute warning is the default when configuration
        /// gives neither.
        /// </summary>
        public TimeSpan IdlePeriod { get; set; } = TimeSpan.FromMinutes(30);
        public TimeSpan WarningPeriod { get; set; } = TimeSpan.FromMinutes(1);
    }

    public class ShellSettings
    {
        public bool MenuEnabled { get; set; } = true;
        public bool CollapseMenuByDefault { get; set; } = true;
        public IdleUserLogoutSettings IdleUserLogout { get; set; } = new();

    }
}
