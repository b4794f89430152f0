/*
 * Holds the setup steps that module initialization calls. AddHierarchy registers the hierarchy
 * controller service, node translators and a filter factory, then binds translators and filters to
 * specific hierarchy definitions. The two time series methods register a default service with
 * TryAdd and then wrap it with an audit-log decorator. ConfigureWebAppSettings layers JSON files
 * under the runtime configuration and binds WebAppSettings. It rebinds each menu item's target as
 * the concrete class named by its Type key, then registers the result as a fixed options instance.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Abstractions.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Configuration;
using Lordetro.Em2s.Application.Web.API.Dashboard;
using Lordetro.Em2s.Application.Web.API.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Menu;
using Lordetro.Em2s.Application.Web.API.Tasks;
using Lordetro.Em2s.Application.Web.API.UserManagement;
using System.Text.Json;

namespace Lordetro.Em2s.Application.Web.API;

internal static class WebApiModuleSetupExtensions
{
    public static RuntimeInitializationContext AddHierarchy(this RuntimeInitializationContext context)
    {
        context.Services.AddTransient<IHierarchyControllerService, HierarchyControllerService>();
        context.Services.AddTransient<HierarchyNodeViewTranslator>();
        context.Services.AddTransient<DefaultHierarchyNodeTranslator>();

        context.Services.AddTransient<HierarchyNodeFiltersFactory>();
        // TryAddSingleton keeps any IHierarchyViewFactory registered earlier.
        context.Services.TryAddSingleton<IHierarchyViewFactory, NamedHierarchyViewFactory>();
        context.Services.AddVersioned<VersionedHierarchyNodeFilters>();

        // The workspace hierarchy gets one translator and three filters, while the navigation and
        // user management hierarchies get one filter each.
        context.Features.Hierarchy(options => options
            .RegisterHierarchyNodeTranslator<WorkspaceEntityHierarchyNode, WorkspaceEntityHierarchyNodeTranslator>(DefaultHierarchyDefinitions.WorkspaceHierarchy)
            .RegisterHierarchyNodeFilter<Dat.DataAdministrationWorkspaceHierarchyNodeFilter>(DefaultHierarchyDefinitions.WorkspaceHierarchy)
            .RegisterHierarchyNodeFilter<TimeSeries.WorkspaceTimeSeriesNodePermissionEnricher>(DefaultHierarchyDefinitions.WorkspaceHierarchy)
            .RegisterHierarchyNodeFilter<StatelessWorkspaceHierarchyNodeFilter>(DefaultHierarchyDefinitions.WorkspaceHierarchy)
            .RegisterHierarchyNodeFilter<NavigationNodePermissionEnricher>(DefaultHierarchyDefinitions.NavigationHierarchy)
            .RegisterHierarchyNodeFilter<UserManagementNodePermissionEnricher>(DefaultHierarchyDefinitions.UserManagementHierarchy));
        context.Services.AddTransient<Lordetro.Em2s.Application.UserManagement.IProfileManagementService, Lordetro.Em2s.Application.UserManagement.ProfileManagementService>();

        return context;
    }

    public static IServiceCollection AddTimeSeriesDataAdministration(this IServiceCollection services)
    {
        services.TryAddTransient<Dat.ITimeSeriesDataAdministrationService, Dat.TimeSeriesDataAdministrationService>();
        // Decorate wraps whichever implementation is registered at this point, so it must follow
        // the TryAddTransient call.
        services.Decorate<Dat.ITimeSeriesDataAdministrationService, Dat.TimeSeriesDataAdministrationServiceAuditLogDecorator>();

        return services;
    }

    public static IServiceCollection AddTimeSeriesDataEdition(this IServiceCollection services)
    {
        services.TryAddTransient<TimeSeries.IDataEditService, TimeSeries.DataEditService>();
        // The audit-log decorator wraps the data edit service in the same way as the
        // administration service.
        services.Decorate<TimeSeries.IDataEditService, TimeSeries.DataEditServiceAuditlogDecorator>();
        services.AddTransient<TimeSeries.ScalarDataSourceDataEditHandlerProvider>();
        services.AddTransient<TimeSeries.DefaultScalarDataSourceDataEditHandler>();

        return services;
    }

    public static void ConfigureWebAppSettings(this RuntimeInitializationContext context)
    {
        // Later sources override earlier ones. The base file comes first, then the environment
        // file (for example "webappSettings.Development.json" when ASPNETCORE_ENVIRONMENT is
        // Development, or "webappSettings.Production.json" when it is unset), then the runtime
        // configuration.
        var configurationRoot = new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory)
                                                          .AddJsonFile("webappSettings.json", optional: true, reloadOnChange: true)
                                                          .AddJsonFile($"webappSettings.{Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? "Production"}.json", optional: true)
                                                          .AddConfiguration(context.Configuration)
                                                          .Build();

        // A missing WebAppSettings section yields a default instance rather than null.
        var webappSettings = configurationRoot.GetSection(nameof(WebAppSettings))
                                              .Get<WebAppSettings>() ?? new WebAppSettings();
        // The loop index matches the configuration array index, so item 0 is read from
        // "WebAppSettings:MenuItems:0".
        for (int i = 0; i < webappSettings.MenuItems.Count; i++)
        {
            string menuItemPath = $"{nameof(WebAppSettings)}:MenuItems:{i}";
            MenuItemModel menuItem = webappSettings.MenuItems[i];
            // The Type key selects the concrete target class; a missing key gives the enum's
            // default value.
            var menuTargetType = configurationRoot.GetValue<MenuItemTargetType>($"{menuItemPath}:{nameof(MenuItemModel.MenuTarget)}:Type");

            // For example, Type "Iframe" creates an IframeMenuItemTarget; any unlisted value
            // throws.
            MenuItemTargetBase menuTarget = menuTargetType switch
            {
                MenuItemTargetType.ExternalUrl => new ExternalUrlMenuItemTarget(),
                MenuItemTargetType.TemplatedDashboard => new TemplatedDashboardMenuItemTarget(),
                MenuItemTargetType.Group => new GroupMenuItemTarget(),
                MenuItemTargetType.Iframe => new IframeMenuItemTarget(),
                MenuItemTargetType.RouterLink => new RouterLinkMenuItemTarget(),
                _ => throw new InvalidOperationException($"Unknown feature type {menuTargetType}"),
            };
            // Binding onto the concrete instance fills properties that only the subclass declares.
            configurationRoot.GetSection($"{menuItemPath}:{nameof(MenuItemModel.MenuTarget)}").Bind(menuTarget);
            menuItem.MenuTarget = menuTarget;
        }

        // Options.Create wraps this one instance, so a reload of the base file does not change the
        // value that consumers of IOptions<WebAppSettings> receive.
        context.Services.AddSingleton(Options.Create(webappSettings));
    }
}
