// Stand-in for the missing platform: the dashboard model (dashboards, pages and widgets).
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Application.Dashboard.Widgets;

public class Widget
{
    public Guid Id { get; set; }

    public string Name { get; set; }

    [JsonExtensionData]
    public Dictionary<string, JsonElement> ExtensionData { get; set; }
}

public class Page
{
    public string Name { get; set; }

    public List<Widget> Widgets { get; set; } = [];

    [JsonExtensionData]
    public Dictionary<string, JsonElement> ExtensionData { get; set; }
}

public class AquavizDashboardInfo : IAquavizDashboardInfo
{
    public Guid DashboardId { get; set; }

    public string Name { get; set; }

    public Guid HierarchyNodeId { get; set; }

    public bool IsReadOnly { get; set; }
}

public class AquavizDashboard : IAquavizDashboardInfo
{
    public Guid DashboardId { get; set; }

    public string Name { get; set; }

    public Guid HierarchyNodeId { get; set; }

    public bool IsReadOnly { get; set; }

    public bool IsLocked { get; set; }

    public string Error { get; set; }

    public Dictionary<string, string> Attributes { get; set; } = [];

    public IEnumerable<string> Tags { get; set; } = [];

    public List<Page> Pages { get; set; } = [];

    [JsonExtensionData]
    public Dictionary<string, JsonElement> ExtensionData { get; set; }
}

public class DashboardBuilder
{
    private Guid hierarchyNodeId;

    public static DashboardBuilder Dashboard => new();

    public DashboardBuilder WithHierarchyNodeId(Guid id)
    {
        hierarchyNodeId = id;
        return this;
    }

    public AquavizDashboard BuildError(string message) => new() { HierarchyNodeId = hierarchyNodeId, Error = message };
}
