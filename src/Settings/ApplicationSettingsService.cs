/*
 * Loads web application settings once at construction and serves them through getters.
 * Construction embeds the logo and favicon files as base64, with a MIME type taken from the file
 * extension. It also resolves the display time zone to an IANA id, taken from configuration or,
 * failing that, from the runtime time service. An unresolvable time zone does not stop
 * construction; it is recorded and thrown only when time settings or the time zone are requested.
 * Menu items are built again on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Configuration.Abstractions;
using Lordetro.Em2s.Application.Web.API.Abstractions.Menu;
using Lordetro.Em2s.Application.Web.API.Configuration;
using Lordetro.Em2s.Application.Web.API.Menu;
using TimeZoneConverter;

namespace Lordetro.Em2s.Application.Web.API.Settings
{
    internal class ApplicationSettingsService : IApplicationSettingsService
    {
        private readonly WebAppSettings settings;
        private readonly IServiceProvider serviceProvider;
        private readonly bool invalidTimeZone;

        public ApplicationSettingsService(IOptions<WebAppSettings> options, ITimeService timeService, IServiceProvider serviceProvider)
        {
            // Missing options fall back to a default settings object, which the steps below then
            // change in place.
            WebAppSettings cfg = options?.Value ?? new WebAppSettings();

            this.serviceProvider = serviceProvider;

            if (!String.IsNullOrWhiteSpace(cfg.VisualSettings.CompanyLogoPath))
            {
                cfg.VisualSettings.CompanyLogoMimeType = MimeTypeMap.List.MimeTypeMap.GetMimeType(Path.GetExtension(cfg.VisualSettings.CompanyLogoPath)).FirstOrDefault();
                // The file is read synchronously during construction, so a missing or unreadable
                // path makes construction throw.
                cfg.VisualSettings.CompanyLogoBase64 = Convert.ToBase64String(File.ReadAllBytes(cfg.VisualSettings.CompanyLogoPath));
            }

            if (!String.IsNullOrWhiteSpace(cfg.VisualSettings.FavIconPath))
            {
                cfg.VisualSettings.FavIconMimeType = MimeTypeMap.List.MimeTypeMap.GetMimeType(Path.GetExtension(cfg.VisualSettings.FavIconPath)).FirstOrDefault();
                cfg.VisualSettings.FavIconBase64 = Convert.ToBase64String(File.ReadAllBytes(cfg.VisualSettings.FavIconPath));
            }
            // A configured zone takes precedence; otherwise the time service's zone id is used,
            // and either source may be absent.
            var ianaTimeZone = !string.IsNullOrEmpty(cfg.Time.TimeZone) ? cfg.Time.TimeZone : timeService?.TimeZone?.Id;
            // An id is accepted if it is already a known IANA name or if it converts from a
            // Windows id; on a successful conversion the out parameter replaces the Windows id
            // with its IANA equivalent.
            if(string.IsNullOrEmpty(ianaTimeZone) 
                || (!TZConvert.KnownIanaTimeZoneNames.Contains(ianaTimeZone) && !TZConvert.TryWindowsToIana(ianaTimeZone, out ianaTimeZone)))
            {
                // if timezone is not found in settings and we are not in a em2s runtime environment, or was not convertable, send an exception later.
                this.invalidTimeZone = true;
            }
            // The id is stored even when marked invalid, and ThrowExceptionWhenTimeZoneInvalid
            // formats this stored value into its message.
            cfg.Time.TimeZone = ianaTimeZone;
            this.settings = cfg;
        }

        public Task<IReadOnlyList<MenuItemBase>> GetAllMenuItemsAsync()
        {
            var items = new List<MenuItemBase>();
            // One build context is shared by all menu items built in this call.
            var buildContext = new MenuItemBuildContext(this.serviceProvider);

            foreach (var menu in this.settings.MenuItems)
            {
                items.Add(menu.Build(buildContext));
            }

            // Items are sorted by Order after building, while user menu items below keep their
            // configuration order.
            return Task.FromResult((IReadOnlyList<MenuItemBase>)
                items.OrderBy(p => p.Order).ToList());
        }

        public Task<IReadOnlyList<UserMenuItem>> GetUserMenuItemsAsync()
        {
            var items = new List<UserMenuItem>();

            foreach (UserMenuItemModel userMenu in this.settings.UserMenuItems)
            {
                items.Add(userMenu.Build());
            }

            return Task.FromResult((IReadOnlyList<UserMenuItem>)items);
        }

        public WebClientVisualSettings GetVisualSettings()
        {
            return this.settings.VisualSettings;
        }

        public ShellSettings GetShellSettings()
        {
            return this.settings.Shell;
        }

        public WorkspaceSettings GetWorkspaceSettings()
        {
            return this.settings.Workspace;
        }

        public TimeSettings GetTimeSettings()
        {
            // Throws before returning, so callers never receive an unresolved zone.
            ThrowExceptionWhenTimeZoneInvalid();
            return this.settings.Time;
        }

        public DataDisplayTimezone GetTimeZone()
        {
            ThrowExceptionWhenTimeZoneInvalid();
            return new DataDisplayTimezone { IanaTimeZone = this.settings.Time.TimeZone };
        }

        public AuditLogSettings GetAuditLogSettings()
        {
            return this.settings.AuditLog;
        }

        private void ThrowExceptionWhenTimeZoneInvalid()
        {
            if (invalidTimeZone)
            {
                throw new InvalidTimeZoneException(string.Format(ResourcesUI.TimeZoneNotIANA, this.settings.Time.TimeZone));
            }
        }
    }
}
