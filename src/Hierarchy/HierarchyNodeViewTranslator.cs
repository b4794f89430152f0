/*
 * Converts hierarchy node views into API models by handing each node to a node-specific translator
 * resolved from the service provider by hierarchy name and node. Eager mode recurses over children
 * and attaches their models; once each node's model is complete, the caller's callback receives
 * it, which HierarchyControllerService uses for enrichment.
 */
using FendaVia.Em2s.Hierarchies;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Abstractions.Hierarchy;
using Lordetro.Em2s.Configuration.Services;

namespace Lordetro.Em2s.Application.Web.API.Hierarchy
{
    internal class HierarchyNodeViewTranslator
    {
        private readonly IServiceProvider serviceProvider;
        private readonly IHierarchyService hierarchyService;
        private readonly IDataSourceProviderManager dataSourceProviderManager;
        private readonly IEntitiesIconCssClassContainer entitiesIconCssClassContainer;

        public HierarchyNodeViewTranslator(IServiceProvider serviceProvider, 
            IDataSourceProviderManager dataSourceProviderManager,
            IHierarchyService hierarchyService,
            IEntitiesIconCssClassContainer entitiesIconCssClassContainer)
        {
            this.serviceProvider = serviceProvider;
            this.dataSourceProviderManager = dataSourceProviderManager;
            this.hierarchyService = hierarchyService;
            this.entitiesIconCssClassContainer = entitiesIconCssClassContainer;
        }

        public HierarchyNodeTranslationResult TranslateToModel(HierarchyNodeView hierarchyNodeView, 
            HierarchyNodeTranslationContext context, 
            HierarchyLoadMode loadMode, 
            Action<HierarchyNodeTranslationResult> onTranslated)
        {
            var translator = serviceProvider.GetHierarchyNodeTranslator(hierarchyNodeView.Hierarchy.Name, hierarchyNodeView.Node);

            // The same context instance serves every node in the tree.
            var model = translator.TranslateToModel(hierarchyNodeView, context);

            // In lazy mode this method does not visit the view's children.
            if (loadMode == HierarchyLoadMode.Eager)
            {
                foreach (var node in hierarchyNodeView.Children)
                {
                    var translated = TranslateToModel(node, context, loadMode, onTranslated);

                    model.AddChild(translated.HierarchyNodeModel);
                }
            }

            var result = new HierarchyNodeTranslationResult(hierarchyNodeView.Node, model);

            // The callback runs after the children, so descendants come first: for R with child A
            // in eager mode it is called for A, then R. A null callback is allowed.
            onTranslated?.Invoke(result);

            return result;
        }

        public HierarchyNodeTranslationContext CreateTranslationContext(string hierarchyName, HierarchyViewContext viewContext)
        {
            return new HierarchyNodeTranslationContext(hierarchyService, serviceProvider, hierarchyName, viewContext, dataSourceProviderManager, entitiesIconCssClassContainer);
        }
    }
}
