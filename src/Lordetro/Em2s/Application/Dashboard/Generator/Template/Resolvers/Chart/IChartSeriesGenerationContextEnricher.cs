/*
 * Declares an enricher that turns a chart series template and existing series contexts into a new
 * collection of contexts.
 */
using System.Collections.Generic;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;

namespace Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;

public interface IChartSeriesGenerationContextEnricher
{
    /// <summary>
    /// Callers pass the next free series index together with the contexts already built.
    /// </summary>
    ICollection<ChartSeriesGenerationContext> Enrich(ChartSeriesTemplate chartSeriesTemplate, IEnumerable<ChartSeriesGenerationContext> chartSeriesGenerationContexts,
        int chartSeriesNextAvailableIndex);
}
