// Stand-in for the missing platform: registers the platform's services, loaded from the seed data file.
using FendaVia.Em2s.Hierarchies;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Entities.Templating;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Bus;
using Lordetro.Em2s.Configuration.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

public static class PlatformServiceCollectionExtensions
{
    public const string SeedFileKey = "Platform:SeedFile";

    /// <summary>The platform's services, on the data of the seed file named by <see cref="SeedFileKey"/>.</summary>
    public static IServiceCollection AddPlatformStandIn(this IServiceCollection services, IConfiguration configuration)
    {
        var seed = SeedData.Load(Path.GetFullPath(configuration[SeedFileKey] ?? "seed.json", AppContext.BaseDirectory));
        var entityStore = new EntityStore(seed);

        services.AddHttpContextAccessor();
        services.AddSingleton(seed);
        services.AddSingleton(entityStore);
        services.AddSingleton<IEntityStore>(entityStore);
        services.AddSingleton(new UserStore(seed));
        services.AddSingleton<ITimeService, TimeService>();
        services.AddSingleton<IModuleService, ModuleService>();
        services.AddSingleton<ILicenseInfoProvider, LicenseInfoProvider>();
        services.AddSingleton<IRootServiceProvider, RootServiceProvider>();
        services.AddSingleton<IInternalEventBus, InternalEventBus>();

        services.AddSingleton<HierarchyService>();
        services.AddSingleton<IHierarchyService>(sp => sp.GetRequiredService<HierarchyService>());
        services.AddSingleton<IModelMetadata, ModelMetadata>();
        services.AddSingleton<IEntitiesIconCssClassContainer, EntitiesIconCssClassContainer>();
        services.AddSingleton<IEntityTemplateMetadataProvider, EntityTemplateMetadataProvider>();
        services.AddSingleton<DataSourceContextFactory>();

        services.AddSingleton<UserAuthorizationInfoProvider>();
        services.AddSingleton<IUserAuthorizationInfoProvider>(sp => sp.GetRequiredService<UserAuthorizationInfoProvider>());
        services.AddSingleton<IAuthorizationProvider, AuthorizationProvider>();
        services.AddSingleton<IAuthorizationChecker, AuthorizationChecker>();

        services.AddTimeSeriesStandIn();
        services.AddComputeStandIn();
        services.AddSchedulerStandIn();
        services.AddAuditStandIn();
        services.AddEntityCommentStandIn();
        services.AddAcquisitionStandIn();
        services.AddUserManagementStandIn();
        services.AddSearchStandIn();
        return services;
    }
}
