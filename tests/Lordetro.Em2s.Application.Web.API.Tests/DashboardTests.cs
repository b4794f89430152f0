/*
 * Exercises the stored-dashboard endpoints over HTTP with admin, supervisor, operator and a user
 * created during a test. The tests cover put, read, query, hierarchy listing, move, delete,
 * create-on-query, read-only and refused access, id and query validation, locking with SignalR
 * notifications, and duplication. The PutAsync helper stores a one-page dashboard and returns what
 * the server kept, so later reads can be compared with it.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR.Client;

namespace Lordetro.Em2s.Application.Web.API.Tests;

public class DashboardTests : IClassFixture<TestHost>
{
    private const string Route = "api/em2s.platform/Dashboard";
    private readonly TestHost host;

    public DashboardTests(TestHost host) => this.host = host;

    /// <summary>
    /// The single widget is sent without an id; the server assigns one, as the first test shows.
    /// </summary>
    private static object Dashboard(Guid id, string name, Guid nodeId, object attributes = null, string[] tags = null) =>
        new { dashboardId = id, name, hierarchyNodeId = nodeId, attributes = attributes ?? new { }, tags = tags ?? [], pages = new[] { new { name = "Main", widgets = new[] { new { name = "Notes", text = "hello" } } } } };

    /// <summary>
    /// Puts to the route of the same id that the body carries, since differing ids are refused with
    /// 400.
    /// </summary>
    private async Task<JsonNode> PutAsync(HttpClient client, Guid id, string name, Guid nodeId, object attributes = null, string[] tags = null)
    {
        var response = await client.PutAsJsonAsync($"{Route}/{id}", Dashboard(id, name, nodeId, attributes, tags));
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<JsonNode>();
    }

    [Fact]
    public async Task Dashboards_are_stored_read_queried_listed_moved_and_deleted()
    {
        var client = host.ClientFor(TestHost.Supervisor);
        var id = Guid.NewGuid();

        // Two dashboards share the "ops" tag but differ in node and "kind" attribute, so the
        // queries below must separate them by attribute and subtree.
        var saved = await PutAsync(client, id, "Pumps", TestHost.PumpA, new { kind = "pumps" }, ["ops"]);
        await PutAsync(client, Guid.NewGuid(), "Another", TestHost.PumpB, new { kind = "other" }, ["ops"]);
        var read = await client.GetFromJsonAsync<JsonNode>($"{Route}/{id}");
        // The query tag " OPS " is padded and upper-cased yet still matches "ops". Querying at
        // North Plant also finds the dashboard stored on Pump A below it.
        var query = await (await client.PostAsJsonAsync($"{Route}/query", new { hierarchyNodeId = TestHost.NorthPlant, customAttributes = new { kind = "pumps" }, tag = " OPS " })).Content.ReadFromJsonAsync<JsonArray>();
        // Pump B's subtree does not contain Pump A, so the "pumps" dashboard is not found there.
        var otherNode = await (await client.PostAsJsonAsync($"{Route}/query", new { hierarchyNodeId = TestHost.PumpB, customAttributes = new { kind = "pumps" } })).Content.ReadFromJsonAsync<JsonArray>();

        // The server-assigned widget id must be a real Guid and stay the same on the next read.
        var widgetId = (string)saved["pages"][0]["widgets"][0]["id"];
        Assert.NotEqual(Guid.Empty, Guid.Parse(widgetId));
        Assert.Equal(widgetId, (string)read["pages"][0]["widgets"][0]["id"]);
        Assert.Equal("hello", (string)read["pages"][0]["widgets"][0]["text"]);
        // The supervisor may edit this dashboard, so it is not read-only.
        Assert.False((bool)read["isReadOnly"]);
        Assert.Equal([id.ToString()], query.Select(d => (string)d["dashboardId"]));
        Assert.Empty(otherNode);

        // The info route renames the dashboard and moves it to Pump B in one call.
        var info = await client.PutAsJsonAsync($"{Route}/info", new { dashboardId = id, name = "A pumps", hierarchyNodeId = TestHost.PumpB });
        info.EnsureSuccessStatusCode();
        var underPumpB = await client.GetFromJsonAsync<JsonArray>($"{Route}/hierarchy/{TestHost.PumpB}");
        var underSite = await client.GetFromJsonAsync<JsonArray>($"{Route}/hierarchy/{TestHost.NorthPlant}");
        // The filter keeps only the two dashboards of this test, since other tests of this class
        // also store dashboards under Pump B.
        Assert.Equal(["A pumps", "Another"], underPumpB.Select(d => (string)d["name"]).Where(n => n is "A pumps" or "Another"));
        // The site's listing includes every dashboard of its descendant Pump B, so listing a node
        // covers its subtree.
        Assert.Equal(underPumpB.Count, underSite.Count(d => (string)d["hierarchyNodeId"] == TestHost.PumpB.ToString()));
        Assert.DoesNotContain(id.ToString(), (await client.GetFromJsonAsync<JsonArray>($"{Route}/hierarchy/{TestHost.PumpA}")).Select(d => (string)d["dashboardId"]));

        // Deletion returns true, and afterwards both reading and deleting the id give 404.
        Assert.True(await (await client.DeleteAsync($"{Route}/{id}")).Content.ReadFromJsonAsync<bool>());
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Route}/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"{Route}/{id}")).StatusCode);
    }

    [Fact]
    public async Task Query_creates_the_missing_dashboard_once()
    {
        var client = host.ClientFor(TestHost.Supervisor);
        // With createIfNotExists, a query that finds nothing stores a new dashboard built from the
        // node, attributes and tag.
        var query = new { hierarchyNodeId = TestHost.PumpA, customAttributes = new { report = "daily" }, tag = "auto", createIfNotExists = true };

        var first = await (await client.PostAsJsonAsync($"{Route}/query", query)).Content.ReadFromJsonAsync<JsonArray>();
        var second = await (await client.PostAsJsonAsync($"{Route}/query", query)).Content.ReadFromJsonAsync<JsonArray>();

        var created = Assert.Single(first);
        Assert.Equal(TestHost.PumpA.ToString(), (string)created["hierarchyNodeId"]);
        Assert.Equal("daily", (string)created["attributes"]["report"]);
        Assert.Equal(["auto"], created["tags"].AsArray().Select(t => (string)t));
        // The second identical query finds the dashboard created by the first one instead of
        // creating another.
        Assert.Equal((string)created["dashboardId"], (string)Assert.Single(second)["dashboardId"]);

        // A user who may not access the node creates nothing there.
        var viewerQuery = new { hierarchyNodeId = TestHost.PumpA, customAttributes = new { report = "viewer" }, createIfNotExists = true };
        Assert.Empty(await (await host.ClientFor(TestHost.Operator).PostAsJsonAsync($"{Route}/query", viewerQuery)).Content.ReadFromJsonAsync<JsonArray>());
        // The supervisor's plain query confirms that the operator's create-on-query stored
        // nothing.
        Assert.Empty(await (await client.PostAsJsonAsync($"{Route}/query", viewerQuery with { createIfNotExists = false })).Content.ReadFromJsonAsync<JsonArray>());
    }

    [Fact]
    public async Task A_dashboard_the_user_may_not_edit_is_read_only_and_one_he_may_not_access_is_refused()
    {
        var admin = host.ClientFor(TestHost.Admin);
        var viewer = host.ClientFor(TestHost.Operator);
        var south = Guid.NewGuid();
        var north = Guid.NewGuid();
        // The admin stores one dashboard on South Plant's Valve C and one on North Plant's Pump A.
        await PutAsync(admin, south, "Valve", TestHost.ValveC);
        await PutAsync(admin, north, "Pump", TestHost.PumpA);

        // The operator may read South Plant dashboards but not edit them, so both the single read
        // and the hierarchy listing mark this one read-only.
        var read = await viewer.GetFromJsonAsync<JsonNode>($"{Route}/{south}");
        Assert.True((bool)read["isReadOnly"]);
        Assert.True((bool)(await viewer.GetFromJsonAsync<JsonArray>($"{Route}/hierarchy/{TestHost.SouthPlant}")).Single(d => (string)d["dashboardId"] == south.ToString())["isReadOnly"]);
        // Every change to the read-only dashboard is refused with 403: overwrite, rename, delete,
        // lock and duplicate.
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.PutAsJsonAsync($"{Route}/{south}", Dashboard(south, "Mine", TestHost.ValveC))).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.PutAsJsonAsync($"{Route}/info", new { dashboardId = south, name = "Mine", hierarchyNodeId = TestHost.ValveC })).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.DeleteAsync($"{Route}/{south}")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.PutAsJsonAsync($"{Route}/{south}/lock", true)).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.PostAsJsonAsync($"{Route}/duplicate", south)).StatusCode);
        // The admin still reads the original name, so the refused calls changed nothing.
        Assert.Equal("Valve", (string)(await admin.GetFromJsonAsync<JsonNode>($"{Route}/{south}"))["name"]);

        // On North Plant a direct read is refused, but the listing and the query just come back
        // empty.
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.GetAsync($"{Route}/{north}")).StatusCode);
        Assert.Empty(await viewer.GetFromJsonAsync<JsonArray>($"{Route}/hierarchy/{TestHost.NorthPlant}"));
        Assert.Empty(await (await viewer.PostAsJsonAsync($"{Route}/query", new { hierarchyNodeId = TestHost.NorthPlant })).Content.ReadFromJsonAsync<JsonArray>());

        // A dashboard the user may edit cannot be moved to a node he may not edit.
        var supervisor = host.ClientFor(TestHost.Supervisor);
        // The supervisor may edit the Pump A dashboard but may not move it to Valve C, whether
        // through the info route or a full put.
        Assert.Equal(HttpStatusCode.Forbidden, (await supervisor.PutAsJsonAsync($"{Route}/info", new { dashboardId = north, name = "Pump", hierarchyNodeId = TestHost.ValveC })).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await supervisor.PutAsJsonAsync($"{Route}/{north}", Dashboard(north, "Pump", TestHost.ValveC))).StatusCode);

        // A user who may edit but not access dashboards on the node locks, copies, changes and deletes none there.
        var editor = (string)(await (await admin.PostAsJsonAsync("api/em2s.platform/profiles-management/profiles", new { displayName = "Editor", permissions = new[] { "DashboardEdition" } })).Content.ReadFromJsonAsync<JsonNode>())["id"];
        // The new user "ed" gets that profile on North Plant only, so he may edit but not access
        // dashboards there.
        await admin.PostAsJsonAsync("api/em2s.platform/UserManagement", new { user = new { userName = "ed", profiles = new[] { new { nodeId = TestHost.NorthPlant, profileName = editor } } }, password = "ed-pass" });
        var ed = host.ClientFor("ed");
        HttpResponseMessage[] refused =
        [
            await ed.PutAsJsonAsync($"{Route}/{north}/lock", true), await ed.PostAsJsonAsync($"{Route}/duplicate", north),
            await ed.PutAsJsonAsync($"{Route}/info", new { dashboardId = north, name = "Mine", hierarchyNodeId = TestHost.PumpA }),
            await ed.PutAsJsonAsync($"{Route}/{north}", Dashboard(north, "Mine", TestHost.PumpA)), await ed.DeleteAsync($"{Route}/{north}")
        ];
        // All five changes by "ed" are refused.
        Assert.All(refused, r => Assert.Equal(HttpStatusCode.Forbidden, r.StatusCode));
        var kept = await admin.GetFromJsonAsync<JsonNode>($"{Route}/{north}");
        // The dashboard kept its name, stayed unlocked and gained no copy, so none of the refused
        // calls had an effect.
        Assert.Equal(("Pump", false), ((string)kept["name"], (bool)kept["isLocked"]));
        Assert.DoesNotContain(await admin.GetFromJsonAsync<JsonArray>($"{Route}/hierarchy/{TestHost.PumpA}"), d => (string)d["name"] == "Copy of Pump");
    }

    [Fact]
    public async Task Mistaken_ids_and_queries_are_refused()
    {
        var client = host.ClientFor(TestHost.Admin);
        var unknown = Guid.NewGuid();

        // The body's dashboard id differs from the route id, which gives 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync($"{Route}/{Guid.NewGuid()}", Dashboard(unknown, "X", TestHost.PumpA))).StatusCode);
        // An unknown id gives 404 on read, rename, lock and duplicate.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{Route}/{unknown}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsJsonAsync($"{Route}/info", new { dashboardId = unknown, name = "X", hierarchyNodeId = TestHost.PumpA })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsJsonAsync($"{Route}/{unknown}/lock", true)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync($"{Route}/duplicate", unknown)).StatusCode);
        // createIfNotExists without custom attributes is refused, and so is a query with no
        // hierarchy node id.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync($"{Route}/query", new { hierarchyNodeId = TestHost.PumpA, createIfNotExists = true })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync($"{Route}/query", new { customAttributes = new { a = "b" } })).StatusCode);
    }

    [Fact]
    public async Task Locking_marks_the_dashboard_with_the_user_and_tells_the_hub_clients()
    {
        var client = host.ClientFor(TestHost.Supervisor);
        var id = Guid.NewGuid();
        await PutAsync(client, id, "Locked", TestHost.PumpA, new { kind = "lock" });
        // The hub handler collects each message and releases the semaphore once, so every
        // WaitAsync below consumes exactly one notification.
        var messages = new List<JsonElement>();
        var received = new SemaphoreSlim(0);
        // `await using` disposes the hub connection when the test ends.
        await using var hub = host.HubFor(TestHost.Supervisor, "hubs/em2s.dashboard");
        hub.On<JsonElement>("UpdateConfigStatus", m =>
        {
            messages.Add(m);
            received.Release();
        });
        // The connection is started before the first lock call so that no notification is missed.
        await hub.StartAsync();

        var locked = await (await client.PutAsJsonAsync($"{Route}/{id}/lock", true)).Content.ReadFromJsonAsync<JsonNode>();
        // Waiting after each call makes the lock message arrive before the unlock request is sent,
        // so messages[0] is the lock and messages[1] the unlock. The 10-second timeout turns a
        // missing message into a failure instead of a hang.
        Assert.True(await received.WaitAsync(TimeSpan.FromSeconds(10)));
        var unlocked = await (await client.PutAsJsonAsync($"{Route}/{id}/lock", false)).Content.ReadFromJsonAsync<JsonNode>();
        Assert.True(await received.WaitAsync(TimeSpan.FromSeconds(10)));

        Assert.True((bool)locked["isLocked"]);
        // Locking adds a "locked-by" attribute with the user's login and keeps the existing
        // attributes.
        Assert.Equal("supervisor", (string)locked["attributes"]["locked-by"]);
        Assert.Equal("lock", (string)locked["attributes"]["kind"]);
        Assert.False((bool)unlocked["isLocked"]);
        // Unlocking removes the "locked-by" attribute, and the stored dashboard reads as unlocked.
        Assert.Null(unlocked["attributes"]["locked-by"]);
        Assert.False((bool)(await client.GetFromJsonAsync<JsonNode>($"{Route}/{id}"))["isLocked"]);
        Assert.True(messages[0].GetProperty("isLock").GetBoolean());
        // A lock message carries an object with lockedBy and dashboardId, while an unlock message
        // carries the bare dashboard id.
        Assert.Equal("supervisor", messages[0].GetProperty("message").GetProperty("lockedBy").GetString());
        Assert.Equal(id, messages[0].GetProperty("message").GetProperty("dashboardId").GetGuid());
        Assert.False(messages[1].GetProperty("isLock").GetBoolean());
        Assert.Equal(id, messages[1].GetProperty("message").GetGuid());
    }

    [Fact]
    public async Task Duplicate_stores_a_copy_named_after_the_original()
    {
        var client = host.ClientFor(TestHost.Supervisor);
        var id = Guid.NewGuid();
        await PutAsync(client, id, "Original", TestHost.PumpB, new { kind = "dup" });

        // Duplication returns no body, only 204.
        Assert.Equal(HttpStatusCode.NoContent, (await client.PostAsJsonAsync($"{Route}/duplicate", id)).StatusCode);

        var both = await (await client.PostAsJsonAsync($"{Route}/query", new { hierarchyNodeId = TestHost.PumpB, customAttributes = new { kind = "dup" } })).Content.ReadFromJsonAsync<JsonArray>();
        // The query returns the copy, prefixed "Copy of ", followed by the original.
        Assert.Equal(["Copy of Original", "Original"], both.Select(d => (string)d["name"]));
        Assert.NotEqual(id.ToString(), (string)both[0]["dashboardId"]);
        // The copy has its own id but the same widget content as the original.
        Assert.Equal((string)both[1]["pages"][0]["widgets"][0]["text"], (string)both[0]["pages"][0]["widgets"][0]["text"]);
    }
}
