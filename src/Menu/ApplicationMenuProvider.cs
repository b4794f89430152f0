/*
 * Builds the platform's built-in menu on each call. The list always holds an acquisition link and
 * an administration group. A dashboard link, a comments link and a configurator group are added
 * only when their settings, feature flag or license check allow it. Each item gets an Order value
 * and a "core." id. Items are returned in the order they were added, not sorted.
 */
using System.Net.Mime;
using Microsoft.FeatureManagement;
using Microsoft.FeatureManagement.FeatureFilters;
using Microsoft.Extensions.Options;
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.Web.API.Abstractions.Menu;
using Lordetro.Em2s.Application.Web.API.Settings;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Web.API.Configuration;

namespace Lordetro.Em2s.Application.Web.API.Menu;

internal class ApplicationMenuProvider : IMenuProvider
{
	private readonly ILicenseInfoProvider licenseInfoProvider;

	private readonly IFeatureManager featureManager;

	private readonly WebAppSettings webAppSettings;

	/// <summary>
	/// One build context, created from the service provider, is shared by every builder this
	/// provider creates.
	/// </summary>
	private readonly MenuItemBuildContext menuItemBuilderContext;

	public ApplicationMenuProvider(IOptions<WebAppSettings> webAppSettings, ILicenseInfoProvider licenseInfoProvider, IServiceProvider serviceProvider, IFeatureManager featureManager)
	{
		// Both the options wrapper and its Value are checked before the constructor reads Value to
		// copy the settings.
		ValidationHelper.IsNotNull(webAppSettings, "webAppSettings");
		ValidationHelper.IsNotNull(webAppSettings.Value, "Value");
		this.licenseInfoProvider = licenseInfoProvider;
		this.featureManager = featureManager;
		menuItemBuilderContext = new MenuItemBuildContext(serviceProvider);
		this.webAppSettings = webAppSettings.Value;
	}

	/// <summary>
	/// A fresh list is built on every call, so settings and flags are read at call time and not
	/// cached.
	/// </summary>
	public async Task<IReadOnlyList<MenuItemBase>> GetMenuItemsAsync()
	{
		// Acquisition is always present, but it is restricted to profiles that hold the
		// AcquisitionAccess hierarchical permission.
		List<MenuItemBase> items = new List<MenuItemBase> { MenuItemRouterLink.Create(LocalizableString.FromString("MENU.ACQUISITION"), menuItemBuilderContext).WithRouterLink("/acquisition")
			.WithIconCssClass("fas fas fa-plug")
			.WithOrder(150)
			.WithProfilesPermissions(PlatformHierarchicalPermissions.AcquisitionAccess)
			.WithId("core.acquisition") };
		// The dashboard link has no permission or device restriction and depends only on this
		// setting.
		if (webAppSettings.Dashboard.Enabled)
		{
			items.Add(MenuItemRouterLink.Create(LocalizableString.FromString("MENU.DASHBOARD"), menuItemBuilderContext).WithRouterLink("/dashboard").WithIconCssClass("aqvz-i aqvz-i--monitoring_pie_scree")
				.WithOrder(200)
				.WithId("core.dashboard"));
		}
		// The delegate runs only when the "EntityComment" feature is enabled. It is awaited, so
		// the item is in the list before the method returns. Its Order of 275 places it between
		// dashboard (200) and configurator (300).
		await featureManager.IfFeatureIsEnabledAsync("EntityComment", delegate
		{
			items.Add(MenuItemRouterLink.Create(LocalizableString.FromString("MENU.COMMENTS_ON_ZONE"), menuItemBuilderContext).WithRouterLink("/comments-on-zone").WithIconCssClass("fas fa-comments")
				.WithTimeNavigation(MenuItemTimeNavigationMode.InFrequencyMode)
				.WithOrder(275)
				.WithId("core.comments-on-zone"));
		});
		// The local variable is captured by the AddChildIf conditions below.
		ConfiguratorSettings cfg = webAppSettings.Configurator;
		// The configurator needs both the setting and a valid license, or license checking turned
		// off.
		if (cfg.Enabled && licenseInfoProvider.IsLicenseValidOrLicenseCheckDisabled())
		{
			// The group is offered on desktop and tablet only and needs at least one of the two
			// configurator permissions. The two time-series mass-edit children share a label but
			// have different routes and ids, and each has its own flag. If both flags are on, both
			// entries appear.
			items.Add(MenuItemGroup.Create(LocalizableString.FromString("MENU.CONFIGURATOR"), menuItemBuilderContext).WithIconCssClass("fas fa-cog")
				.WithAtLeastOnePermissionFrom(PlatformApplicationPermissions.AccessConfiguratorInReadOnlyMode, PlatformApplicationPermissions.AccessConfiguratorInEdition)
				.WithOrder(300)
				.WithId("core.configurator")
				.WithDeviceTypes(DeviceType.Desktop, DeviceType.Tablet)
				.AddChild(MenuItemRouterLink.Create(LocalizableString.FromString("MENU.FORM_CONFIGURATOR"), menuItemBuilderContext).WithRouterLink("/configurator/home").WithId("core.configurator.entities")
					.WithOrder(100))
				.AddChildIf(() => cfg.MapModeEnabled, MenuItemRouterLink.Create(LocalizableString.FromString("MENU.MAP_CONFIGURATOR"), menuItemBuilderContext).WithRouterLink("/configurator/map").WithId("core.configurator.map")
					.WithOrder(200))
				.AddChild(MenuItemRouterLink.Create(LocalizableString.FromString("MENU.MASS_EDITION.ASSETS"), menuItemBuilderContext).WithRouterLink("/configurator/mass-edition/assets").WithId("core.configurator.mass-edit-assets")
					.WithOrder(300))
				.AddChildIf(() => cfg.MassEditV1Enabled, MenuItemRouterLink.Create(LocalizableString.FromString("MENU.MASS_EDITION.TIMESERIES"), menuItemBuilderContext).WithRouterLink("/configurator/mass-edition/timeseries").WithId("core.configurator.mass-edit-ts")
					.WithOrder(400))
				.AddChildIf(() => cfg.MassEditV2Enabled, MenuItemRouterLink.Create(LocalizableString.FromString("MENU.MASS_EDITION.TIMESERIES"), menuItemBuilderContext).WithRouterLink("/configurator/bulk-edition/time-series").WithId("core.configurator.bulk-edit-ts")
					.WithOrder(450))
				.AddChild(MenuItemRouterLink.Create(LocalizableString.FromString("MENU.VERSIONS"), menuItemBuilderContext).WithRouterLink("/configurator/versions").WithId("core.configurator.versions")
					.WithOrder(500)));
		}
		// Administration is always added on desktop and tablet. Only its children carry
		// restrictions: users, profiles and tasks need hierarchical permissions. Audit and message
		// area need the Admin role, and audit also needs the audit log to be enabled.
		items.Add(MenuItemGroup.Create(LocalizableString.FromString("MENU.ADMINISTRATION"), menuItemBuilderContext).WithIconCssClass("fas fa-cogs")
			.WithOrder(400)
			.WithDeviceTypes(DeviceType.Desktop, DeviceType.Tablet)
			.WithId("core.administration")
			.AddChild(MenuItemRouterLink.Create(LocalizableString.FromString("MENU.USERS_MANAGEMENT"), menuItemBuilderContext).WithRouterLink("/users")
				.WithProfilesPermissions(PlatformHierarchicalPermissions.ManageUser)
				.WithId("core.administration.users")
				.WithOrder(100))
			.AddChild(MenuItemRouterLink.Create(LocalizableString.FromString("MENU.PROFILES_MANAGEMENT"), menuItemBuilderContext).WithRouterLink("/users/profiles")
				.WithProfilesPermissions(PlatformHierarchicalPermissions.ManageUser)
				.WithId("core.administration.profiles")
				.WithOrder(150))
			.AddChild(MenuItemRouterLink.Create(LocalizableString.FromString("MENU.TASK.MENU-TITLE"), menuItemBuilderContext).WithRouterLink("/task")
				.WithProfilesPermissions(PlatformHierarchicalPermissions.DataAdministration)
				.WithId("core.administration.tasks")
				.WithOrder(200))
			.AddChildIf(() => webAppSettings.AuditLog.Enabled, MenuItemRouterLink.Create(LocalizableString.FromString("MENU.AUDIT"), menuItemBuilderContext).WithRouterLink("/auditlog")
				.WithRoles(PlatformRoles.Admin)
				.WithId("core.administration.audit")
				.WithOrder(300))
			.AddChild(MenuItemRouterLink.Create(LocalizableString.FromString("MENU.MESSAGE_AREA"), menuItemBuilderContext).WithRouterLink("/message-area")
				.WithRoles(PlatformRoles.Admin)
				.WithId("core.administration.notification")
				.WithOrder(400)));
		return items;
	}
}
