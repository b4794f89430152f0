/*
 * Translates workspace entity nodes into models through the node's own translation, then, only for
 * scalar time series entities, attaches their display unit information as an extra attribute.
 */
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Abstractions.Hierarchy;
using FendaVia.Em2s;
using FendaVia.Em2s.Connectors;
using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.Hierarchy;

internal class WorkspaceEntityHierarchyNodeTranslator : HierarchyNodeTranslator<WorkspaceEntityHierarchyNode>
{
    protected override HierarchyNodeModel OnTranslate(WorkspaceEntityHierarchyNode node, IHierarchyNodeTranslationContext context)
    {
        var model = node.TranslateToModel(context);

        if (node.Entity is ScalarTimeSeries scalarTimeSeries)
        {
            // Include the display unit information of the scalar time series
            var displayUnitInformation = scalarTimeSeries.Quantity != null
                ? new DisplayUnitInformation(scalarTimeSeries.Quantity)
                : DisplayUnitInformation.Empty;

            // The key is added for every scalar time series and holds DisplayUnitInformation.Empty
            // when no quantity is set, so it is never absent for such entities.
            model.Attributes.Add("DisplayUnitInformation", displayUnitInformation);
        }

        return model;
    }
}
