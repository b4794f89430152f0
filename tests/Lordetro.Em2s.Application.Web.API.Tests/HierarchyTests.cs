/*
 * Checks the hierarchy endpoints end to end over HTTP against the shared test host and its fixed
 * plant tree. Most tests post criteria to getChildren through GetChildren, then search the
 * returned tree with Flatten and Node and compare names and tags as ordered arrays. Node order and
 * tag order therefore matter in every assertion. The remaining tests call the filter and
 * search-option routes directly.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Nodes;

namespace Lordetro.Em2s.Application.Web.API.Tests;

public class HierarchyTests : IClassFixture<TestHost>
{
    private const string Route = "api/em2s.platform/Hierarchy";
    private readonly TestHost host;

    public HierarchyTests(TestHost host) => this.host = host;

    /// <summary>
    /// Posts the criteria as the given user and throws on any non-success status, so tests that
    /// expect 400 or 404 call the client themselves instead.
    /// </summary>
    private async Task<JsonArray> GetChildren(string user, object criteria)
    {
        var response = await host.ClientFor(user).PostAsJsonAsync(Route + "/getChildren", criteria);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<JsonArray>();
    }

    /// <summary>
    /// Walks the tree depth first and puts each node before its descendants. A node with no
    /// "children" array adds only itself, so lazily loaded levels end the walk there.
    /// </summary>
    private static IEnumerable<JsonNode> Flatten(JsonArray nodes) => nodes.SelectMany(n => new[] { n }.Concat(n["children"] is JsonArray c ? Flatten(c) : []));

    /// <summary>
    /// Single throws if the id is absent or appears twice in the flattened tree, so a missing node
    /// fails the test at this point.
    /// </summary>
    private static JsonNode Node(JsonArray nodes, Guid id) => Flatten(nodes).Single(n => (Guid)n["id"] == id);

    /// <summary>
    /// Reads only the given level, without descending into "children".
    /// </summary>
    private static string[] Names(JsonArray nodes) => nodes.Select(n => (string)n["name"]).ToArray();

    private static string[] Tags(JsonNode node) => node["tags"].AsArray().Select(t => (string)t).ToArray();

    [Fact]
    public async Task Navigation_nodes_carry_the_tags_that_each_user_is_granted()
    {
        // Both calls use the Navigation hierarchy with no parent, so each returns the top-level
        // plants that the user may see.
        var supervisor = await GetChildren(TestHost.Supervisor, new { hierarchyName = "Navigation" });
        var viewer = await GetChildren(TestHost.Operator, new { hierarchyName = "Navigation" });

        Assert.Equal(["North Plant", "South Plant"], Names(supervisor));
        // The expected order is the order in which the server emits the tags, not a sorted order.
        Assert.Equal(["DashboardAccess", "DashboardEdition", "ManagePublicViews", "em2s.view.entity-comment", "em2s.manage.entity-comment"], Tags(Node(supervisor, TestHost.NorthPlant)));
        // The same plant carries different tags for each user: the supervisor has every tag on
        // North Plant and none on South Plant, and the operator has the reverse.
        Assert.Empty(Tags(Node(supervisor, TestHost.SouthPlant)));
        Assert.Empty(Tags(Node(viewer, TestHost.NorthPlant)));
        Assert.Equal(["DashboardAccess", "em2s.view.entity-comment"], Tags(Node(viewer, TestHost.SouthPlant)));
    }

    [Fact]
    public async Task Workspace_nodes_carry_the_display_unit_and_the_tags_of_the_unlicensed_filters()
    {
        // Asks for the children of Pump A, which are its two time series.
        var nodes = await GetChildren(TestHost.Supervisor, new { hierarchyName = "Workspace", parentNodeId = TestHost.PumpA });

        var flow = Node(nodes, TestHost.PumpAFlow);
        Assert.Equal(["Pump A Flow", "Pump A Pressure"], Names(nodes));
        Assert.Equal(["em2s.workspace.time-series.analytic-view", "em2s.workspace.entity-edition"], Tags(flow));
        // The unit symbol is nested under attributes.DisplayUnitInformation on the node itself.
        Assert.Equal("m3/h", (string)flow["attributes"]["DisplayUnitInformation"]["unitSymbol"]);
        // A series node points back to its own series: its dataSource.source.timeSeriesId equals
        // the node id.
        Assert.Equal(TestHost.PumpAFlow, (Guid)flow["dataSource"]["source"]["timeSeriesId"]);
    }

    [Fact]
    public async Task User_management_nodes_carry_the_profiles_the_user_may_grant_there()
    {
        // loadMode 1 is used so that nodes below the top level are present for Node to find.
        var admin = await GetChildren(TestHost.Admin, new { hierarchyName = "UserManagement", loadMode = 1 });
        var supervisor = await GetChildren(TestHost.Supervisor, new { hierarchyName = "UserManagement", loadMode = 1 });

        // Reads the profile names listed under attributes.manageableProfiles, in their returned
        // order.
        static string[] Profiles(JsonNode node) => node["attributes"]["manageableProfiles"].AsArray().Select(p => (string)p).ToArray();
        Assert.Equal(["Supervisor", "Viewer"], Profiles(Node(admin, TestHost.ValveC)));
        Assert.Equal(["Supervisor"], Profiles(Node(supervisor, TestHost.PumpB)));
        // An empty list here means the supervisor may grant no profile on South Plant.
        Assert.Empty(Profiles(Node(supervisor, TestHost.SouthPlant)));
    }

    [Fact]
    public async Task Lazy_loading_gives_the_children_alone_eager_loading_their_subtrees_and_include_parent_the_parent()
    {
        // Without loadMode or includeParent, only the direct children of North Plant come back.
        var lazy = await GetChildren(TestHost.Admin, new { hierarchyName = "Navigation", parentNodeId = TestHost.NorthPlant });
        var parent = await GetChildren(TestHost.Admin, new { hierarchyName = "Navigation", parentNodeId = TestHost.NorthPlant, includeParent = true });
        // includeParent together with loadMode 1 returns the parent as the single root with its
        // whole subtree below it.
        var eager = await GetChildren(TestHost.Admin, new { hierarchyName = "Workspace", parentNodeId = TestHost.NorthPlant, includeParent = true, loadMode = 1 });

        Assert.Equal(["Pump A", "Pump B"], Names(lazy));
        // In lazy mode no child carries a "children" array at all, rather than an empty one.
        Assert.All(lazy, n => Assert.Null(n["children"]));
        Assert.Equal(["North Plant"], Names(parent));
        // includeParent alone returns the parent but leaves its children unloaded.
        Assert.Null(parent[0]["children"]);
        Assert.Equal(["Modbus Connector", "Pump A", "Pump B"], Names(eager[0]["children"].AsArray()));
        Assert.Equal(["Pump B Flow", "Pump B Power"], Names(Node(eager, TestHost.PumpB)["children"].AsArray()));
    }

    [Fact]
    public async Task A_target_node_keeps_only_the_path_to_it_open()
    {
        // With no parent and a target node, the roots come back and only the ancestors of Pump B
        // Flow are expanded.
        var nodes = await GetChildren(TestHost.Admin, new { hierarchyName = "Workspace", targetNodeId = TestHost.PumpBFlow });

        Assert.Equal(["North Plant", "South Plant"], Names(nodes));
        // South Plant is not on the path to the target, so it stays collapsed.
        Assert.Null(nodes[1]["children"]);
        Assert.Null(Node(nodes, TestHost.PumpA)["children"]);
        Assert.Equal(["Pump B Flow", "Pump B Power"], Names(Node(nodes, TestHost.PumpB)["children"].AsArray()));
    }

    [Fact]
    public async Task A_named_view_shows_only_what_it_includes()
    {
        var full = await GetChildren(TestHost.Admin, new { hierarchyName = "Workspace", parentNodeId = TestHost.NorthPlant });
        // The "assets" view leaves out the Modbus Connector that the full view lists.
        var assets = await GetChildren(TestHost.Admin, new { hierarchyName = "Workspace", parentNodeId = TestHost.NorthPlant, hierarchyView = "assets" });

        Assert.Equal(["Modbus Connector", "Pump A", "Pump B"], Names(full));
        Assert.Equal(["Pump A", "Pump B"], Names(assets));
    }

    [Fact]
    public async Task A_missing_hierarchy_name_gives_400_and_an_unknown_one_404()
    {
        var client = host.ClientFor(TestHost.Admin);

        // The body has no hierarchyName at all, which gives 400, while a name that no hierarchy
        // has gives 404.
        var missing = await client.PostAsJsonAsync(Route + "/getChildren", new { loadMode = 0 });
        var unknown = await client.PostAsJsonAsync(Route + "/getChildren", new { hierarchyName = "Nowhere" });

        Assert.Equal(HttpStatusCode.BadRequest, missing.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
    }

    [Theory]
    [InlineData("flow", false, null, "Pump A Flow,Pump B Flow")]
    [InlineData("pum", true, null, "")]
    [InlineData("PUMP", true, "FendaVia.Em2s.TimeSeries.ScalarTimeSeries", "Pump A Flow,Pump A Pressure,Pump B Flow,Pump B Power")]
    [InlineData("40000000-0000-0000-0000-000000000004", false, null, "Pump B Power")]
    [InlineData("40000000-0000-0000-0000-000000000099", false, null, "")]
    public async Task Search_matches_substrings_whole_words_types_and_ids(string text, bool wholeWord, string type, string expected)
    {
        var nodes = await GetChildren(TestHost.Admin, new
        {
            hierarchyName = "Workspace",
            searchCriteria = new { textCriteria = new { text, matchWholeWord = wholeWord }, attributesCriteria = Array.Empty<string>(), typesCriteria = type == null ? [] : new[] { type } }
        });

        // Joining the names lets an empty result compare equal to "".
        Assert.Equal(expected, string.Join(",", Names(nodes)));
    }

    [Fact]
    public async Task Search_looks_in_the_named_attributes_below_the_parent_node()
    {
        var nodes = await GetChildren(TestHost.Admin, new
        {
            hierarchyName = "Workspace",
            parentNodeId = TestHost.PumpB,
            searchCriteria = new { textCriteria = new { text = "p" }, attributesCriteria = new[] { "Mnemonic" }, typesCriteria = Array.Empty<string>() }
        });

        Assert.Equal(["Pump B Flow", "Pump B Power"], Names(nodes));
    }

    [Fact]
    public async Task Filter_gives_the_nodes_of_the_data_sources_located_under_the_node()
    {
        var client = host.ClientFor(TestHost.Supervisor);
        // Data sources are identified by time-series id, and one series lies under each plant.
        var sources = new[] { new { timeSeriesId = TestHost.PumpBFlow }, new { timeSeriesId = TestHost.ValveCPosition } };

        // nodeId limits the result to sources located under North Plant, so Valve C Position drops
        // out.
        var response = await client.PostAsJsonAsync($"{Route}/filter/Workspace?nodeId={TestHost.NorthPlant}", sources);
        var all = await client.PostAsJsonAsync($"{Route}/filter/Workspace", sources);
        // A body with no JSON at all is rejected with 400.
        var empty = await client.PostAsync($"{Route}/filter/Workspace", new StringContent("", Encoding.UTF8, "application/json"));

        var nodes = await response.Content.ReadFromJsonAsync<JsonArray>();
        Assert.Equal(["Pump B Flow"], Names(nodes));
        Assert.Contains("em2s.workspace.time-series.analytic-view", Tags(nodes[0]));
        Assert.Equal(["Pump B Flow", "Valve C Position"], Names(await all.Content.ReadFromJsonAsync<JsonArray>()));
        Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
    }

    [Fact]
    public async Task Search_options_are_the_name_attribute_the_time_series_type_and_the_configured_state()
    {
        var client = host.ClientFor(TestHost.Operator);

        // The body lists type ids. With the scalar series type the only search attribute offered
        // is Name, and with no types none is offered.
        var attributes = await (await client.PostAsJsonAsync(Route + "/Workspace/filtering/attributes", new[] { "FendaVia.Em2s.TimeSeries.ScalarTimeSeries" })).Content.ReadFromJsonAsync<JsonArray>();
        var noAttributes = await (await client.PostAsJsonAsync(Route + "/Workspace/filtering/attributes", Array.Empty<string>())).Content.ReadFromJsonAsync<JsonArray>();
        var types = await client.GetFromJsonAsync<JsonArray>(Route + "/Workspace/filtering/types");

        Assert.Equal("Name", (string)attributes.Single()["id"]);
        Assert.Empty(noAttributes);
        Assert.Equal("FendaVia.Em2s.TimeSeries.ScalarTimeSeries", (string)types.Single()["id"]);
        // searchState reports true for the Workspace hierarchy, as configured in the test host.
        Assert.True(await client.GetFromJsonAsync<bool>(Route + "/Workspace/searchState"));
    }
}
