using System.Collections.Generic;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.PieChart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.PieChart;

/// <summary>
/// Declares an enricher that turns a pie chart series template and existing series contexts into a
/// new collection of contexts.
/// </summary>
internal interface IPieChartSeriesGenerationContextEnricher
{
    /// <summary>
    /// Callers pass the next free series index together with the contexts already built.
    /// </summary>
    ICollection<PieChartSeriesGenerationContext> Enrich(PieChartSeriesTemplate pieChartSeriesTemplate,
        IEnumerable<PieChartSeriesGenerationContext> pieChartSeriesGenerationContexts, int pieChartSeriesNextAvailableIndex);
}
