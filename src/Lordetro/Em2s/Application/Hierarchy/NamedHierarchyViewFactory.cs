/*
 * Picks a hierarchy view by name. It looks for the first registration whose name matches
 * case-insensitively and resolves its type from the service provider; an unknown or null name
 * falls back to the private FullHierarchyView.
 */
using FendaVia.Em2s.Hierarchies;

namespace Lordetro.Em2s.Application.Hierarchy;

/// <summary>
/// Creates the view registered under the requested name with <see cref="HierarchyViewExtensions.RegisterNamedHierarchyView{THierarchyView}"/>,
/// else a view that shows every node.
/// </summary>
public class NamedHierarchyViewFactory : IHierarchyViewFactory
{
    private readonly IServiceProvider serviceProvider;
    private readonly IEnumerable<NamedHierarchyViewRegistration> registrations;

    public NamedHierarchyViewFactory(IServiceProvider serviceProvider, IEnumerable<NamedHierarchyViewRegistration> registrations)
    {
        this.serviceProvider = serviceProvider;
        this.registrations = registrations;
    }

    public IHierarchyView Create(HierarchyViewCreateOptions options)
    {
        var registration = registrations.FirstOrDefault(r => string.Equals(r.Name, options.ViewName, StringComparison.OrdinalIgnoreCase));
        // A registered type missing from the container throws from GetRequiredService.
        return registration == null ? new FullHierarchyView() : (IHierarchyView)serviceProvider.GetRequiredService(registration.HierarchyViewType);
    }

    /// <summary>
    /// Has no members, so it relies only on the defaults of IHierarchyView.
    /// </summary>
    private sealed class FullHierarchyView : IHierarchyView
    {
    }
}
