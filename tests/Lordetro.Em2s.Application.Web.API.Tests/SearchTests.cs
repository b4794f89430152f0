/*
 * Checks the search endpoint: a query aimed at the "em2s.entities" source returns entities whose
 * name contains the text, ignoring case. Each item carries its slash-joined path from the root,
 * and maxResults 2 caps the list.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;

namespace Lordetro.Em2s.Application.Web.API.Tests;

public class SearchTests : IClassFixture<TestHost>
{
    private readonly TestHost host;

    public SearchTests(TestHost host) => this.host = host;

    [Fact]
    public async Task A_query_naming_the_entity_source_returns_the_entities_whose_name_matches()
    {
        var response = await host.ClientFor(TestHost.Operator).PostAsJsonAsync("api/em2s.platform/Search", new { context = new { source = "em2s.entities" }, text = "pump b", maxResults = 2 });

        var items = (await response.Content.ReadFromJsonAsync<JsonNode>())["items"].AsArray();
        // Pump B Power would also match "pump b", but maxResults keeps only the first two items.
        Assert.Equal(["Pump B", "Pump B Flow"], items.Select(i => (string)i["name"]));
        Assert.Equal("North Plant/Pump B/Pump B Flow", (string)items[1]["path"]);
        Assert.Equal(TestHost.PumpBFlow, (Guid)items[1]["id"]);
    }
}
