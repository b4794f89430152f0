/*
 * Returns the menu asynchronously as a read-only list of menu items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lordetro.Em2s.Application.Web.API.Abstractions.Menu;

namespace Lordetro.Em2s.Application.Web.API.Menu;

public interface IMenuService
{
    Task<IReadOnlyList<MenuItemBase>> GetMenuAsync();
}
