/*
 * Drives the acquisition endpoints over HTTP as different users of the TestHost fixture. It checks
 * the JSON list of time series under a hierarchy node, the CSV and Excel exports with and without
 * a quantity filter, and refusals for a user without access and for an empty body. Requests are
 * anonymous objects sent as JSON, and responses are read back as JsonNode trees or as a ClosedXML
 * workbook.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using ClosedXML.Excel;

namespace Lordetro.Em2s.Application.Web.API.Tests;

public class AcquisitionTests : IClassFixture<TestHost>
{
    /// <summary>
    /// The trailing slash lets "query" and "export" be appended directly to form the two action
    /// paths.
    /// </summary>
    private const string Route = "api/em2s.platform/Acquisition/";
    private readonly TestHost host;

    public AcquisitionTests(TestHost host) => this.host = host;

    [Fact]
    public async Task The_time_series_under_a_node_are_listed_with_their_entity_connector_last_value_and_quantity()
    {
        var response = await host.ClientFor(TestHost.Supervisor).PostAsJsonAsync(Route + "query", new { hierarchyNodeId = TestHost.PumpA });

        var acquisitions = (await response.Content.ReadFromJsonAsync<JsonNode>())["acquisitions"].AsArray();
        // The test expects this order: Pump A's flow series ahead of its pressure series.
        Assert.Equal(["Pump A Flow", "Pump A Pressure"], acquisitions.Select(a => (string)a["timeSeriesName"]));
        var flow = acquisitions[0];
        Assert.Equal(TestHost.PumpA, (Guid)flow["entityId"]);
        Assert.Equal("Equipment", (string)flow["entityType"]);
        Assert.Equal("North Plant/Pump A/Pump A Flow", (string)flow["timeSeriesFullName"]);
        Assert.Equal("Modbus Connector", (string)flow["connectorName"]);
        // Converting to UTC makes the comparison independent of the DateTimeKind the JSON date
        // string parses into.
        Assert.Equal(new DateTime(2026, 12, 1, 5, 0, 0, DateTimeKind.Utc), ((DateTime)flow["timeOfLastValue"]).ToUniversalTime());
        Assert.Equal(1, (int)flow["acquisitionDelayStatus"]);
        Assert.Equal("Flow", (string)flow["quantity"]);
        // Pump A's pressure series has no connector, so its connectorName comes back as JSON null.
        Assert.Null(acquisitions[1]["connectorName"]);
        Assert.Equal("Pressure", (string)acquisitions[1]["quantity"]);
    }

    [Fact]
    public async Task The_export_holds_the_rows_that_pass_the_filters_and_the_filters_may_be_left_out()
    {
        var client = host.ClientFor(TestHost.Supervisor);

        // The CSV request (format 1) keeps only rows whose quantity is "Flow". The Excel request
        // (format 0) omits filters altogether, which must still succeed.
        var csv = await client.PostAsJsonAsync(Route + "export", new { hierarchyNodeId = TestHost.NorthPlant, format = 1, filters = new { quantityFilters = new[] { new { filterValue = "Flow" } } } });
        var xlsx = await client.PostAsJsonAsync(Route + "export", new { hierarchyNodeId = TestHost.NorthPlant, format = 0 });

        Assert.EndsWith(".csv", csv.Content.Headers.ContentDisposition.FileName);
        // Splitting on CRLF with empty entries removed also drops the blank entry left after the
        // last line break.
        var lines = (await csv.Content.ReadAsStringAsync()).Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
        // The first cell of each line is the header "Entity" and then one row per flow series
        // under North Plant, which are Pump A's and Pump B's.
        Assert.Equal(["Entity", "Pump A", "Pump B"], lines.Select(l => l.Split(',')[0]));
        // Every data row must carry the quantity as a whole comma-separated field, so a filtered
        // export holds flow rows only.
        Assert.All(lines.Skip(1), l => Assert.Contains(",Flow,", l));
        Assert.Equal(HttpStatusCode.OK, xlsx.StatusCode);
        using var book = new XLWorkbook(await xlsx.Content.ReadAsStreamAsync());
        // Column 3 holds the full "site/equipment/series" path. Skip(1) drops the header, and the
        // last path segment is the series name, so the unfiltered sheet lists all four series,
        // Pump B Power included.
        Assert.Equal(["Pump A Flow", "Pump A Pressure", "Pump B Flow", "Pump B Power"],
            book.Worksheet(1).Column(3).CellsUsed().Skip(1).Select(c => c.GetString().Split('/').Last()));
    }

    [Fact]
    public async Task A_user_without_acquisition_access_is_forbidden_and_an_empty_body_is_refused()
    {
        // The operator lacks acquisition access on Valve C, so the query is refused with 403
        // rather than returning an empty list.
        var forbidden = await host.ClientFor(TestHost.Operator).PostAsJsonAsync(Route + "query", new { hierarchyNodeId = TestHost.ValveC });
        // An empty body that still declares JSON content is rejected with 400 before any query
        // runs.
        var empty = await host.ClientFor(TestHost.Supervisor).PostAsync(Route + "query", new StringContent("", null, "application/json"));

        Assert.Equal(HttpStatusCode.Forbidden, forbidden.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
    }
}
