/*
 * Picks a Y axis color by index from the template's own color list and falls back to the shared
 * default palette, which wraps around by modulo.
 */
using Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.XyChart;
using System.Linq;

namespace Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.XyChart
{
    internal class DefaultXyChartAxisColorResolver : IXyChartAxisColorResolver
    {
        public string Resolve(XyChartYAxisTemplate xyChartYAxisTemplate, GenerationContextBase generationContext, int axisNextAvailableIndex)
        {
            if (xyChartYAxisTemplate.VisualOptions?.Colors?.Any() == true)
            {
                // ElementAtOrDefault gives null past the end of the list or for a null entry. For
                // example, with two template colors and index 2, the color comes from the default
                // palette at 2 % its length.
                return
                    xyChartYAxisTemplate.VisualOptions.Colors.ElementAtOrDefault(axisNextAvailableIndex) ??
                    DashboardAvailableColors.Defaults[axisNextAvailableIndex % (DashboardAvailableColors.Defaults.Length)];
            }

            // The modulo wraps the index: with a palette of length L, index L maps back to entry
            // 0.
            return DashboardAvailableColors.Defaults[axisNextAvailableIndex % (DashboardAvailableColors.Defaults.Length)];
        }
    }
}
