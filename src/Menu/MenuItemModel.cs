/*
 * Holds a menu item in plain, settable form and turns it into a MenuItemBase through Build. Labels
 * and descriptions may come as culture-keyed dictionaries, which become localizable strings. The
 * type of MenuTarget picks which kind of builder is used. Children are built recursively with the
 * same context, so a whole tree is converted in one call.
 */
using System.Globalization;
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Web.API.Abstractions.Menu;

namespace Lordetro.Em2s.Application.Web.API.Menu;

public class MenuItemModel
{
	public MenuItemModel()
	{
		Children = new List<MenuItemModel>();
	}

	/// <summary>
	///     The unique key of the menu item.
	/// </summary>
	public string? Id { get; set; }

	public string? ParentId { get; set; }

	public string? Description { get; set; }

	public Dictionary<string, string>? LocalizedDescription { get; set; }

	public string? IconCssClass { get; set; }

	public string? IconImg { get; set; }

	public int Order { get; set; }

	public string? Label { get; set; }

	public string? Roles { get; set; }
	
	public List<DeviceType>? DeviceTypes { get; set; }

	public MenuItemTargetBase? MenuTarget { get; set; }

	public HierarchyNodeProfilePermission[] Permissions { get; set; } = Array.Empty<HierarchyNodeProfilePermission>();

	public Dictionary<string, string>? LocalizedLabel { get; set; }

	public List<MenuItemModel>? Children { get; set; }

	/// <summary>
	/// Dictionary keys must be culture names, because each one is passed to CultureInfo. For
	/// example, {"en":"Home","fr":"Accueil"} gives a default of "Home" plus both translations.
	/// </summary>
	public static LocalizableString? ConvertDictionaryToLocalizeString(Dictionary<string, string>? localizedDictionary)
	{
		if (localizedDictionary == null) return null;

		var translation = new Dictionary<CultureInfo, string>();
		// This placeholder stays the default only when the dictionary is empty, which gives no
		// translations.
		string? defaultValue = "Default";
		bool defaultValueDefined = false;
		foreach (KeyValuePair<string, string> item in localizedDictionary)
		{
			if (!defaultValueDefined)
			{
				defaultValue = item.Value;
				defaultValueDefined = true;
			}
			translation.Add(new CultureInfo(item.Key), item.Value);
		}
		return LocalizableString.FromTranslations(new LocalizableStringTranslations(defaultValue, translation));
	}

	public MenuItemBase Build(MenuItemBuildContext context)
	{
		// A localized label takes precedence over Label. Label is used only when LocalizedLabel is
		// null.
		var title = ConvertDictionaryToLocalizeString(LocalizedLabel) ?? LocalizableString.FromString(Label!);
		// The description is null when neither the localized nor the plain form is set.
		var description = ConvertDictionaryToLocalizeString(LocalizedDescription) ?? (Description == null? null : LocalizableString.FromString(Description));
		// The default category is used when Target is anything other than "workspace" or "system".
		// The comparison ignores case.
		MenuCategory cat = default;
		if (MenuTarget?.Target?.Equals("workspace", StringComparison.InvariantCultureIgnoreCase) == true)
		{
			cat = MenuCategory.Workspace;
		}
		else if (MenuTarget?.Target?.Equals("system", StringComparison.InvariantCultureIgnoreCase) == true)
		{
			cat = MenuCategory.System;
		}
		MenuItemBuilder builder;
		// A GroupMenuItemTarget, a null target or any unmatched subtype falls through to a group
		// builder.
		if (MenuTarget is IframeMenuItemTarget iframeTarget)
		{
			builder = MenuItemIframe.Create(title, context, cat).WithIframeContent(iframeTarget.IframeContent);
		}
		else if (MenuTarget is RouterLinkMenuItemTarget routerTarget)
		{
			builder = MenuItemRouterLink.Create(title, context, cat).WithQueryParams(routerTarget.QueryParams).WithQueryParamsHandling(routerTarget.QueryParamsHandling).WithRouterLink(routerTarget.RouterLink).WithAllowedInMaintenanceMode(routerTarget.AllowedInMaintenanceMode).WithDisableEntityComments(routerTarget.DisableEntityComments);
		}
		else if (MenuTarget is ExternalUrlMenuItemTarget externalUrlTarget)
		{
			builder = MenuItemExternalUrl.Create(title, context, cat).WithExternalUrl(externalUrlTarget.ExternalUrl);
		}
		else if (MenuTarget is TemplatedDashboardMenuItemTarget templatedDashboardTarget)
		{
			builder = MenuItemTemplatedDashboard.Create(title, context, cat).WithTemplateId(templatedDashboardTarget.TemplateId).WithTemplateAttributes(templatedDashboardTarget.TemplateAttributes);
		}
		else
		{
			builder = MenuItemGroup.Create(title, context, cat);
		}
		builder.WithDescription(description);
		builder.WithIconCssClass(IconCssClass);
		builder.WithIconImg(IconImg);
		builder.WithOrder(Order);
		builder.WithTarget(this.MenuTarget?.Target);
		builder.WithDeviceTypes(DeviceTypes != null ? DeviceTypes.ToArray() : Array.Empty<DeviceType>());
		// Each child is built with the same context before the parent's Build call.
		builder.AddChildren(Children.Select(p => p.Build(context)));
		foreach (HierarchyNodeProfilePermission profilePermission in this.Permissions)
		{
			// Each permission string is split on commas and semicolons, with empty pieces dropped.
			// For example, "Read,Write;;" becomes ["Read","Write"].
			builder.WithProfilesPermissions(profilePermission.NodeId, profilePermission.ProfilesPermission.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries));
		}
		if (!String.IsNullOrWhiteSpace(Roles))
		{
			// Roles are split on the same separators, and empty pieces are dropped too.
			builder.WithRoles(Roles.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries));
		}
		// A blank Id is skipped, so the builder keeps whatever id it assigns otherwise.
		if (!String.IsNullOrWhiteSpace(Id))
		{
			builder.WithId(Id!);
		}
		if (!String.IsNullOrEmpty(ParentId))
		{
			builder.AsChildOf(ParentId);
		}
		return builder.Build();
	}

	/// <summary>
	/// The same instance is not added twice. MenuItemModel does not override Equals, so Contains
	/// compares references. The method returns this, so calls can be chained.
	/// </summary>
	public MenuItemModel AddChild(MenuItemModel child)
	{
		ValidationHelper.IsNotNull(child, "child");
		if (!Children.Contains(child))
		{
			Children.Add(child);
		}
		return this;
	}

	public MenuItemModel AddChildren(IEnumerable<MenuItemModel> children)
	{
		ValidationHelper.IsNotNull(children, "children");
		foreach (MenuItemModel child in children)
		{
			AddChild(child);
		}
		return this;
	}
}
