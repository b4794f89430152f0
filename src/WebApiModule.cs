/*
 * Registers this assembly's services, runtime features, OpenAPI documents, SignalR hubs and
 * controllers with the EM2S runtime. OnInitialize runs a chain of registration calls against one
 * RuntimeInitializationContext, several of which are extension methods from
 * WebApiModuleSetupExtensions. OnMapEndpoints adds three hubs after the base endpoints.
 * OnConfigureMvc adds this assembly as an MVC application part.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Lordetro.Em2s.Application.AsposeLicense;
using Lordetro.Em2s.Application.Audit;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configurator;
using Lordetro.Em2s.Application.DataSources;
using Lordetro.Em2s.Application.Infrastructure;
using Lordetro.Em2s.Application.Map;
using Lordetro.Em2s.Application.Menu;
using Lordetro.Em2s.Application.OpenApi;
using Lordetro.Em2s.Application.Settings;
using Lordetro.Em2s.Application.Shell;
using Lordetro.Em2s.Application.UserSettings;
using Lordetro.Em2s.Application.Web.API.Dashboard;
using Lordetro.Em2s.Application.Web.API.Map;
using Lordetro.Em2s.Application.Web.API.MessageArea;
using Lordetro.Em2s.Application.Web.API.Search;
using Lordetro.Em2s.Application.Web.API.Tasks;
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application.Web.API;

/// <summary>
/// The Web API EM2S module.
/// </summary>
[ApplicationModule("WebApi")]
[ExcludeFromCodeCoverage]
public class WebApiModule : ModuleBase
{
    /// <summary>
    /// Initializes a module and configures the <paramref name="context"/> to declare the features it enables.
    /// </summary>
    /// <param name="context">The runtime initalization context.</param>
    protected override void OnInitialize(RuntimeInitializationContext context)
    {
        // The base initialization runs before this module adds its own registrations.
        base.OnInitialize(context);
        // The license is set here, before any of the registrations below are made.
        AsposeLicense.AsposeLicense.SetAsposeLicense();

        // Builds WebAppSettings from the webapp JSON files and registers them as options. An
        // unknown menu target type throws InvalidOperationException and stops initialization here.
        context.ConfigureWebAppSettings();

        // AddTimeSeriesDataEdition and AddTimeSeriesDataAdministration use TryAddTransient before
        // decorating. An implementation registered for those interfaces before this chain is kept
        // and wrapped by the audit-log decorator instead of being replaced.
        context.Services.AddApplicationSettingsService(context.Configuration)
                        .AddMenuService()
                        .AddTimeSeriesDataEdition()
                        .AddTransient<TimeSeries.ITimeSeriesService, TimeSeries.TimeSeriesService>()
                        .AddTransient<Audit.IAuditLogControllerService, Audit.AuditLogControllerService>()
                        .AddTransient<Audit.IAuthLogControllerService, Audit.AuthLogControllerService>()
                        .AddTransient<DataExporter.IExcelFileGeneratorFactory, DataExporter.ExcelFileGeneratorFactory>()
                        .AddTimeSeriesDataAdministration()
                        .AddIdentityService()
                        .AddUserSettings()
                        .AddWorkspace()
                        .AddEm2sSearch();

        context.RegisterDashboard();
        context.RegisterDashboardGeneratorFromYamlTemplates();

        // Registers two menu providers for the shell.
        context.Features.Shell(options => options.ConfigureMenus(menusOptions =>
        {
            menusOptions.RegisterMenuProvider<Menu.ApplicationMenuProvider>();
            menusOptions.RegisterMenuProvider<Menu.AdditionalMenuProvider>();

            // Menu order options are configured inside the same callback, after both providers are
            // registered.
            menusOptions.ConfigureMenuOrderOptions();
        }));

        // Registers the hierarchy controller services, translators and the per-hierarchy node
        // filters.
        context.AddHierarchy();

        // Adds nine OpenAPI documents, one per API group name, each scoped to this module's type
        // and given a display title.
        context.Features.Infrastructure(options => options.ConfigureOpenApi(openApiOptions => openApiOptions
            .AddScopedOpenApiDocument<WebApiModule>(ApiGroupNames.CommonV1, "EM2S Application (Common)")
            .AddScopedOpenApiDocument<WebApiModule>(ApiGroupNames.DashboardV1, "EM2S Application (Dashboard)")
            .AddScopedOpenApiDocument<WebApiModule>(ApiGroupNames.UserManagementV1, "EM2S Application (User Management)")
            .AddScopedOpenApiDocument<WebApiModule>(ApiGroupNames.TaskV1, "EM2S Application (Tasks)")
            .AddScopedOpenApiDocument<WebApiModule>(ApiGroupNames.WorkspaceV1, "EM2S Application (Workspace)")
            .AddScopedOpenApiDocument<WebApiModule>(ApiGroupNames.AuditV1, "EM2S Application (Audit)")
            .AddScopedOpenApiDocument<WebApiModule>(ApiGroupNames.MapV1, "EM2S Application (Map)")
            .AddScopedOpenApiDocument<WebApiModule>(ApiGroupNames.MessageAreaV1, "EM2S Application (Message Area)")
            .AddScopedOpenApiDocument<WebApiModule>(ApiGroupNames.AcquisitionV1, "EM2S Application (Acquisition)")));

        // The entity comment OpenAPI document is added only when the "EntityComment" feature is
        // enabled in configuration.
        context.Configuration.IfFeatureIsEnabled("EntityComment", () => context.Features.Infrastructure(options => options.ConfigureOpenApi(openApiOptions =>
            openApiOptions.AddScopedOpenApiDocument<WebApiModule>(ApiGroupNames.EntityCommentV1, "EM2S Application (Entity Comment)"))));

        // Attaches DataEntrySettings as a property of DataConnector in the configurator.
        context.Features.Configurator(options => options.RegisterAttachedProperty<FendaVia.Em2s.DataConnector, Lordetro.Em2s.Application.TimeSeries.DataEntrySettings>());

        // Registers three audit log types: two for time series actions and one for data
        // reacquisition and recomputation.
        context.Features.Audit(options => options
                                        .RegisterAuditLogType(TimeSeries.TimeSeriesAuditLogDefinitions.ManualDataSampleEntered)
                                        .RegisterAuditLogType(TimeSeries.TimeSeriesAuditLogDefinitions.DataValidationAction)
                                        .RegisterAuditLogType(Dat.DataAdministrationAuditLogDefinitions.DataReacquisitionAndRecomputationAction));

        context.RegisterMapManagers();
        // Each widget layer builder is paired with its configuration type: one for WMS layers and
        // one for marker layers.
        context.Features.Map(options => options.RegisterMapContentProvider<Map.Widget.MapWidgetContentProvider, Map.Widget.MapWidgetContentTypeSource>()
                                                .RegisterMapWidgetLayerBuilder<Map.Widget.MapWidgetWmsLayerBuilder, Lordetro.Em2s.Application.Dashboard.Widgets.Map.MapWidgetWmsLayerConfiguration>()
                                                .RegisterMapWidgetLayerBuilder<Map.Widget.MapWidgetMarkerLayerBuilder, Lordetro.Em2s.Application.Dashboard.Widgets.Map.MapWidgetMarkerLayerConfiguration>());

        // Adds the culture category to the user settings shown by the shell.
        context.Features.Shell(options => options.ConfigureUserSettings(userSettingsOptions => userSettingsOptions
            .RegisterUserSettingCategory(UserSettingsCategories.CultureUserSettingsCategories)));

        context.AddMessageAreaManagement();
        context.RegisterMessageAreaAuditLogTypes();

        // Scalar time series data sources get their own data edit handler through this
        // registration.
        context.Features.DataSources(options => options.RegisterScalarDataSourceDataEditHandler<Lordetro.Em2s.Application.TimeSeries.ScalarTimeSeriesDataSource, Lordetro.Em2s.Application.TimeSeries.ScalarTimeSeriesDataSourceDataEditHandler>());

        context.RegisterTasksHistory();
    }

    /// <summary>
    /// Configures an already created endpoint route builder.
    /// </summary>
    /// <param name="builder">The endpoint route builder.</param>
    protected override void OnMapEndpoints(Microsoft.AspNetCore.Routing.IEndpointRouteBuilder builder)
    {
        // The base endpoints are mapped first, then the SignalR hubs; clients connect to these
        // exact paths.
        base.OnMapEndpoints(builder);
        // Each hub gets a fixed path under "hubs/".
        builder.MapHub<EntityComment.EntityCommentHub>("hubs/em2s.entity-comment");
        builder.MapHub<Tasks.TaskHub>("hubs/em2s.task");
        builder.MapHub<Dashboard.Hub.DashboardHub>("hubs/em2s.dashboard");
    }

    ///<inheritdoc/>
    protected override void OnConfigureMvc(IMvcBuilder builder)
    {
        base.OnConfigureMvc(builder);
        // Adds this assembly as an application part so MVC discovers the controllers declared in
        // it.
        builder.AddApplicationPart(typeof(WebApiModule).Assembly);
    }
}
