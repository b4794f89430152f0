/*
 * Declares an enricher that turns a chart zone template and existing plot band contexts into a new
 * collection of contexts.
 */
using System.Collections.Generic;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart;

internal interface IChartPlotBandGenerationContextEnricher
{
    /// <summary>
    /// Callers pass the next free plot band index together with the contexts already built.
    /// </summary>
    ICollection<ChartPlotBandGenerationContext> Enrich(ChartZoneTemplate chartZoneTemplate, IEnumerable<ChartPlotBandGenerationContext> chartPlotBandGenerationContexts,
        int plotBandNextAvailableIndex);
}
