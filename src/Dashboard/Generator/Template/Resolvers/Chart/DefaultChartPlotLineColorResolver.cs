/*
 * Picks a plot line color: the template's own color at the line's index when there is one, else an
 * entry from a fixed palette.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart
{
    internal class DefaultChartPlotLineColorResolver : IChartPlotLineColorResolver
    {
        /// <summary>
        /// Sixteen entries, read cyclically through a modulo.
        /// </summary>
        private readonly string[] availableColors =
        {
            "#FEB8C8",
            "#BCFEC6",
            "#D4C67A",
            "#B7DAD2",
            "#94C661",
            "#F8907D",
            "#F1C40F",
            "#E67E22",
            "#E74C3C",
            "#ECF0F1",
            "#95A5A6",
            "#F39C12",
            "#D35400",
            "#C0392B",
            "#BDC3C7",
            "#7F8C8D",
        };

        /// <summary>
        /// The palette slot is (index in context + next available index) mod 16. For example, index
        /// 2 with offset 15 gives 17 mod 16 = 1, the second entry. When the template has colors, an
        /// index past their end or a null entry falls back to the palette the same way.
        /// </summary>
        public string Resolve(ChartThresholdTemplate chartThresholdTemplate, ChartPlotLineGenerationContext chartPlotLineGenerationContext, int chartPlotLineIndexInCurrentContext, int chartPlotLineNextAvailableIndex)
        {
            if (chartThresholdTemplate.Colors.Any())
            {
                return chartThresholdTemplate.Colors.ElementAtOrDefault(chartPlotLineIndexInCurrentContext) ?? this.availableColors[(chartPlotLineIndexInCurrentContext + chartPlotLineNextAvailableIndex) % this.availableColors.Length];
            }

            return this.availableColors[(chartPlotLineIndexInCurrentContext + chartPlotLineNextAvailableIndex) % this.availableColors.Length];
        }
    }
}
