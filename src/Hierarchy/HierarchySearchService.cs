/*
 * Serves hierarchy search: it reports which attributes and types a client may filter by, whether
 * search is enabled, and runs the search itself over the nodes below a chosen starting node. The
 * constructor reads the workspace settings once and resolves, from the model metadata, the Name
 * property of EntityBase and the ScalarTimeSeries type. The two filtering-option methods are built
 * from these cached values. SearchEntitiesInHierarchy looks up the hierarchy definition, builds a
 * view and picks a starting node. It then either finds a node by GUID or walks every flattened
 * node view, testing each against type, attribute and text criteria through the local
 * IsMatchingNameCriteria function.
 */
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Abstractions.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Configuration;
using Lordetro.Em2s.Application.Web.API.Settings;
using FendaVia.Em2s;
using FendaVia.Em2s.Hierarchies;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.Hierarchy;

internal class HierarchySearchService : IHierarchySearchService
{
    private readonly IHierarchyService hierarchyService;
    private readonly IHierarchyViewFactory hierarchyViewFactory;
    private readonly WorkspaceSettings workspaceSettings;
    private readonly IModelMetadata modelMetadata;
    private readonly PropertyMetadata namedProperty;
    private readonly TypeMetadata timeSeriesType;

    public HierarchySearchService(
        IModelMetadata modelMetadata,
        IApplicationSettingsService applicationSettingsService,
        IHierarchyService hierarchyService,
        IHierarchyViewFactory hierarchyViewFactory)
    {
        this.hierarchyService = hierarchyService;
        this.hierarchyViewFactory = hierarchyViewFactory;
        this.modelMetadata = modelMetadata;
        // Settings are fetched once, at construction, and reused by IsSearchAllowedAsync.
        workspaceSettings = applicationSettingsService.GetWorkspaceSettings();
        namedProperty = ((TypeMetadata)modelMetadata.GetTypeMetadata(typeof(EntityBase)))
            ?.Properties.First(p => p.Name == nameof(EntityBase.Name));
        timeSeriesType = (TypeMetadata)modelMetadata.GetTypeMetadata(typeof(ScalarTimeSeries));
    }

    /// <summary>
    /// The result does not depend on which types are passed: any non-empty array yields the one
    /// Name attribute, while null or an empty array yields an empty list.
    /// </summary>
    public Task<IReadOnlyList<AssetAttribute>> GetFilteringAttributesAsync(string hierarchyName, [FromBody] string[] types)
    {
        ValidationHelper.IsNotNullOrWhiteSpace(hierarchyName, nameof(hierarchyName));
        if (types == null || types.Length == 0)
        {
            return Task.FromResult((IReadOnlyList<AssetAttribute>)Array.Empty<AssetAttribute>());
        }

        return Task.FromResult((IReadOnlyList<AssetAttribute>)new[]
        {
            new AssetAttribute
            {
                Id = namedProperty.Name,
                Label = namedProperty.DisplayName
            }
        });
    }

    /// <summary>
    /// Always offers exactly one type, the scalar time series, with its data-contract full name as
    /// the Id.
    /// </summary>
    public Task<IReadOnlyList<AssetType>> GetFilteringTypesAsync(string hierarchyName)
    {
        ValidationHelper.IsNotNullOrWhiteSpace(hierarchyName, nameof(hierarchyName));
        return Task.FromResult((IReadOnlyList<AssetType>)new[]
        {
            new AssetType
            {
                Id = timeSeriesType.DataContractFullName,
                Label = timeSeriesType.DisplayName
            }
        });
    }

    public Task<bool> IsSearchAllowedAsync(string hierarchyName)
    {
        ValidationHelper.IsNotNullOrWhiteSpace(hierarchyName, nameof(hierarchyName));
        return Task.FromResult(workspaceSettings.IsSearchAllowed);
    }

    /// <summary>
    /// Because this method is an iterator, none of its checks, including the hierarchy-not-found
    /// exception, run until the caller starts enumerating the result.
    /// </summary>
    public IEnumerable<HierarchyNodeView> SearchEntitiesInHierarchy(NodesQueryCriteria criteria)
    {
        ValidationHelper.IsNotNull(criteria, nameof(criteria));
        ValidationHelper.IsNotNull(criteria.SearchCriteria, nameof(criteria.SearchCriteria));
        var searchCriteria = criteria.SearchCriteria;

        var definition = hierarchyService.GetDefinition(criteria.HierarchyName);
        if (definition == null)
        {
            throw new Abstractions.Hierarchy.HierarchyNotFoundException(string.Format(ResourcesUI.HierarchyNotFoundException, criteria.HierarchyName));
        }

        // A missing or blank search text yields no nodes at all, not every node.
        if (string.IsNullOrWhiteSpace(searchCriteria.TextCriteria?.Text))
        {
            yield break;
        }

        var hierarchyView = hierarchyViewFactory.Create(new HierarchyViewCreateOptions(definition, criteria.HierarchyView));
        // Without a ParentNodeId the search starts from the hierarchy's root; with one it starts
        // from that node.
        var rootNode = criteria.ParentNodeId == null
            ? hierarchyService.GetRootNode(definition, hierarchyView)
            : hierarchyService.GetNode(definition, criteria.ParentNodeId.Value, hierarchyView);

        //Search in nodes using guids instead of text
        if (Guid.TryParse(searchCriteria.TextCriteria.Text, out var idSearch))
        {
            // A text that parses as a GUID is taken as a node id and yields at most one result,
            // none when no such entity sits under the root.
            var result = rootNode.FindEntity(idSearch);
            if (result != null)
                yield return result;
            yield break;
        }

        // Type names the metadata cannot resolve are dropped. If none resolves, assetTypes stays
        // empty and no type filter applies, so a criteria of only unknown names behaves like
        // having no type criteria.
        var assetTypes = Array.Empty<TypeMetadataBase>();
        if (searchCriteria.TypesCriteria is { Length: not 0 })
        {
            assetTypes = searchCriteria.TypesCriteria
                .Select(ty => modelMetadata.GetTypeMetadata(ty))
                .Where(m => m != null)
                .ToArray();
        }

        // Join compares attribute names with property names using ordinal, case-sensitive string
        // equality, so "name" does not select the Name property. When no attributes are given,
        // only Name is searched.
        var assetAttributes = searchCriteria.AttributesCriteria is { Length: not 0 }
            ? searchCriteria.AttributesCriteria
            : new []{ nameof(EntityBase.Name) };

        foreach (var node in rootNode.FlattenHierarchyNodeViews())
        {
            // A node whose Entity is null fails this pattern and falls to the else branch, where
            // it is treated as a non-entity node.
            if (node.Node is EntityHierarchyNode { Entity: not null } hierarchyNode)
            {
                //Filter by the given types first when the node represents an entity
                if (assetTypes.Length != 0 &&
                    !assetTypes.Any(t => t.ClrType.IsInstanceOfType(hierarchyNode.Entity)))
                {
                    continue;
                }

                //When arriving at this point the node is a entity and filtering of given datatype metadata was done. Proceed to search on attributes node that are properties
                if (!FendaVia.Em2s.EntityReflectionHelpers.GetProperties(hierarchyNode.Entity!.GetType())
                        .Where(p => p.PropertyType == typeof(string))
                        .Join(assetAttributes,
                            p => p.Name,
                            a => a,
                            (p, _) => p)
                        .Any(p => IsMatchingNameCriteria(
                            (string)p.GetValue(hierarchyNode.Entity),
                            searchCriteria)))
                {
                    // Reached when no string property named in assetAttributes holds a matching
                    // value; listed properties of other types are never searched.
                    continue;
                }

                yield return node;
            }

            //When arriving at this point the node is not a entity
            else
            {
                //Non entity nodes only match by name when no type filter is given
                if (assetTypes.Length == 0 &&
                    IsMatchingNameCriteria(
                        node.Name,
                        searchCriteria))
                {
                    yield return node;
                }
            }
        }

        yield break;

        //Case insensitive matching of the text criteria
        bool IsMatchingNameCriteria(
            string value,
            NodesSearchCriteria nodeSearchCriteria)
        {
            // Null, empty or whitespace values never match, so an entity whose searched properties
            // are all unset is skipped.
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            //Whole word match
            if (nodeSearchCriteria.TextCriteria.MatchWholeWord)
            {
                // Words are split on single spaces only. With the text "pump", "Main Pump" matches
                // but "Pumps" and "Pump-1" do not. A search text that contains a space can never
                // match in this mode.
                return value
                    .Split(' ')
                    .Any(v => v.Equals(nodeSearchCriteria.TextCriteria.Text, StringComparison.InvariantCultureIgnoreCase));
            }

            //Substring match
            return value.IndexOf(nodeSearchCriteria.TextCriteria.Text, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }
    }
}
