/*
 * Generates dashboards from templates through the Dashboard "generate" route. The tests cover a
 * site node, an equipment node, an entityId attribute that fills a node's template with another
 * entity, and error dashboards for an unknown generator key or a node with no matching template.
 * Small helpers read a widget's layout and series ids so each test can compare whole sequences.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;

namespace Lordetro.Em2s.Application.Web.API.Tests;

public class DashboardGenerationTests : IClassFixture<TestHost>
{
    private const string Route = "api/em2s.platform/Dashboard";
    private const string TemplateGenerator = "em2s.dashboard.template.generator";
    private readonly TestHost host;

    public DashboardGenerationTests(TestHost host) => this.host = host;

    /// <summary>
    /// By default this posts as the supervisor with an empty attributes object. It throws on any
    /// non-success status, so error dashboards must still arrive with a success status and carry
    /// their problem in the "error" field.
    /// </summary>
    private async Task<JsonNode> GenerateAsync(Guid nodeId, string generatorKey = TemplateGenerator, object attributes = null, string user = TestHost.Supervisor)
    {
        var response = await host.ClientFor(user).PostAsJsonAsync($"{Route}/generate", new { hierarchyNodeId = nodeId, generatorKey, attributes = attributes ?? new { } });
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<JsonNode>();
    }

    /// <summary>
    /// The null-conditional step makes a holder without a data source give null instead of
    /// throwing.
    /// </summary>
    private static string SeriesId(JsonNode dataSourceHolder) => (string)dataSourceHolder["dataSource"]?["timeSeriesId"];

    /// <summary>
    /// Joins row, column, width and height, so "0,0,12,1" is a 12-wide, 1-high widget at the
    /// top-left corner.
    /// </summary>
    private static string Layout(JsonNode widget) => $"{widget["row"]},{widget["column"]},{widget["width"]},{widget["height"]}";

    [Fact]
    public async Task A_site_dashboard_is_generated_from_its_template_with_the_sites_pumps_and_their_time_series()
    {
        var dashboard = await GenerateAsync(TestHost.NorthPlant);

        var widgets = dashboard["pages"][0]["widgets"].AsArray();
        Assert.Null(dashboard["error"]);
        Assert.Equal(TestHost.NorthPlant.ToString(), (string)dashboard["hierarchyNodeId"]);
        Assert.Equal(["richText", "pie", "chart", "chart"], widgets.Select(w => (string)w["$type"]));
        // The site template's layout: a full-width title, then a pie and two charts placed by row
        // and column.
        Assert.Equal(["0,0,12,1", "4,0,6,4", "8,0,6,4", "8,6,6,4"], widgets.Select(Layout));
        // The title's rich text is filled with the site's name.
        Assert.Equal("<h1>North Plant</h1>", (string)widgets[0]["content"]);
        Assert.Equal(["Pump A", "Pump B"], widgets[1]["series"].AsArray().Select(s => (string)s["name"]));
        // The pie gets one series per pump, in this order, each fed by that pump's flow series.
        Assert.Equal([TestHost.PumpAFlow.ToString(), TestHost.PumpBFlow.ToString()], widgets[1]["series"].AsArray().Select(SeriesId));
        // Generation gives the two pie series distinct colours.
        Assert.NotEqual((string)widgets[1]["series"][0]["color"], (string)widgets[1]["series"][1]["color"]);

        var pumpB = widgets[3];
        Assert.Equal("Pump B flow", (string)pumpB["name"]);
        Assert.Equal(TestHost.PumpBFlow.ToString(), SeriesId(pumpB["series"][0]));
        // Pump B's chart extends the last value and carries the plot line and plot band values
        // expected here.
        Assert.True((bool)pumpB["series"][0]["dataSource"]["extendLastValue"]);
        Assert.Equal(1, (int)pumpB["period"]["periodDuration"]);
        Assert.Equal("Max Pump B", (string)pumpB["plotLines"][0]["label"]);
        Assert.Equal(14, (double)pumpB["plotLines"][0]["value"]);
        Assert.Equal([8d, 13d], new[] { (double)pumpB["plotBands"][0]["start"], (double)pumpB["plotBands"][0]["end"] });
        Assert.NotNull((string)pumpB["plotBands"][0]["color"]);

        // Generating returns a dashboard without storing it, so nothing is listed under North
        // Plant afterwards.
        Assert.Empty(await host.ClientFor(TestHost.Supervisor).GetFromJsonAsync<JsonArray>($"{Route}/hierarchy/{TestHost.NorthPlant}"));
    }

    [Fact]
    public async Task An_equipment_dashboard_puts_each_widget_group_in_its_column()
    {
        var dashboard = await GenerateAsync(TestHost.PumpA);

        var page = dashboard["pages"][0];
        var widgets = page["widgets"].AsArray();
        Assert.Equal("Pump A", (string)page["name"]);
        Assert.Equal(["gauge", "xy"], widgets.Select(w => (string)w["$type"]));
        // The equipment template puts the gauge and the xy widget in their own column positions.
        Assert.Equal(["0,0,4,4", "0,4,8,4"], widgets.Select(Layout));
        Assert.Equal(TestHost.PumpAFlow.ToString(), SeriesId(widgets[0]));
        Assert.Equal(20, (double)widgets[0]["max"]);
        Assert.Equal(TestHost.PumpAFlow.ToString(), SeriesId(widgets[1]["xAxis"]));
        // The xy widget plots pressure against flow, and its y axis takes the quantity name as its
        // label.
        Assert.Equal(TestHost.PumpAPressure.ToString(), SeriesId(widgets[1]["yAxes"][0]));
        Assert.Equal("Pressure", (string)widgets[1]["yAxes"][0]["label"]);
        Assert.NotNull((string)widgets[1]["yAxes"][0]["color"]);
    }

    [Fact]
    public async Task The_entityId_attribute_fills_the_nodes_template_with_another_entity()
    {
        // The template is still chosen by the North Plant node, but it is filled with Pump B.
        var dashboard = await GenerateAsync(TestHost.NorthPlant, attributes: new { entityId = TestHost.PumpB });

        var widgets = dashboard["pages"][0]["widgets"].AsArray();
        Assert.Equal(TestHost.NorthPlant.ToString(), (string)dashboard["hierarchyNodeId"]);
        Assert.Equal("<h1>Pump B</h1>", (string)widgets[0]["content"]);
        // Pump B has no pumps of its own, so the pie's series list is empty.
        Assert.Empty(widgets[1]["series"].AsArray());
    }

    [Fact]
    public async Task An_unknown_generator_or_a_node_without_template_gives_an_error_dashboard()
    {
        // These three calls are: a key with no generator, a time series node with no template, and
        // the valid key in upper case.
        var unknownKey = await GenerateAsync(TestHost.NorthPlant, "em2s.dashboard.unknown");
        var noTemplate = await GenerateAsync(TestHost.PumpAFlow);
        var upperCaseKey = await GenerateAsync(TestHost.PumpA, TemplateGenerator.ToUpperInvariant());

        // An unknown key gives an error dashboard that keeps the node id and has no pages.
        Assert.Equal("No dashboard generator is registered under the key 'em2s.dashboard.unknown'.", (string)unknownKey["error"]);
        Assert.Equal(TestHost.NorthPlant.ToString(), (string)unknownKey["hierarchyNodeId"]);
        Assert.Empty(unknownKey["pages"].AsArray());
        // The message names the attributes that were matched, here the node type of a time series
        // node.
        Assert.Equal("No well-formed dashboard template matches the attributes {\"em2s-hierarchy-node-type\":\"ScalarTimeSeries\"}.", (string)noTemplate["error"]);
        // Upper-casing the key still finds the template generator.
        Assert.Null(upperCaseKey["error"]);
        // The operator may not generate on Pump A, and this call is refused with 403 instead of
        // returning an error dashboard.
        Assert.Equal(HttpStatusCode.Forbidden, (await host.ClientFor(TestHost.Operator).PostAsJsonAsync($"{Route}/generate", new { hierarchyNodeId = TestHost.PumpA, generatorKey = TemplateGenerator })).StatusCode);
    }
}
