/*
 * Registers the dashboard services on the runtime's service collection and picks a dashboard
 * generator by key when one is needed. RegisterDashboard adds the core pieces: SignalR, the HTTP
 * context accessor, read-only evaluation, the repository, the dashboard service with its logging
 * decorator, the generator factory and the templated string resolver.
 * RegisterDashboardGeneratorFromYamlTemplates adds the template-based generator under a string
 * key, then the resolvers and enrichers it uses, the YAML template types and any template folders
 * named in configuration. ResolveDashboardGenerator later matches a requested key against the
 * registered generator entries and returns the service built for that entry.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.Dashboard;
using Lordetro.Em2s.Application.Dashboard.Generator;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.PieChart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Resolvers.XyChart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Chart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.Gauge;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.PieChart;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.RichText;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.XyChart;
using Lordetro.Em2s.Application.Web.API.Dashboard.Generator;
using Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Code;
using Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers;
using Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.Chart;
using Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.PieChart;
using Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers.XyChart;

namespace Lordetro.Em2s.Application.Web.API.Dashboard;

[ExcludeFromCodeCoverage]
internal static class DashboardServiceCollectionExtensions
{
    /// <summary>
    /// Returns the same context it was given, so a caller can chain further registrations after it.
    /// </summary>
    internal static RuntimeInitializationContext RegisterDashboard(this RuntimeInitializationContext context)
    {
        context.Services.AddSignalR();
        context.Services.AddHttpContextAccessor();

        // The handler is registered under its concrete type only, so consumers must ask for
        // DefaultDashboardReadOnlyHandler itself rather than an interface.
        context.Services.AddScoped<DefaultDashboardReadOnlyHandler>();
        context.Services.AddScoped<IDashboardReadOnlyEvaluator, DashboardReadOnlyEvaluator>();

        // As a singleton, one repository instance is shared by every scope and request, while the
        // scoped service below gets a fresh instance per scope that works against that shared
        // repository.
        context.Services.AddSingleton<IDashboardRepository, InMemoryDashboardRepository>();
        context.Services.AddScoped<IDashboardService, DashboardService>();
        // Decorate wraps the IDashboardService registration made on the line above, so it has to
        // stay after that line; consumers then receive DashboardServiceLoggerDecorator wrapping
        // DashboardService.
        context.Services.Decorate<IDashboardService, DashboardServiceLoggerDecorator>();
        context.Services.AddTransient<IDashboardGeneratorFactory, DefaultDashboardGeneratorFactory>();
        context.Services.AddSingleton<IDashboardTemplatedStringResolver, DashboardTemplatedStringResolver>();

        return context;
    }

    /// <summary>
    /// Unlike RegisterDashboard this returns nothing, so it cannot sit in the middle of a
    /// registration chain.
    /// </summary>
    internal static void RegisterDashboardGeneratorFromYamlTemplates(this RuntimeInitializationContext context)
    {
        context.Features.Dashboard(options =>
        {
            // This key is the string that ResolveDashboardGenerator compares, ignoring case, when
            // a generator is requested.
            options.RegisterDashboardGenerator<DashboardGeneratorFromTemplate>("em2s.dashboard.template.generator");
        });

        // A single instance built here is registered, so every consumer shares this exact object
        // instead of one built by the container.
        context.Services.AddSingleton(new DashboardTemplateResolversRegistration());
        context.Services.AddTransient<IDashboardTemplateProviderFactory, DefaultDashboardTemplateProviderFactory>();

        // The provider is a singleton while its factory is transient, so every factory instance
        // hands out the same provider.
        context.Services.AddSingleton<IDashboardTemplateProvider, Generator.Template.Yaml.YamlDashboardTemplateProvider>();
        
        // These resolvers and enrichers are transient: each resolution builds a new instance and
        // none keeps state across requests.
        context.Services.AddTransient<IDashboardResolver, DefaultDashboardResolver>();
        context.Services.AddTransient<IRepeatableContextResolver, DefaultRepeatableContextResolver>();
        context.Services.AddTransient<IWidgetDataSourcesConsistencyResolver, DefaultWidgetDataSourcesConsistencyResolver>();
        context.Services.AddTransient<IWidgetGroupResolver, DefaultWidgetGroupResolver>();
        context.Services.AddTransient<IWidgetResolver, DefaultWidgetResolver>();
        context.Services.AddTransient<IChartGroupsGenerationContextResolver, DefaultChartGroupsGenerationContextResolver>();
        context.Services.AddTransient<IChartPeriodResolver, DefaultChartPeriodResolver>();
        context.Services.AddTransient<IChartPlotBandGenerationContextEnricher, DefaultChartPlotBandGenerationContextEnricher>();
        context.Services.AddTransient<IChartPlotBandResolver, DefaultChartPlotBandResolver>();
        context.Services.AddTransient<IChartPlotBandsGenerationContextResolver, DefaultChartPlotBandsGenerationContextResolver>();
        context.Services.AddTransient<IChartPlotLineGenerationContextEnricher, DefaultChartPlotLineGenerationContextEnricher>();
        context.Services.AddTransient<IChartPlotLineResolver, DefaultChartPlotLineResolver>();
        context.Services.AddTransient<IChartPlotLinesGenerationContextResolver, DefaultChartPlotLinesGenerationContextResolver>();
        context.Services.AddTransient<IChartSeriesGenerationContextEnricher, DefaultChartSeriesGenerationContextEnricher>();
        context.Services.AddTransient<IChartSeriesGenerationContextResolver, DefaultChartSeriesGenerationContextResolver>();
        context.Services.AddTransient<IWidgetGenerationContextEnricher, DefaultWidgetGenerationContextEnricher>();
        context.Services.AddTransient<IXyChartAxisGenerationContextResolver, DefaultXyChartAxisGenerationContextResolver>();
        context.Services.AddTransient<IXyChartAxisColorResolver, DefaultXyChartAxisColorResolver>();
        context.Services.AddTransient<IPieChartSeriesGenerationContextResolver, DefaultPieChartSeriesGenerationContextResolver>();
        context.Services.AddTransient<IPieChartSeriesGenerationContextEnricher, DefaultPieChartSeriesGenerationContextEnricher>();

        context.Features.Dashboard(options =>
        {
            // Only this resolver is registered with a name argument; the others below use the
            // overload without one.
            options.RegisterDashboardTemplateResolver<IWidgetDataSourceResolver, DefaultWidgetDataSourceResolver>("DataSourceReferenceTemplate");
            options.RegisterDashboardTemplateResolver<IWidgetTimeSeriesResolver, DefaultWidgetTimeSeriesResolver>();
            options.RegisterDashboardTemplateResolver<IRepeatContextLevelResolver, DefaultRepeatContextLevelResolver>();
            options.RegisterDashboardTemplateResolver<IChartSeriesColorResolver, DefaultChartSeriesColorResolver>();
            options.RegisterDashboardTemplateResolver<IChartPlotBandColorResolver, DefaultChartPlotBandColorResolver>();
            options.RegisterDashboardTemplateResolver<IPieChartSeriesColorResolver, DefaultPieChartSeriesColorResolver>();
            options.RegisterDashboardTemplateResolver<IChartPlotLineColorResolver, DefaultChartPlotLineColorResolver>();
        });

        context.Features.Dashboard(options =>
        {
            options.ConfigureDashboardTemplate(opt =>
            {
                // Each call returns the options object, so the calls chain; a new template class
                // must be added to this list to be registered with the template options.
                opt
                    .RegisterYamlTemplateType<ColumnLayoutPageTemplate>()
                    .RegisterYamlTemplateType<FitGridOptionsTemplate>()
                    .RegisterYamlTemplateType<FixedGridOptionsTemplate>()
                    .RegisterYamlTemplateType<UserCustomGridOptionsTemplate>()
                    .RegisterYamlTemplateType<FixedLayoutPageTemplate>()
                    .RegisterYamlTemplateType<RowLayoutPageTemplate>()
                    .RegisterYamlTemplateType<ChartWidgetTemplate>()
                    .RegisterYamlTemplateType<PlotLineBandNumericPosition>()
                    .RegisterYamlTemplateType<PlotLineBandTimeSeriesPosition>()
                    .RegisterYamlTemplateType<RichTextWidgetTemplate>()
                    .RegisterYamlTemplateType<PieChartWidgetTemplate>()
                    .RegisterYamlTemplateType<GaugeWidgetTemplate>()
                    .RegisterYamlTemplateType<XyChartWidgetTemplate>();

                // If the configuration section is missing or does not bind, Get returns null and
                // the fallback turns it into an empty array, so the length check below never sees
                // null; for example, two configured folder paths give an array of length 2.
                string[] dashboardTemplatePhysicalFolderPaths = opt.Context.Configuration
                    .GetSection("WebappSettings:Dashboard:YamlTemplateFilesPaths").Get<string[]>() ?? Array.Empty<string>();
                // With no configured paths the physical-file registration is skipped entirely.
                if (dashboardTemplatePhysicalFolderPaths.Length > 0)
                    opt.RegisterDashboardTemplatePhysicalFiles(dashboardTemplatePhysicalFolderPaths);
            });
        });
    }

    /// <summary>
    /// Used when a caller holds only a generator key; the key is matched against every
    /// DashboardGeneratorRegistration in the container.
    /// </summary>
    internal static IDashboardGenerator ResolveDashboardGenerator(this IServiceProvider serviceProvider, string dashboardGeneratorKey)
    {
        // SingleOrDefault throws if two registrations match: for example, keys "Gen" and "gen"
        // both match a request for "GEN" under the case-insensitive comparison.
        DashboardGeneratorRegistration? dashboardGeneratorRegistration = serviceProvider
            .GetServices<DashboardGeneratorRegistration>()
            .SingleOrDefault(r => string.Equals(r.GeneratorKey, dashboardGeneratorKey, StringComparison.OrdinalIgnoreCase));

        // An unknown key does not throw; the caller gets a placeholder generator that carries the
        // requested key.
        if (dashboardGeneratorRegistration is null) return new DashboardGeneratorNotFoundGenerator(dashboardGeneratorKey);

        // The implementation type recorded in the registration is resolved from the container, and
        // GetRequiredService throws if that type was never registered as a service.
        return (serviceProvider.GetRequiredService(dashboardGeneratorRegistration.ImplementationType) as IDashboardGenerator)!;
    }
}
