using FendaVia.Em2s;
using Lordetro.Em2s.Application.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.Abstractions.Hierarchy;

/// <summary>
/// A hierarchy node as the client receives it, with the tags and attributes that the filters of
/// its hierarchy gave it.
/// </summary>
public class HierarchyNodeModel
{
    public Guid Id { get; init; }

    public string Name { get; init; }

    public string Type { get; init; }

    public string IconCssClass { get; init; }

    public bool HasChildren { get; init; }

    public List<string> Tags { get; } = [];

    public ObjectAttributes Attributes { get; } = new();

    public HierarchyNodeDataSourceModel DataSource { get; init; }

    public List<HierarchyNodeModel> Children { get; private set; }

    public void AddChild(HierarchyNodeModel child) => (Children ??= []).Add(child);
}

/// <summary>
/// The data source that reads the time series of a node.
/// </summary>
public class HierarchyNodeDataSourceModel
{
    public ScalarTimeSeriesDataSource Source { get; init; }

    public List<string> Tags { get; } = [];

    public ObjectAttributes Attributes { get; } = new();
}
