namespace Lordetro.Em2s.Application.Web.API.Abstractions.Menu;

/// <summary>
/// Builds a menu item; each call changes the item being built.
/// </summary>
public class MenuItemBuilder
{
    /// <summary>
    /// Protected, so each subclass decides which kind of item it builds.
    /// </summary>
    protected MenuItemBuilder(MenuItemBase item) => Item = item;

    protected MenuItemBase Item { get; }

    /// <summary>
    /// Converts to the same item instance, not a copy; later calls on this builder still change it.
    /// </summary>
    public static implicit operator MenuItemBase(MenuItemBuilder builder) => builder.Build();

    /// <summary>
    /// Every call returns the same instance.
    /// </summary>
    public MenuItemBase Build() => Item;

    public MenuItemBuilder WithId(string id)
    {
        Item.Id = id;
        return this;
    }

    public MenuItemBuilder AsChildOf(string parentId)
    {
        Item.ParentId = parentId;
        return this;
    }

    public MenuItemBuilder WithDescription(FendaVia.Em2s.LocalizableString description)
    {
        Item.Description = description;
        return this;
    }

    public MenuItemBuilder WithIconCssClass(string iconCssClass)
    {
        Item.IconCssClass = iconCssClass;
        return this;
    }

    public MenuItemBuilder WithIconImg(string iconImg)
    {
        Item.IconImg = iconImg;
        return this;
    }

    public MenuItemBuilder WithOrder(int order)
    {
        Item.Order = order;
        return this;
    }

    public MenuItemBuilder WithTarget(string target)
    {
        Item.Target = target;
        return this;
    }

    /// <summary>
    /// Replaces any earlier device types; calling it with no arguments sets an empty array.
    /// </summary>
    public MenuItemBuilder WithDeviceTypes(params DeviceType[] deviceTypes)
    {
        Item.DeviceTypes = deviceTypes;
        return this;
    }

    public MenuItemBuilder WithTimeNavigation(MenuItemTimeNavigationMode mode)
    {
        Item.TimeNavigation = mode;
        return this;
    }

    public MenuItemBuilder AddChild(MenuItemBase child)
    {
        Item.AddChild(child);
        return this;
    }

    /// <summary>
    /// The condition is run once, right away, not when the item is used.
    /// </summary>
    public MenuItemBuilder AddChildIf(Func<bool> condition, MenuItemBase child) => condition() ? AddChild(child) : this;

    /// <summary>
    /// Appends to Children directly rather than calling AddChild for each child.
    /// </summary>
    public MenuItemBuilder AddChildren(IEnumerable<MenuItemBase> children)
    {
        Item.Children.AddRange(children);
        return this;
    }

    /// <summary>
    /// Each call adds one more permission entry with no NodeId; calling twice gives two entries,
    /// not one merged entry.
    /// </summary>
    public MenuItemBuilder WithProfilesPermissions(params string[] permissions)
    {
        Item.ProfilesPermissions.Add(new MenuItemNodePermissions { Permissions = permissions });
        return this;
    }

    public MenuItemBuilder WithProfilesPermissions(Guid nodeId, params string[] permissions)
    {
        Item.ProfilesPermissions.Add(new MenuItemNodePermissions { NodeId = nodeId, Permissions = permissions });
        return this;
    }

    /// <summary>
    /// Appends; roles already present are kept and duplicates are not removed.
    /// </summary>
    public MenuItemBuilder WithRoles(params string[] roles)
    {
        Item.Roles.AddRange(roles);
        return this;
    }

    /// <summary>
    /// Each role is stored under its enum member name, e.g. a member named Admin becomes "Admin".
    /// </summary>
    public MenuItemBuilder WithRoles(params Lordetro.Em2s.Application.Authorization.PlatformRoles[] roles) => WithRoles(roles.Select(r => r.ToString()).ToArray());

    /// <summary>
    /// Appends to the list; earlier permissions stay.
    /// </summary>
    public MenuItemBuilder WithAtLeastOnePermissionFrom(params string[] permissions)
    {
        Item.AtLeastOnePermissionFrom.AddRange(permissions);
        return this;
    }
}

public class MenuItemGroupBuilder : MenuItemBuilder
{
    /// <summary>
    /// The constructor is internal, so code outside this assembly cannot build the group builder
    /// directly.
    /// </summary>
    internal MenuItemGroupBuilder(MenuItemGroup item) : base(item)
    {
    }
}

public class MenuItemRouterLinkBuilder : MenuItemBuilder
{
    internal MenuItemRouterLinkBuilder(MenuItemRouterLink item) : base(item)
    {
    }

    /// <summary>
    /// The cast holds because the only constructor takes a MenuItemRouterLink.
    /// </summary>
    private MenuItemRouterLink RouterLink => (MenuItemRouterLink)Item;

    public MenuItemRouterLinkBuilder WithRouterLink(string routerLink)
    {
        RouterLink.RouterLink = routerLink;
        return this;
    }

    /// <summary>
    /// Stores the dictionary passed in and replaces any earlier one.
    /// </summary>
    public MenuItemRouterLinkBuilder WithQueryParams(Dictionary<string, string> queryParams)
    {
        RouterLink.QueryParams = queryParams;
        return this;
    }

    public MenuItemRouterLinkBuilder WithQueryParamsHandling(string queryParamsHandling)
    {
        RouterLink.QueryParamsHandling = queryParamsHandling;
        return this;
    }

    public MenuItemRouterLinkBuilder WithAllowedInMaintenanceMode(bool allowed)
    {
        RouterLink.AllowedInMaintenanceMode = allowed;
        return this;
    }

    public MenuItemRouterLinkBuilder WithDisableEntityComments(bool disable)
    {
        RouterLink.DisableEntityComments = disable;
        return this;
    }
}

public class MenuItemExternalUrlBuilder : MenuItemBuilder
{
    internal MenuItemExternalUrlBuilder(MenuItemExternalUrl item) : base(item)
    {
    }

    public MenuItemExternalUrlBuilder WithExternalUrl(Uri externalUrl)
    {
        ((MenuItemExternalUrl)Item).ExternalUrl = externalUrl;
        return this;
    }
}

public class MenuItemIframeBuilder : MenuItemBuilder
{
    internal MenuItemIframeBuilder(MenuItemIframe item) : base(item)
    {
    }

    public MenuItemIframeBuilder WithIframeContent(IframeContent iframeContent)
    {
        ((MenuItemIframe)Item).IframeContent = iframeContent;
        return this;
    }
}

public class MenuItemTemplatedDashboardBuilder : MenuItemBuilder
{
    internal MenuItemTemplatedDashboardBuilder(MenuItemTemplatedDashboard item) : base(item)
    {
    }

    public MenuItemTemplatedDashboardBuilder WithTemplateId(string templateId)
    {
        ((MenuItemTemplatedDashboard)Item).TemplateId = templateId;
        return this;
    }

    public MenuItemTemplatedDashboardBuilder WithTemplateAttributes(Dictionary<string, string> templateAttributes)
    {
        ((MenuItemTemplatedDashboard)Item).TemplateAttributes = templateAttributes;
        return this;
    }
}
