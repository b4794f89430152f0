/*
 * Exercises the entity comment routes and their SignalR hub on the shared TestHost. Each create,
 * update and delete is pushed to hub clients other than the connection named in the request
 * header. Queries narrow comments by period, node subtree and the caller's visibility, then
 * filter, sort and page them. Export returns a workbook, error cases map to 400, 204 and 401, and
 * the routes disappear behind a feature flag. Each test works on its own days, so the periods of
 * different tests do not overlap.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using ClosedXML.Excel;
using Lordetro.Em2s.Application.Web.API.EntityComment;
using Microsoft.AspNetCore.SignalR.Client;

namespace Lordetro.Em2s.Application.Web.API.Tests;

public class EntityCommentTests : IClassFixture<TestHost>
{
    private const string Route = "api/em2s.platform/EntityComment";
    private readonly TestHost host;

    public EntityCommentTests(TestHost host) => this.host = host;

    /// <summary>
    /// Anonymous JSON body for create and update: the comment runs from midnight to noon of the
    /// given day, and an id of Guid.Empty is sent when creating.
    /// </summary>
    private static object Comment(Guid entityId, int day, string category = "Maintenance/Pump", string title = "Seal", Guid id = default) =>
        new { id, category, title, content = "Seal replaced", entityId, startTime = new DateTime(2031, 1, day, 0, 0, 0, DateTimeKind.Utc), endTime = new DateTime(2031, 1, day, 12, 0, 0, DateTimeKind.Utc) };

    /// <summary>
    /// EnsureSuccessStatusCode throws on a non-success answer, so a failed create fails the calling
    /// test at once.
    /// </summary>
    private static async Task<EntityCommentDto> CreateAsync(HttpClient client, object comment)
    {
        var response = await client.PostAsJsonAsync(Route, comment);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<EntityCommentDto>();
    }

    /// <summary>
    /// Opens a hub connection as the supervisor and records every notification as "method id" text,
    /// so the test compares plain string sequences.
    /// </summary>
    private async Task<(HubConnection Connection, ConcurrentQueue<string> Received)> ConnectAsync()
    {
        // ConcurrentQueue, because hub callbacks can run on other threads while the test reads the
        // count.
        var received = new ConcurrentQueue<string>();
        var connection = host.HubFor(TestHost.Supervisor, "hubs/em2s.entity-comment");
        foreach (var method in new[] { "OnEntityCommentCreated", "OnEntityCommentUpdated", "OnEntityCommentDeleted" })
        {
            connection.On<UltraLightEntityCommentDto>(method, c => received.Enqueue($"{method} {c.Id}"));
        }

        // The bulk delete sends an array, and its ids are joined with commas into one entry.
        connection.On<UltraLightEntityCommentDto[]>("OnEntityCommentsDeleted", c => received.Enqueue($"OnEntityCommentsDeleted {string.Join(",", c.Select(x => x.Id))}"));
        // Handlers are attached before StartAsync, so no message after the connection opens is
        // missed.
        await connection.StartAsync();
        return (connection, received);
    }

    [Fact]
    public async Task Each_write_is_stored_and_sent_to_every_hub_client_but_the_callers_connection()
    {
        var (caller, callerReceived) = await ConnectAsync();
        var (other, otherReceived) = await ConnectAsync();
        var client = host.ClientFor(TestHost.Supervisor);
        // Tags every request from this client with the caller's hub connection id, and the server
        // leaves that connection out of its notifications.
        client.DefaultRequestHeaders.Add("em2s.hub.connection.id", caller.ConnectionId);

        var created = await CreateAsync(client, Comment(TestHost.PumpA, 1));
        // The update moves the comment to PumpB and retitles it, while CreatedDate must stay that
        // of the creation.
        var updated = await (await client.PutAsJsonAsync(Route, Comment(TestHost.PumpB, 1, title: "Bearing", id: created.Id))).Content.ReadFromJsonAsync<EntityCommentDto>();
        var second = await CreateAsync(client, Comment(TestHost.PumpA, 2));
        var deleted = await (await client.DeleteAsync($"{Route}/{created.Id}")).Content.ReadFromJsonAsync<UltraLightEntityCommentDto>();
        // DeleteAsync cannot carry a body, so the bulk delete is built by hand. Its range covers
        // day 2 under NorthPlant, where only the second comment is left once the first has been
        // deleted.
        var request = new HttpRequestMessage(HttpMethod.Delete, Route) { Content = JsonContent.Create(new { hierarchyNodeId = TestHost.NorthPlant.ToString(), starTime = "2031-01-02T00:00:00Z", endTime = "2031-01-02T23:00:00Z" }) };
        var deletedAll = await (await client.SendAsync(request)).Content.ReadFromJsonAsync<UltraLightEntityCommentDto[]>();

        Assert.Equal(("Pump A", "North Plant/Pump A", TestHost.Supervisor), (created.EntityName, created.PathToEntity, created.CreatedBy));
        Assert.Equal(("Pump B", "Bearing", TestHost.Supervisor, created.CreatedDate), (updated.EntityName, updated.Title, updated.LastAuthor, updated.CreatedDate));
        Assert.Equal((created.Id, TestHost.PumpB), (deleted.Id, deleted.EntityId));
        Assert.Equal([second.Id], deletedAll.Select(c => c.Id));
        // The categories route lists the category used above.
        Assert.Contains("Maintenance/Pump", await client.GetFromJsonAsync<string[]>($"{Route}/categories"));
        string[] expected = [$"OnEntityCommentCreated {created.Id}", $"OnEntityCommentUpdated {created.Id}", $"OnEntityCommentCreated {second.Id}", $"OnEntityCommentDeleted {created.Id}", $"OnEntityCommentsDeleted {second.Id}"];
        // Hub delivery is asynchronous, so this waits up to 50 × 100 ms = 5 s for the other client
        // to get all five messages.
        for (var wait = 0; otherReceived.Count < expected.Length && wait < 50; wait++)
        {
            await Task.Delay(100);
        }

        // The messages arrive in the order of the writes.
        Assert.Equal(expected, otherReceived);
        // The caller's own connection gets nothing.
        Assert.Empty(callerReceived);
        await caller.DisposeAsync();
        await other.DisposeAsync();
    }

    [Fact]
    public async Task Query_keeps_the_visible_comments_of_the_period_and_subtree_then_filters_sorts_and_pages()
    {
        var admin = host.ClientFor(TestHost.Admin);
        // Five comments: four fall within days 10 to 15 and one on day 20 lies outside; Delta is
        // the only one on ValveC.
        var a = await CreateAsync(admin, Comment(TestHost.PumpA, 10, "Alarm/High", "Bravo"));
        var b = await CreateAsync(admin, Comment(TestHost.PumpB, 11, "Alarm", "Alpha"));
        await CreateAsync(admin, Comment(TestHost.PumpB, 12, "Maintenance", "Charlie"));
        await CreateAsync(admin, Comment(TestHost.ValveC, 10, "Alarm", "Delta"));
        await CreateAsync(admin, Comment(TestHost.PumpA, 20, "Alarm", "Late"));
        // Query body over days 10 to 15. An empty node id takes the whole tree, and startIndex 0
        // with an endIndex returns one page.
        object Criteria(object filter, int? endIndex = null) => new
        {
            starTime = "2031-01-10T00:00:00Z", endTime = "2031-01-15T00:00:00Z", hierarchyNodeId = Guid.Empty.ToString(),
            filter, sortCriteria = new { field = 5, ascending = true }, startIndex = 0, endIndex
        };
        async Task<JsonNode> QueryAsync(HttpClient client, object criteria) => await (await client.PostAsJsonAsync($"{Route}/query", criteria)).Content.ReadFromJsonAsync<JsonNode>();

        // Category Alarm also matches Alarm/High, and the upper-case keyword matches the content
        // "Seal replaced". The category filter drops Charlie and the entity filter drops Delta,
        // leaving b and a.
        var alarms = await QueryAsync(admin, Criteria(new { categories = new[] { "Alarm" }, keyword = "SEAL", entitiesIds = new[] { TestHost.PumpA, TestHost.PumpB }, creators = new[] { TestHost.Admin } }));
        // endIndex 1 from startIndex 0 yields a single comment, while the total still counts all
        // four in the window.
        var firstPage = await QueryAsync(admin, Criteria(null, 1));
        // Limited to NorthPlant, the window holds the three comments on PumpA and PumpB.
        var northOnly = await QueryAsync(admin, new { hierarchyNodeId = TestHost.NorthPlant.ToString(), starTime = "2031-01-10T00:00:00Z", endTime = "2031-01-15T00:00:00Z" });
        // The operator sees only Delta, the comment on ValveC.
        var asOperator = await QueryAsync(host.ClientFor(TestHost.Operator), Criteria(null));

        Assert.Equal([b.Id, a.Id], alarms["comments"].AsArray().Select(c => (Guid)c["id"]));
        Assert.Equal(2, (int)alarms["totalNumberOfComments"]);
        // The filter values cover the whole window, not just the two matches, which is why
        // Maintenance appears.
        Assert.Equal(["Alarm", "Maintenance"], alarms["filterValues"]["categories"].AsArray().Select(c => (string)c));
        Assert.Equal(["Alpha"], firstPage["comments"].AsArray().Select(c => (string)c["title"]));
        Assert.Equal(4, (int)firstPage["totalNumberOfComments"]);
        Assert.Equal(3, (int)northOnly["totalNumberOfComments"]);
        Assert.Equal(["Delta"], asOperator["comments"].AsArray().Select(c => (string)c["title"]));
    }

    [Fact]
    public async Task Export_is_an_xlsx_file_of_the_matching_comments()
    {
        var admin = host.ClientFor(TestHost.Admin);
        // The only comment on day 25, under SouthPlant.
        await CreateAsync(admin, Comment(TestHost.ValveC, 25, title: "Exported"));

        var response = await admin.PostAsJsonAsync($"{Route}/export", new { hierarchyNodeId = TestHost.SouthPlant.ToString(), starTime = "2031-01-25T00:00:00Z", endTime = "2031-01-26T00:00:00Z", format = 0 });

        Assert.Equal("EntityComments.xlsx", response.Content.Headers.ContentDisposition.FileName);
        using var book = new XLWorkbook(await response.Content.ReadAsStreamAsync());
        var sheet = book.Worksheet(1);
        // Row 1 is the header with Title in column 2, and row 2 holds the comment, with the entity
        // path in column 5.
        Assert.Equal(("Title", "Exported", "South Plant/Valve C"), (sheet.Cell(1, 2).GetString(), sheet.Cell(2, 2).GetString(), sheet.Cell(2, 5).GetString()));
        // Two rows in all: the header and the one matching comment.
        Assert.Equal(2, sheet.LastRowUsed().RowNumber());
    }

    [Fact]
    public async Task Wrong_category_forms_give_400_unknown_ids_204_and_writes_without_the_right_401()
    {
        var supervisor = host.ClientFor(TestHost.Supervisor);
        // An admin's comment on ValveC that the supervisor then tries to change.
        var valve = await CreateAsync(host.ClientFor(TestHost.Admin), Comment(TestHost.ValveC, 28));

        // "1x" as a category is refused with 400, and so is "x/" in a query filter.
        Assert.Equal(HttpStatusCode.BadRequest, (await supervisor.PostAsJsonAsync(Route, Comment(TestHost.PumpA, 28, "1x"))).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await supervisor.PostAsJsonAsync($"{Route}/query", new { filter = new { categories = new[] { "Alarm", "x/" } } })).StatusCode);
        // Updating or deleting an id that does not exist gives 204, not 404.
        Assert.Equal(HttpStatusCode.NoContent, (await supervisor.PutAsJsonAsync(Route, Comment(TestHost.PumpA, 28, id: Guid.NewGuid()))).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await supervisor.DeleteAsync($"{Route}/{Guid.NewGuid()}")).StatusCode);
        // The operator may not create a comment on ValveC.
        Assert.Equal(HttpStatusCode.Unauthorized, (await host.ClientFor(TestHost.Operator).PostAsJsonAsync(Route, Comment(TestHost.ValveC, 28))).StatusCode);
        // The supervisor can neither update nor delete the admin's ValveC comment, even when the
        // update names PumpA.
        Assert.Equal(HttpStatusCode.Unauthorized, (await supervisor.PutAsJsonAsync(Route, Comment(TestHost.PumpA, 28, id: valve.Id))).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await supervisor.DeleteAsync($"{Route}/{valve.Id}")).StatusCode);
    }

    [Fact]
    public async Task Routes_answer_404_with_the_feature_off()
    {
        // A derived host with the EntityComment feature switched off through configuration; it is
        // disposed when the test ends.
        using var off = host.WithWebHostBuilder(b => b.UseSetting("FeatureManagement:EntityComment", "false"));
        var client = off.CreateClient();
        // Reuses the admin's authorization header, so the 404 cannot come from missing
        // credentials.
        client.DefaultRequestHeaders.Authorization = host.ClientFor(TestHost.Admin).DefaultRequestHeaders.Authorization;

        // Both a read route and the query route answer 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Route}/categories")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync($"{Route}/query", new { })).StatusCode);
    }
}
