using Lordetro.Em2s.Application.DataSources;
using Lordetro.Em2s.Application.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

/// <summary>
/// Chooses the edit handler of a data source: the one registered for its type (or a type it
/// derives from), else the default one.
/// </summary>
public class ScalarDataSourceDataEditHandlerProvider
{
    private readonly IServiceProvider serviceProvider;
    private readonly IEnumerable<ScalarDataSourceDataEditHandlerRegistration> registrations;

    public ScalarDataSourceDataEditHandlerProvider(IServiceProvider serviceProvider, IEnumerable<ScalarDataSourceDataEditHandlerRegistration> registrations)
    {
        this.serviceProvider = serviceProvider;
        this.registrations = registrations;
    }

    public IScalarDataSourceDataEditHandler GetDataEditHandler(ScalarDataSource dataSource)
    {
        var registration = registrations.FirstOrDefault(r => r.DataSourceType.IsInstanceOfType(dataSource));
        return registration == null
            ? serviceProvider.GetRequiredService<DefaultScalarDataSourceDataEditHandler>()
            : (IScalarDataSourceDataEditHandler)serviceProvider.GetRequiredService(registration.HandlerType);
    }
}
