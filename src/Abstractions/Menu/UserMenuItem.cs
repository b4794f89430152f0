using FendaVia.Em2s;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Web.API.Abstractions.Menu;

namespace Lordetro.Em2s.Application.Web.API.Abstractions.Menu
{
/// <summary>
/// Menu entry with a key, label, icon and absolute or relative link.
/// </summary>
public class UserMenuItem
{
	/// <summary>
	/// The unique key of the menu item.
	/// </summary>
	public string? Id { get; set; }

	public string? Label { get; set; }

	public string? Icon { get; set; }

	public Uri? Url { get; set; }
}
}
