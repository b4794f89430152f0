/*
 * Picks a plot band colour: the zone template's own colour at the band's position when there is
 * one, otherwise an entry from a fixed built-in palette chosen by a wrapping index.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart
{
    internal class DefaultChartPlotBandColorResolver : IChartPlotBandColorResolver
    {
        /// <summary>
        /// Palette of 16 entries used as the fallback; its length is the modulus in Resolve.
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

        public string Resolve(
            ChartZoneTemplate zoneTemplate,
            ChartPlotBandGenerationContext chartPlotBandGenerationContext,
            int chartPlotBandIndexInCurrentContext,
            int chartPlotBandNextAvailableIndex)
        {
            if (zoneTemplate.Colors.Any())
            {
                // Past the end of the template's colours, ElementAtOrDefault gives null and the
                // palette fills in. For example, band index 3 with next available index 15 takes
                // slot (3 + 15) % 16 = 2.
                return zoneTemplate.Colors.ElementAtOrDefault(chartPlotBandIndexInCurrentContext) 
                       ?? availableColors[(chartPlotBandIndexInCurrentContext + chartPlotBandNextAvailableIndex) % availableColors.Length];
            }

            return availableColors[(chartPlotBandIndexInCurrentContext + chartPlotBandNextAvailableIndex) % availableColors.Length];
        }
    }
}
