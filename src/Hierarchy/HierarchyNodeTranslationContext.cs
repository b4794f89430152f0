/*
 * Holds, unchanged after construction, the services, hierarchy name and view context shared by
 * every node translated in one request; HierarchyNodeViewTranslator.CreateTranslationContext
 * builds it, and the same instance is passed down the whole tree.
 */
using FendaVia.Em2s.Hierarchies;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Abstractions.Hierarchy;
using Lordetro.Em2s.Configuration.Services;

namespace Lordetro.Em2s.Application.Web.API.Hierarchy
{
    internal class HierarchyNodeTranslationContext : IHierarchyNodeTranslationContext
    {
        public HierarchyNodeTranslationContext(IHierarchyService hierarchyService, IServiceProvider serviceProvider, string hierarchyName, HierarchyViewContext context, IDataSourceProviderManager dataSourceProviderManager, IEntitiesIconCssClassContainer entitiesIconCssClassContainer)
        {
            HierarchyService = hierarchyService;
            ServiceProvider = serviceProvider;
            // A null view context is replaced by HierarchyViewContext.Default, so translators
            // never see a null Context.
            Context = context ?? HierarchyViewContext.Default;
            HierarchyName = hierarchyName;
            DataSourceProviderManager = dataSourceProviderManager;
            EntitiesIconCssClassContainer = entitiesIconCssClassContainer;
        }

        public IHierarchyService HierarchyService { get; }

        public IServiceProvider ServiceProvider { get; }

        public HierarchyViewContext Context { get; }

        public string HierarchyName { get; }

        public IDataSourceProviderManager DataSourceProviderManager { get; }

        public IEntitiesIconCssClassContainer EntitiesIconCssClassContainer { get; }
    }
}
