/*
 * Checks the map endpoint as the supervisor: a query carries the layer configuration, a context
 * node and time, and an optional layer-id filter. Layers turns the response into its "layers"
 * array, and Markers indexes one layer's markers by entity id. The marker tests first store
 * dashboards on the pumps, then check that each marker picks up location, icon, dashboard and a
 * colour that comes from the series sample at the query time.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;

namespace Lordetro.Em2s.Application.Web.API.Tests;

public class MapTests : IClassFixture<TestHost>
{
    private const string Route = "api/em2s.platform/Maps";
    private static readonly object Wms = new { type = "Wms", id = "topo", layer = "topo:base", name = "Topography", url = "https://wms.example.org/wms" };
    private readonly TestHost host;

    public MapTests(TestHost host) => this.host = host;

    /// <summary>
    /// The colour steps are 0 green, 13 orange and 14 red. The expected colours tie each pump's
    /// sample to one of these bands; for example, with the steps read as lower bounds, a value of
    /// 13.5 would be orange. The marker shows a dashboard only if one carries the "pump" tag.
    /// </summary>
    private static object Marker(string timeSeriesTag) => new
    {
        type = "Marker", id = "pumps", entityType = "Equipment", name = "Pumps", enableClustering = true, clusteringOptions = new { radius = 40 },
        colorScale = new { steps = new[] { new { from = 0.0, color = "green" }, new { from = 13.0, color = "orange" }, new { from = 14.0, color = "red" } } },
        colorForTimeSeriesNotFound = "grey", colorForNoneOrMissingSample = "black", dashboardTag = "pump", timeSeriesTag,
    };

    /// <summary>
    /// A null layerIds becomes an empty list, which keeps every layer. sourceType can be overridden
    /// to check that an unknown source is refused.
    /// </summary>
    private static object Query(string time, object[] layers, string[] layerIds = null, string sourceType = "MapWidgetContentTypeSource") => new
    {
        source = new { type = sourceType, mapWidgetConfiguration = new { layersConfiguration = layers } },
        context = new { hierarchyName = "Workspace", hierarchyNodeId = TestHost.NorthPlant, time },
        filter = new { layerIds = layerIds ?? [] },
    };

    private async Task<JsonArray> Layers(object query)
    {
        var response = await host.ClientFor(TestHost.Supervisor).PostAsJsonAsync(Route, query);
        response.EnsureSuccessStatusCode();
        // Throws on a non-success status, so the 404 case posts directly instead.
        return (await response.Content.ReadFromJsonAsync<JsonNode>())["layers"].AsArray();
    }

    /// <summary>
    /// ToDictionary throws if two markers share an id, so each entity must appear once per layer.
    /// </summary>
    private static Dictionary<Guid, JsonNode> Markers(JsonNode layer) => layer["markers"].AsArray().ToDictionary(m => (Guid)m["id"]);

    [Fact]
    public async Task Map_content_holds_the_wms_layers_and_markers_of_the_located_entities_under_the_node()
    {
        var admin = host.ClientFor(TestHost.Admin);
        var dashboard = Guid.NewGuid();
        (await admin.PutAsJsonAsync($"api/em2s.platform/Dashboard/{dashboard}", new { dashboardId = dashboard, name = "Pump A", hierarchyNodeId = TestHost.PumpA, tags = new[] { " Pump " } })).EnsureSuccessStatusCode();
        var untagged = Guid.NewGuid();
        (await admin.PutAsJsonAsync($"api/em2s.platform/Dashboard/{untagged}", new { dashboardId = untagged, name = "Pump B", hierarchyNodeId = TestHost.PumpB })).EnsureSuccessStatusCode();

        var layers = await Layers(Query("2026-12-01T01:30:00Z", [Wms, Marker("flow")]));

        Assert.Equal("""{"layer":"topo:base","url":"https://wms.example.org/wms","id":"topo","name":"Topography"}""", layers[0].ToJsonString());
        Assert.Equal(40, (int)layers[1]["clusteringOptions"]["radius"]);
        var markers = Markers(layers[1]);
        // Only the located entities under North Plant become markers, in pump order.
        Assert.Equal(new[] { TestHost.PumpA, TestHost.PumpB }, markers.Keys);
        Assert.Equal(45.19, (double)markers[TestHost.PumpA]["location"]["latitude"]);
        Assert.Equal("aqvz-i aqvz-i--equipment", (string)markers[TestHost.PumpA]["iconCssClass"]);
        Assert.Equal(dashboard, (Guid)markers[TestHost.PumpA]["dashboardId"]);
        Assert.Null(markers[TestHost.PumpB]["dashboardId"]);
        Assert.Equal("orange", (string)markers[TestHost.PumpA]["color"]);
        Assert.Equal("green", (string)markers[TestHost.PumpB]["color"]);
    }

    [Fact]
    public async Task Markers_without_a_tagged_series_or_a_sample_take_the_no_value_colours()
    {
        // The first query time comes before any sample, so both markers take
        // colorForNoneOrMissingSample ("black").
        var beforeSamples = Markers((await Layers(Query("2026-11-30T23:00:00Z", [Marker("flow")])))[0]);
        var pressure = Markers((await Layers(Query("2026-12-01T01:30:00Z", [Marker("pressure")])))[0]);

        Assert.Equal(new[] { "black", "black" }, beforeSamples.Values.Select(m => (string)m["color"]));
        Assert.Equal("green", (string)pressure[TestHost.PumpA]["color"]);
        // Pump B has no series tagged "pressure", so its marker takes colorForTimeSeriesNotFound
        // ("grey"), while Pump A's pressure sample maps to green.
        Assert.Equal("grey", (string)pressure[TestHost.PumpB]["color"]);
    }

    [Fact]
    public async Task The_layer_filter_keeps_the_listed_layers_unknown_layer_types_are_skipped_and_unknown_sources_not_found()
    {
        var filtered = await Layers(Query("2026-12-01T01:30:00Z", [Wms, Marker("flow")], ["pumps"]));
        // A "Heatmap" layer type is unknown, so it is dropped without failing the request and only
        // the WMS layer remains.
        var skipped = await Layers(Query("2026-12-01T01:30:00Z", [new { type = "Heatmap", id = "heat" }, Wms]));
        var unknownSource = await host.ClientFor(TestHost.Supervisor).PostAsJsonAsync(Route, Query("2026-12-01T01:30:00Z", [Wms], sourceType: "ChartSource"));

        Assert.Equal("Pumps", (string)Assert.Single(filtered)["name"]);
        Assert.Equal("topo", (string)Assert.Single(skipped)["id"]);
        Assert.Equal(HttpStatusCode.NotFound, unknownSource.StatusCode);
    }
}
