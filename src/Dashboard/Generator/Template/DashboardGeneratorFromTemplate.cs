using Lordetro.Em2s.Application.Dashboard;
using Lordetro.Em2s.Application.Dashboard.Generator;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.PieChart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.XyChart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Gauge;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.PieChart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.RichText;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.XyChart;
using Lordetro.Em2s.Application.Dashboard.Widgets;
using Lordetro.Em2s.Application.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template;

/// <summary>
/// Builds a one-page dashboard from the template that matches the context's attributes. Each widget group is laid out
/// below the previous one (row layout) or in its own column (column layout); a template problem gives an error dashboard.
/// </summary>
internal class DashboardGeneratorFromTemplate : IDashboardGenerator
{
    public async Task<AquavizDashboard> GenerateAsync(DashboardGenerationContext context)
    {
        // Only DashboardBuilderException becomes an error dashboard; any other exception
        // propagates to the caller.
        try
        {
            var template = await context.GetService<IDashboardTemplateProviderFactory>().Create(context).GetTemplateAsync(context);
            var dashboardResolver = context.GetService<IDashboardResolver>();
            var pageContext = dashboardResolver.Resolve(template, context);
            var page = new Page { Name = Text(template.Page.Name, pageContext) };
            // The first free row below everything placed so far; the row layout uses it to stack
            // each group under the previous ones.
            var rowIndex = 0;
            for (var groupIndex = 0; groupIndex < template.Page.WidgetGroups.Count; groupIndex++)
            {
                var groupTemplate = template.Page.WidgetGroups[groupIndex];
                // For each resolved group, every widget template is resolved in turn, and each
                // context is paired with its template; the order is group by group, then template
                // by template.
                var widgets = context.GetService<IWidgetGroupResolver>().Resolve(groupTemplate, pageContext)
                    .SelectMany(group => groupTemplate.Widgets.SelectMany(widget => context.GetService<IWidgetResolver>().Resolve(widget, group).Select(c => (c, widget))));
                // The enricher assigns each widget's row, column, width and height from these
                // options.
                var placed = context.GetService<IWidgetGenerationContextEnricher>().Enrich(widgets, LayoutOptions(template.Page, groupIndex, rowIndex));
                page.Widgets.AddRange(placed.Select(p => BuildWidget(p.template, p.context)));
                // The bottom edge of the lowest widget, e.g. widgets at row 0 with height 4 and
                // row 2 with height 3 give 5. A group with no widgets leaves rowIndex unchanged.
                rowIndex = placed.Select(p => p.context.Row + p.context.Height).DefaultIfEmpty(rowIndex).Max();
            }

            return new AquavizDashboard { Name = dashboardResolver.GetDashboardName(template, context), HierarchyNodeId = context.HierarchyNodeId, Pages = [page] };
        }
        catch (DashboardBuilderException e)
        {
            return DashboardBuilder.Dashboard.WithHierarchyNodeId(context.HierarchyNodeId).BuildError(e.Message);
        }
    }

    /// <summary>
    /// In a column layout a group starts after the widths of the groups before it, e.g. widths [4,
    /// 8] give group 1 index 4 and width 8. A group past the end of the list gets width 0. Any
    /// other page kind gets null options.
    /// </summary>
    private static WidgetGenerationContextEnricherOptionsBase LayoutOptions(PageTemplateBase page, int groupIndex, int rowIndex) => page switch
    {
        RowLayoutPageTemplate row => new WidgetRowGenerationContextEnricherOptions { RowIndex = rowIndex, ColumnCount = row.ColumnCount, RowSpan = row.RowSpan },
        ColumnLayoutPageTemplate column => new WidgetColumnGenerationContextEnricherOptions { ColumnCount = column.ColumnCount, ColumnIndex = column.ColumnWidths.Take(groupIndex).Sum(), ColumnWidth = column.ColumnWidths.ElementAtOrDefault(groupIndex) },
        _ => null
    };

    private static Widget BuildWidget(WidgetTemplateBase template, WidgetGenerationContext context)
    {
        // A template of an unknown kind gives a plain Widget that carries only its name and
        // placement.
        Widget widget = template switch
        {
            ChartWidgetTemplate chart => BuildChart(chart, context),
            PieChartWidgetTemplate pie => BuildPieChart(pie, context),
            XyChartWidgetTemplate xy => BuildXyChart(xy, context),
            GaugeWidgetTemplate gauge => new GaugeWidget { Min = gauge.Min, Max = gauge.Max, DataSource = DataSource(gauge.DataSource, Copy<GaugeGenerationContext>(context)) },
            RichTextWidgetTemplate richText => new RichTextWidget { Content = Text(richText.Content, context) },
            _ => new Widget()
        };
        widget.Name = Text(template.Name, context);
        widget.Row = context.Row;
        widget.Column = context.Column;
        widget.Width = context.Width;
        widget.Height = context.Height;
        return widget;
    }

    /// <summary>Each chart group context is one axis; series, plot line and plot band colours go on across the groups.</summary>
    private static ChartWidget BuildChart(ChartWidgetTemplate template, WidgetGenerationContext context)
    {
        var chart = new ChartWidget { Period = context.GetService<IChartPeriodResolver>().Resolve(template, context) };
        // Each resolved group context gets its own axis across all group templates, e.g. templates
        // resolving to 2 and 1 contexts give axes 0, 1 and 2.
        var axisIndex = 0;
        foreach (var groupTemplate in template.Groups)
        {
            foreach (var group in context.GetService<IChartGroupsGenerationContextResolver>().Resolve(groupTemplate, context))
            {
                foreach (var seriesTemplate in groupTemplate.Series)
                {
                    // Passing the current series count as the start index keeps colour numbering
                    // running across groups, e.g. with 3 series already added, the next series
                    // start at 3.
                    chart.Series.AddRange(context.GetService<IChartSeriesGenerationContextResolver>().Resolve(seriesTemplate, group, chart.Series.Count)
                        .Select(s => new ChartSeries { Name = Text(seriesTemplate.Name, s), Color = s.SeriesColor, AxisIndex = axisIndex, DataSource = DataSource(seriesTemplate.DataSource, s) }));
                }

                foreach (var threshold in groupTemplate.Thresholds)
                {
                    chart.PlotLines.AddRange(context.GetService<IChartPlotLinesGenerationContextResolver>().Resolve(threshold, group, chart.PlotLines.Count)
                        .SelectMany(l => context.GetService<IChartPlotLineResolver>().Resolve(threshold, l, axisIndex)));
                }

                foreach (var zone in groupTemplate.Zones)
                {
                    chart.PlotBands.AddRange(context.GetService<IChartPlotBandsGenerationContextResolver>().Resolve(zone, group, chart.PlotBands.Count)
                        .SelectMany(b => context.GetService<IChartPlotBandResolver>().Resolve(zone, b, axisIndex)));
                }

                // Incremented only after the series, thresholds and zones of this group, so they
                // all share one axis index.
                axisIndex++;
            }
        }

        return chart;
    }

    private static PieChartWidget BuildPieChart(PieChartWidgetTemplate template, WidgetGenerationContext context)
    {
        var pie = new PieChartWidget();
        foreach (var seriesTemplate in template.Series)
        {
            // Passing the current series count keeps colour numbering running from one series
            // template to the next.
            pie.Series.AddRange(context.GetService<IPieChartSeriesGenerationContextResolver>().Resolve(seriesTemplate, context, pie.Series.Count)
                .Select(s => new WidgetSeries { Name = Text(seriesTemplate.Name, s), Color = s.SeriesColor, DataSource = DataSource(seriesTemplate.DataSource, s) }));
        }

        return pie;
    }

    private static XyChartWidget BuildXyChart(XyChartWidgetTemplate template, WidgetGenerationContext context)
    {
        var axisResolver = context.GetService<IXyChartAxisGenerationContextResolver>();
        var xy = new XyChartWidget
        {
            XAxis = template.XAxis == null ? null : axisResolver.Resolve(template.XAxis, context).Select(a => Axis(template.XAxis, a, null)).FirstOrDefault()
        };
        foreach (var yAxisTemplate in template.YAxes)
        {
            foreach (var axis in axisResolver.Resolve(yAxisTemplate, context))
            {
                // The colour index is the number of Y axes already added, so it keeps counting
                // across Y axis templates.
                xy.YAxes.Add(Axis(yAxisTemplate, axis, context.GetService<IXyChartAxisColorResolver>().Resolve(yAxisTemplate, axis, xy.YAxes.Count)));
            }
        }

        return xy;
    }

    private static XyChartAxis Axis(XyChartAxisTemplateBase template, XyChartAxisGenerationContext context, string color) =>
        new() { Label = Text(template.Label, context), Color = color, DataSource = DataSource(template.DataSource, context) };

    /// <summary>The data source resolver is the one registered under the reference template's type name.</summary>
    private static ScalarTimeSeriesDataSource DataSource(DataSourceReferenceTemplate template, WidgetDataSourceGenerationContextBase context) =>
        template == null ? null : context.ServiceProvider.ResolveDashboardTemplateResolver<IWidgetDataSourceResolver>(template.GetType().Name).Resolve(context, template)?.DataSource;

    /// <summary>
    /// Placeholders in the text are resolved against the context's entity.
    /// </summary>
    private static string Text(string input, GenerationContextBase context) => context.GetService<IDashboardTemplatedStringResolver>().Resolve(input, context.Entity);

    private static T Copy<T>(GenerationContextBase context) where T : GenerationContextBase, new() =>
        new GenerationContextBuilder<T>().WithAttributes(context.Attributes).WithEntityInstance(context.Entity).WithServiceProvider(context.ServiceProvider).Build();
}
