/*
 * Lays out widgets on a dashboard grid by giving each widget a new generation context with a size
 * and a position. Enrich picks the layout from the options type. Row options pack widgets left to
 * right and wrap into row bands, column options stack widgets down one fixed column, and any other
 * options give an empty list. In both layouts, a widget that the consistency resolver rejects is
 * dropped and takes no space.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers
{
    internal class DefaultWidgetGenerationContextEnricher : IWidgetGenerationContextEnricher
    {
        /// <summary>
        /// Consulted once per widget, before any size or position is assigned.
        /// </summary>
        private readonly IWidgetDataSourcesConsistencyResolver widgetDataSourcesConsistencyResolver;

        public DefaultWidgetGenerationContextEnricher(IWidgetDataSourcesConsistencyResolver widgetDataSourcesConsistencyResolver)
        {
            this.widgetDataSourcesConsistencyResolver = widgetDataSourcesConsistencyResolver;
        }

        /// <summary>
        /// Enriches the specified widget template with contexts.
        /// </summary>
        /// <param name="widgetTemplatesWithContexts">The widget templates with contexts.</param>
        /// <param name="options">The options.</param>
        /// <returns></returns>
        public IList<(WidgetGenerationContext context, WidgetTemplateBase template)> Enrich(IEnumerable<(WidgetGenerationContext context, WidgetTemplateBase template)> widgetTemplatesWithContexts, WidgetGenerationContextEnricherOptionsBase options)
        {
            // The patterns test the runtime type, so subclasses of either options type take that
            // branch, and null options fall to the empty list.
            return options switch
            {
                WidgetColumnGenerationContextEnricherOptions widgetColumnGenerationContextEnricherOptions => EnrichWidgetContextInColumnLayout(widgetTemplatesWithContexts, widgetColumnGenerationContextEnricherOptions),
                WidgetRowGenerationContextEnricherOptions widgetRowGenerationContextEnricherOptions =>  EnrichWidgetContextInRowLayout(widgetTemplatesWithContexts, widgetRowGenerationContextEnricherOptions),
                _ => new List<(WidgetGenerationContext, WidgetTemplateBase)>()
            };
        }

        /// <summary>
        /// Enriches the widget context in row layout.
        /// </summary>
        /// <param name="widgetTemplatesWithContexts">The widget templates with contexts.</param>
        /// <param name="widgetRowGenerationContextEnricherOptions">The widget row generation context enricher options.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException"></exception>
        private IList<(WidgetGenerationContext context, WidgetTemplateBase template)> EnrichWidgetContextInRowLayout(
            IEnumerable<(WidgetGenerationContext context, WidgetTemplateBase template)> widgetTemplatesWithContexts,
            WidgetRowGenerationContextEnricherOptions widgetRowGenerationContextEnricherOptions)
        {
            var result = new List<(WidgetGenerationContext context, WidgetTemplateBase template)>();
            // Each call starts at column 0, while the first row comes from the options' RowIndex,
            // so the caller sets where the first band sits.
            var columnIndex = 0;
            var rowIndex = widgetRowGenerationContextEnricherOptions.RowIndex;

            foreach (var (context, template) in widgetTemplatesWithContexts)
            {
                if (!widgetDataSourcesConsistencyResolver.IsConsistent(context, template))
                    continue;

                // A new context is built instead of changing the incoming one; it carries over the
                // attributes, entity and service provider, then gets the size and position set
                // below.
                var enrichedContext = new GenerationContextBuilder<WidgetGenerationContext>()
                    .WithAttributes(context.Attributes)
                    .WithEntityInstance(context.Entity)
                    .WithServiceProvider(context.ServiceProvider)
                    .Build();

                var widgetWidth = template.Width;
                // The options derive the height from the template height, while the width comes
                // straight from the template.
                var widgetHeight = widgetRowGenerationContextEnricherOptions.GetWidgetHeight(template.Height);

                // A widget wider than the grid could not fit even at column 0, so the whole layout
                // fails instead of placing it past the edge.
                if (widgetWidth > widgetRowGenerationContextEnricherOptions.ColumnCount)
                {
                    throw new ArgumentException($"The width {widgetWidth} of the widget {template.Name} is exceeding the column count {widgetRowGenerationContextEnricherOptions.ColumnCount}.");
                }

                // Wrap example: ColumnCount 12, widths 6, 4 and 4, RowIndex 0 and RowSpan 3. The
                // first two land at columns 0 and 6 of row 0; the third would need 10 + 4 > 12, so
                // it moves to column 0 of row 3.
                if (columnIndex + widgetWidth > widgetRowGenerationContextEnricherOptions.ColumnCount)
                {
                    columnIndex = 0;
                    // Rows advance by the fixed RowSpan from the options, not by the heights of
                    // the widgets already placed.
                    rowIndex += widgetRowGenerationContextEnricherOptions.RowSpan;
                }

                enrichedContext.SetSize(widgetWidth, widgetHeight);
                enrichedContext.SetPosition(rowIndex, columnIndex);
                columnIndex += widgetWidth;

                result.Add((enrichedContext, template));
            }

            return result;
        }

        /// <summary>
        /// Enriches the widget context in column layout.
        /// </summary>
        /// <param name="widgetTemplatesWithContexts">The widget templates with contexts.</param>
        /// <param name="widgetColumnGenerationContextEnricherOptions">The widget column generation context enricher options.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        private IList<(WidgetGenerationContext context, WidgetTemplateBase template)> EnrichWidgetContextInColumnLayout(
            IEnumerable<(WidgetGenerationContext context, WidgetTemplateBase template)> widgetTemplatesWithContexts, 
            WidgetColumnGenerationContextEnricherOptions widgetColumnGenerationContextEnricherOptions)
        {
            var result = new List<(WidgetGenerationContext context, WidgetTemplateBase template)>();

            // The options are checked before the loop, so invalid column settings fail even when
            // no widgets are given.
            if (!widgetColumnGenerationContextEnricherOptions.IsWithValidOptions())
            {
                throw new ArgumentException($"Dashboard column count must not exceed {widgetColumnGenerationContextEnricherOptions.ColumnCount}. Please review your dashboard template in such a way widgets do not exceed the limit of the specified dashboard container.");
            }

            // Rows start at 0, and each widget's row is the sum of the heights of the widgets
            // placed above it.
            var rowIndex = 0;

            foreach (var (context, template) in widgetTemplatesWithContexts)
            {
                if (!widgetDataSourcesConsistencyResolver.IsConsistent(context, template))
                    continue;

                // Same new-context construction as in the row layout.
                var enrichedContext = new GenerationContextBuilder<WidgetGenerationContext>()
                    .WithAttributes(context.Attributes)
                    .WithEntityInstance(context.Entity)
                    .WithServiceProvider(context.ServiceProvider)
                    .Build();

                // If the width is not define by the template configuration we use the max width available for the 
                // widget.
                enrichedContext.SetSize(
                    widgetColumnGenerationContextEnricherOptions.GetWidgetWidth(template.Width),
                    template.Height);

                enrichedContext.SetPosition(rowIndex, widgetColumnGenerationContextEnricherOptions.ColumnIndex);
                // Example: heights 4, 2 and 3 with ColumnIndex 6 are placed at rows 0, 4 and 6,
                // all in column 6.
                rowIndex += template.Height;

                result.Add((enrichedContext, template));
            }

            return result;
        }
    }
}
