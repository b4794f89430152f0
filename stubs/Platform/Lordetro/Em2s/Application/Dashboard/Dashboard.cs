// Stand-in for the missing platform: the dashboard module's read-only contracts, errors and resources.
namespace Lordetro.Em2s.Application.Dashboard;

public interface IAquavizDashboardInfo
{
    Guid DashboardId { get; }

    string Name { get; }

    Guid HierarchyNodeId { get; }

    bool IsReadOnly { get; set; }
}

public interface IDashboardReadOnlyHandler
{
    Task<bool> IsReadOnlyAsync(IAquavizDashboardInfo dashboard, CancellationToken cancellationToken = default);
}

public class DashboardBuilderException : Exception
{
    public DashboardBuilderException(string message) : base(message)
    {
    }

    public DashboardBuilderException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

public static class DashboardResources
{
    public static string DashboardCodeNotFound => "No dashboard generator is registered under the key '{0}'.";

    public static string DashboardTemplateNotFoundOrNotWellFormatted => "No well-formed dashboard template matches the attributes {0}.";

    public static string DashboardRepeatEntityLevelNotSupported => "The repeat entity level '{0}' is not supported.";

    public static string EntityTypeNameNotFoundInRepeatConfiguration => "The repeat configuration has no entity type name.";

    public static string EntityLevelNotFoundInRepeatConfiguration => "The repeat configuration has no entity level.";

    public static string MissingTimeSeriesAttribute => "The data source reference has no TimeSeries attribute.";
}
