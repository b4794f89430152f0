/*
 * Supplies menu items read from application settings and returns them sorted by ascending Order.
 */
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Web.API.Abstractions.Menu;
using Lordetro.Em2s.Application.Web.API.Settings;

namespace Lordetro.Em2s.Application.Web.API.Menu;

internal class AdditionalMenuProvider : IMenuProvider
{
	private readonly Task<IReadOnlyList<MenuItemBase>> menuItems;

	public AdditionalMenuProvider(IApplicationSettingsService settings)
	{
		// The settings read starts once, here. Every GetMenuItemsAsync call awaits this same task
		// and reuses its single result.
		menuItems = settings.GetAllMenuItemsAsync();
	}

	public async Task<IReadOnlyList<MenuItemBase>> GetMenuItemsAsync()
	{
		return (await menuItems.ConfigureAwait(false)).OrderBy(p => p.Order).ToList().ToReadOnlyCollection();
	}
}
