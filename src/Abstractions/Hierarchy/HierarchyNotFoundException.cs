namespace Lordetro.Em2s.Application.Web.API.Abstractions.Hierarchy;

/// <summary>
/// Thrown when a request names a hierarchy that does not exist.
/// </summary>
public class HierarchyNotFoundException : Exception
{
    public HierarchyNotFoundException(string message) : base(message)
    {
    }
}
