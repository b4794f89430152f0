// Stand-in for the missing platform: the infrastructure feature (OpenAPI documents) that modules configure.
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.OpenApi;

namespace Lordetro.Em2s.Application.Infrastructure;

public class InfrastructureOptions
{
    private readonly Features features;

    public InfrastructureOptions(Features features) => this.features = features;

    public InfrastructureOptions ConfigureOpenApi(Action<OpenApiOptions> configure)
    {
        configure(new OpenApiOptions(features.Services));
        return this;
    }
}

public static class InfrastructureFeatureExtensions
{
    public static Features Infrastructure(this Features features, Action<InfrastructureOptions> configure)
    {
        configure(new InfrastructureOptions(features));
        return features;
    }
}
