using Lordetro.Em2s.Application.Web.API.Abstractions.Menu;

namespace Lordetro.Em2s.Application.Web.API.Menu;

/// <summary>
/// Carries an IANA zone name used to show time series data in a chosen timezone.
/// </summary>
public class DataDisplayTimezone
{
	/// <summary>
	/// The custom timezone used to display the data of the time series.
	/// </summary>
	public string? IanaTimeZone { get; set; }
}

/// <summary>
/// Target that opens a link outside the application.
/// </summary>
public class ExternalUrlMenuItemTarget : MenuItemTargetBase
{
	public override MenuItemTargetType Type => MenuItemTargetType.ExternalUrl;

	/// <summary>
	/// The external link of the menu item.
	/// </summary>
	public Uri? ExternalUrl { get; set; }
}

/// <summary>
/// Target for an entry that only groups child entries.
/// </summary>
public class GroupMenuItemTarget : MenuItemTargetBase
{
	public override MenuItemTargetType Type => MenuItemTargetType.Group;
}

public class IframeMenuItemTarget : MenuItemTargetBase
{
	public override MenuItemTargetType Type => MenuItemTargetType.Iframe;

	/// <summary>
	/// Detailed information on the content of this item.
	/// </summary>
	public IframeContent? IframeContent { get; set; }
}

/// <summary>
/// Pairs a hierarchy node with a comma or semicolon separated list of profile permissions.
/// </summary>
public class HierarchyNodeProfilePermission
{
	public Guid NodeId { get; init; }

	public string ProfilesPermission { get; init; }
}

/// <summary>
/// Base of the menu targets; subclasses fix Type to their target kind.
/// </summary>
public class MenuItemTargetBase
{
	public virtual MenuItemTargetType Type { get; }

	/// <summary>
	/// Specify where the content of the menu item should appear.
	/// </summary>
	public string? Target { get; set; }
}
