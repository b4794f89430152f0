/*
 * Builds the user's navigation menu. GetMenuAsync gathers items from every registered
 * IMenuProvider and keeps only items the authorization checker grants and that are displayable,
 * checking children recursively. It wraps Workspace and System items in built-in top-level entries
 * and adds Extension items as they are. It then nests items under their parent by ParentId, sorts
 * by Order, and finally moves configured ids to the front. Filtering runs before grouping so
 * groups hold only permitted children, and the configured reordering runs last so it overrides
 * Order.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Menu;
using Lordetro.Em2s.Application.Web.API.Abstractions.Menu;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.Menu
{
    internal class MenuService : IMenuService
    {
        private readonly IEnumerable<IMenuProvider> menuProviders;
        private readonly IAuthorizationChecker authorizationChecker;
        private readonly IServiceProvider serviceProvider;
        private readonly ILogger<MenuService> logger;
        private readonly List<MenuOrderOptions> menuOrderOptions;

        public MenuService(IEnumerable<IMenuProvider> menuProviders,
            IAuthorizationChecker authorizationChecker,
            IServiceProvider serviceProvider,
            ILogger<MenuService> logger,
            IOptions<List<MenuOrderOptions>> menuOrderOptions)
        {
            ValidationHelper.IsNotNull(menuProviders, nameof(menuProviders));
            ValidationHelper.IsNotNull(authorizationChecker, nameof(authorizationChecker));
            ValidationHelper.IsNotNull(serviceProvider, nameof(serviceProvider));
            ValidationHelper.IsNotNull(logger, nameof(logger));
            ValidationHelper.IsNotNull(menuOrderOptions, nameof(menuOrderOptions));

            this.menuProviders = menuProviders;
            this.authorizationChecker = authorizationChecker;
            this.serviceProvider = serviceProvider;
            this.logger = logger;
            // A missing options value becomes an empty list, which leaves the Order-based sequence
            // unchanged.
            this.menuOrderOptions = menuOrderOptions?.Value ?? new List<MenuOrderOptions>();
        }

        public async Task<IReadOnlyList<MenuItemBase>> GetMenuAsync()
        {
            var menuItems = new List<MenuItemBase>();
            var itemsFromProviders = new List<MenuItemBase>();
            var menuItemContext = new MenuItemBuildContext(serviceProvider);

            // Retrieve menu items from all sources
            foreach (var provider in menuProviders)
            {
                // Providers are awaited one at a time, so items keep the providers' enumeration
                // order.
                itemsFromProviders.AddRange(await provider.GetMenuItemsAsync());
            }

            // Only keep permitted items
            var filteredItems = await FilterGrantedAndDisplayableMenuItems(itemsFromProviders);

            // 1. Builtin Workspace

            var hasWorkspaceAccess = await authorizationChecker.HasProfilePermission(PlatformHierarchicalPermissions.WorkspaceAccess);
            var workspaceItems = filteredItems.Where(p => p.Category == MenuCategory.Workspace).ToList();
            // The Workspace entry appears when the user has workspace permission or at least one
            // permitted workspace item exists. With permission it is a router link to
            // "/workspace"; without it, a plain group holding only those items.
            if (hasWorkspaceAccess || workspaceItems.Count > 0)
            {
                var workspaceLabel = LocalizableString.FromResource(typeof(MenuResource), nameof(MenuResource.WorkSpace));
                var workspaceMenuItem = hasWorkspaceAccess
                    ? MenuItemRouterLink
                        .Create(workspaceLabel, menuItemContext, MenuCategory.Extension)
                        .WithRouterLink("/workspace")
                        .WithDeviceTypes(DeviceType.Tablet, DeviceType.Desktop)
                    : MenuItemGroup
                        .Create(workspaceLabel, menuItemContext, MenuCategory.Extension);


                // The fixed id lets child items point at it through ParentId and lets the order
                // configuration target it.
                menuItems.Add(workspaceMenuItem
                    .WithIconCssClass("aqvz-i aqvz-i--dashboard")
                    .AddChildren(workspaceItems)
                    .WithDeviceTypes(DeviceType.Tablet, DeviceType.Desktop)
                    .WithOrder(100)
                    .WithId("core.workspace"));
            }

            // 2. Builtin "System" items

            var systemLabel = LocalizableString.FromResource(typeof(MenuResource), nameof(MenuResource.System));
            var systemItems = filteredItems.Where(p => p.Category == MenuCategory.System).ToArray();
            // The System group is added only when it would have children.
            if (systemItems.Length != 0)
            {
                menuItems.Add(MenuItemGroup
                    .Create(systemLabel, menuItemContext, MenuCategory.Extension)
                    .WithIconCssClass("aqvz-i aqvz-i--cog")
                    .AddChildren(systemItems)
                    .WithOrder(100)
                    .WithId("core.system"));
            }

            // 3. Extension Items

            var extensionItems = filteredItems.Where(p => p.Category == MenuCategory.Extension);
            // Extension items go in flat; those with a ParentId are moved under their parent by
            // OrderMenuItems.
            menuItems.AddRange(extensionItems);

            // 4. Menu order

            var orderedMenuItems = OrderMenuItems(menuItems);
            orderedMenuItems = ApplyMenuOrderCustomization(orderedMenuItems);

            // Return menu items
            return orderedMenuItems;
        }

        /// <summary>
        /// Returns only items without a ParentId, sorted by Order, and attaches each other item to
        /// the top-level item whose Id matches its ParentId, then reorders that parent's children.
        /// An item whose parent is not top-level or not present is dropped with a debug log.
        /// </summary>
        private List<MenuItemBase> OrderMenuItems(List<MenuItemBase> menuItems)
        {
            // 1. Retrieve first level menu items
            var orderedMenuItems = menuItems
                .Where(m => m.ParentId == null)
                .OrderBy(o => o.Order)
                .ToList();

            // 2. Add children to their parent
            // Group element by parent IDs
            foreach (var secondLevelMenuItems in menuItems
                .Where(m => m.ParentId != null)
                .GroupBy(p => p.ParentId))
            {
                // 3. Retrieve related first level item
                var firstLevelItem = orderedMenuItems.SingleOrDefault(firstLevel => firstLevel.Id == secondLevelMenuItems.Key);
                // Top-level ids must be unique: SingleOrDefault throws when two items match.
                if (firstLevelItem == null)
                {
                    // Ignore invalid or not found parent
                    logger.LogDebug("No parent menuItem found with id '{Id}'", secondLevelMenuItems.Key);
                    continue;
                }

                var hasChildren = false;

                foreach (var menuItem in secondLevelMenuItems)
                {
                    firstLevelItem.AddChild(menuItem);
                    hasChildren = true;
                }

                // 3. Sort orderedMenu in each firstLevelItem's children.
                if (hasChildren)
                {
                    firstLevelItem.OrderChildren();
                }
            }

            return orderedMenuItems;
        }

        /// <summary>
        /// An item is kept only if granted. Each kept item is a deep clone whose children are
        /// filtered recursively by the same rule before IsDisplayable is asked, so a group is
        /// judged on the children left after filtering.
        /// </summary>
        private async Task<List<MenuItemBase>> FilterGrantedAndDisplayableMenuItems(List<MenuItemBase> items)
        {
            var filteredResults = new List<MenuItemBase>();

            foreach (var item in items)
            {
                if (await item.IsGrantedAsync(authorizationChecker))
                {
                    // Clone item to delete non-authorized or non-displayable children
                    var clonedItem = item.DeepClone();
                    if (clonedItem.Children.Count > 0)
                    {
                        // Build a list to be able to remove forbiden children
                        var children = clonedItem.Children.ToList();
                        var filteredChildren = await FilterGrantedAndDisplayableMenuItems(children);
                        clonedItem.Children = filteredChildren;
                    }
                    if (clonedItem.IsDisplayable())
                    {
                        filteredResults.Add(clonedItem);
                    }
                }
            }
            return filteredResults;
        }

        /// <summary>
        /// Walking the configured ids in reverse and inserting each found item at index 0 leaves
        /// them at the front in configured order. For ids [A, B] and list [X, B, A], B moves first
        /// giving [B, X, A], then A gives [A, B, X]. Unlisted items keep their relative order, and
        /// only top-level ids can be found.
        /// </summary>
        private List<MenuItemBase> ApplyMenuOrderCustomization(List<MenuItemBase> orderedMenuItems)
        {
            // Move up some element if required by configuration, keeping the order

            foreach (var menuOrderOption in menuOrderOptions.Reverse<MenuOrderOptions>())
            {
                var elementIndex = orderedMenuItems.FindIndex(o => o.Id == menuOrderOption.Id);
                if (elementIndex != -1)
                {
                    var element = orderedMenuItems[elementIndex];
                    orderedMenuItems.RemoveAt(elementIndex);
                    orderedMenuItems.Insert(0, element); // Ignore ORDER properties
                }
                else
                {
                    logger.LogWarning("MenuOrderList contains an unknown, or a child ID: {MenuId}", menuOrderOption.Id);
                }
            }

            return orderedMenuItems;
        }
    }
}
