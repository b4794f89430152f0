/*
 * Picks the dashboard generator registered under the command's GeneratorKey. When resolution
 * yields a DashboardGeneratorNotFoundGenerator, the factory logs an error with the key and still
 * returns that generator instead of throwing, so callers must be ready to receive it.
 */
using Microsoft.Extensions.Logging;
using Lordetro.Em2s.Application.Dashboard.Generator;
using Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Code;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator;

internal class DefaultDashboardGeneratorFactory : IDashboardGeneratorFactory
{
    private readonly IServiceProvider serviceProvider;
    private readonly ILogger<DefaultDashboardGeneratorFactory> logger;

    public DefaultDashboardGeneratorFactory(IServiceProvider serviceProvider, ILogger<DefaultDashboardGeneratorFactory> logger)
    {
        this.serviceProvider = serviceProvider;
        this.logger = logger;
    }

    public IDashboardGenerator Create(GenerateDashboardCommand command)
    {
        var generator = this.serviceProvider.ResolveDashboardGenerator(command.GeneratorKey);

        if (generator is DashboardGeneratorNotFoundGenerator)
        {
            var errorMessage = "No dashboard generator found with key " + command.GeneratorKey;
            logger.LogError(errorMessage);
        }
        
        return generator;
    }
}
