/*
 * Declares an enricher that turns a chart threshold template and existing plot line contexts into
 * a new collection of contexts.
 */
using System.Collections.Generic;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart;

public interface IChartPlotLineGenerationContextEnricher
{
    /// <summary>
    /// Callers pass the next free plot line index together with the contexts already built.
    /// </summary>
    ICollection<ChartPlotLineGenerationContext> Enrich(ChartThresholdTemplate chartThresholdTemplate, IEnumerable<ChartPlotLineGenerationContext> chartPlotLineGenerationContexts,
        int plotLineNextAvailableIndex);
}
