/*
 * Decides whether a hierarchy node's time series accepts manual data entry, with an overload for
 * views that unwraps the node.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Hierarchies;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.Hierarchy
{
    public static class HierarchyNodeExtensions
    {
        public static bool HasTimeSeriesManualDataEntry(this HierarchyNodeView nodeView)
        {
            // A null view, like a null node in the generic overload, gives false.
            if (nodeView == null)
                return false;

            return HasTimeSeriesManualDataEntry(nodeView.Node);
        }

        /// <summary>
        /// Only entity nodes holding a TimeSeriesBase&lt;double&gt; qualify: user-input sources
        /// always do, data-connector sources follow AllowManualDataEntry from DataEntrySettings
        /// attached to the connector, and any other source, a null connector or missing settings
        /// give false.
        /// </summary>
        public static bool HasTimeSeriesManualDataEntry<THierarchyNode>(this THierarchyNode node)
            where THierarchyNode : HierarchyNode
        {
            if (node is EntityHierarchyNode entityHierarchyNode)
            {
                if (entityHierarchyNode.Entity is TimeSeriesBase<double> timeSeries)
                {
                    if (timeSeries.Source is UserInputTimeSeriesSource)
                        return true;

                    if (timeSeries.Source is IDataConnectorTimeSeriesSource dataConnectorSource
                        && dataConnectorSource.DataConnector?.TryGetAttachedProperty<DataEntrySettings>(out var settings) == true)
                    {
                        return settings.AllowManualDataEntry;
                    }

                    return false;
                }

                return false;
            }

            return false;
        }
    }
}
