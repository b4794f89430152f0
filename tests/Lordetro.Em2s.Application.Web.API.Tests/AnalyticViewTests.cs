/*
 * Exercises the analytic view endpoints over HTTP with several users. The tests cover saving and
 * updating views with every kind of period, the right needed for public views, the owner-only rule
 * for private views, 404 and 400 answers, and the per-user view tree of a node. Two helpers build
 * a view body and save a fresh view, and each test reads results back as JsonNode.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lordetro.Em2s.Application.Web.API.Tests;

public class AnalyticViewTests : IClassFixture<TestHost>
{
    private const string Route = "api/em2s.platform/AnalyticView";
    private readonly TestHost host;

    public AnalyticViewTests(TestHost host) => this.host = host;

    /// <summary>
    /// The owner sent here is ignored: the stored owner becomes the signed-in user, as the first
    /// test asserts. When no period is given, a type 1 period with a relativePeriod field is used,
    /// so every view sent by this helper has a typed period.
    /// </summary>
    private static object View(Guid id, Guid nodeId, bool isPublic = false, object period = null, string name = "view") =>
        new { id, name, owner = "someone", isPublic, hierarchyNodeId = nodeId, period = period ?? new { type = 1, relativePeriod = "P1D" } };

    /// <summary>
    /// Saves under a new random id and throws on any non-success status, so callers receive only
    /// ids that were really stored.
    /// </summary>
    private static async Task<Guid> Save(HttpClient client, Guid nodeId, bool isPublic = false)
    {
        var id = Guid.NewGuid();
        (await client.PostAsJsonAsync(Route, View(id, nodeId, isPublic))).EnsureSuccessStatusCode();
        return id;
    }

    [Fact]
    public async Task A_saved_view_keeps_its_period_and_chart_and_belongs_to_the_signed_in_user()
    {
        var supervisor = host.ClientFor(TestHost.Supervisor);
        // Four period shapes, each carrying only the fields of its own type. Every one must
        // round-trip unchanged through save and read.
        object[] periods =
        [
            new { type = 0, start = "2026-12-01T00:00:00+00:00", end = "2026-12-02T00:00:00+00:00" },
            new { type = 1, relativePeriod = "P7D" },
            new { type = 10, reference = "2026-12-01T03:00:00+00:00", observedDuration = "PT3H" },
            new { type = 11, reference = "2026-12-01T03:00:00+00:00", forecastDuration = "PT2H" },
        ];
        // Each period is saved twice under the same id, which checks that a second save with a
        // known id updates the view instead of adding one.
        foreach (var period in periods)
        {
            var id = Guid.NewGuid();
            // An anonymous object is used so that the `with` expression below can copy it and
            // change only the name.
            var view = new { id, name = "trend", owner = "someone", hierarchyNodeId = TestHost.PumpB, period, chartConfiguration = new { series = new[] { "flow" }, zoom = 2 } };
            (await supervisor.PostAsJsonAsync(Route, view)).EnsureSuccessStatusCode();
            (await supervisor.PostAsJsonAsync(Route, view with { name = "trend 2" })).EnsureSuccessStatusCode();

            var stored = await supervisor.GetFromJsonAsync<JsonNode>($"{Route}/{id}");
            Assert.Equal("trend 2", (string)stored["name"]);
            // The owner field reads back as the supervisor's login, not the "someone" that was
            // sent.
            Assert.Equal(TestHost.Supervisor, (string)stored["owner"]);
            Assert.Equal(2, (int)stored["chartConfiguration"]["zoom"]);
            // The period is serialized with web (camelCase) options, and each field's JSON text is
            // compared with the stored one, so names, numbers and date strings must come back
            // verbatim. Extra stored fields are allowed.
            foreach (var field in JsonSerializer.SerializeToNode(period, JsonSerializerOptions.Web).AsObject())
                Assert.Equal(field.Value.ToJsonString(), stored["period"][field.Key].ToJsonString());
        }
    }

    [Fact]
    public async Task Public_views_need_public_view_edition_on_their_nodes()
    {
        var supervisor = host.ClientFor(TestHost.Supervisor);
        // The admin creates a public view on South Plant for the supervisor to try to take over
        // below.
        var southPublic = await Save(host.ClientFor(TestHost.Admin), TestHost.SouthPlant, true);

        // The operator may not create a public view on South Plant.
        Assert.Equal(HttpStatusCode.Forbidden, (await host.ClientFor(TestHost.Operator).PostAsJsonAsync(Route, View(Guid.NewGuid(), TestHost.SouthPlant, true))).StatusCode);
        // Reusing the admin's view id while moving it to North Plant is still refused to the
        // supervisor.
        Assert.Equal(HttpStatusCode.Forbidden, (await supervisor.PostAsJsonAsync(Route, View(southPublic, TestHost.NorthPlant, true))).StatusCode);
        // The same operator may create a private view on that node, so only the public flag
        // demands the extra right.
        Assert.Equal(HttpStatusCode.OK, (await host.ClientFor(TestHost.Operator).PostAsJsonAsync(Route, View(Guid.NewGuid(), TestHost.SouthPlant))).StatusCode);
    }

    [Fact]
    public async Task A_private_view_is_read_renamed_and_deleted_by_its_owner_alone()
    {
        var supervisor = host.ClientFor(TestHost.Supervisor);
        var other = host.ClientFor(TestHost.Operator);
        var id = await Save(supervisor, TestHost.PumpB);
        var info = new { id, name = "renamed", description = "flows" };

        // Another user is refused on every operation against the supervisor's private view: read,
        // rename, delete, and overwrite by saving under the same id.
        Assert.Equal(HttpStatusCode.Forbidden, (await other.GetAsync($"{Route}/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await other.PostAsJsonAsync($"{Route}/info", info)).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await other.DeleteAsync($"{Route}/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await other.PostAsJsonAsync(Route, View(id, TestHost.SouthPlant))).StatusCode);
        // The info route returns the updated view, and the description it set is visible on the
        // next read.
        var renamed = await (await supervisor.PostAsJsonAsync($"{Route}/info", info)).Content.ReadFromJsonAsync<JsonNode>();
        Assert.Equal("renamed", (string)renamed["name"]);
        Assert.Equal("flows", (string)(await supervisor.GetFromJsonAsync<JsonNode>($"{Route}/{id}"))["description"]);
        // Deletion answers 204, and afterwards the id is unknown (404).
        Assert.Equal(HttpStatusCode.NoContent, (await supervisor.DeleteAsync($"{Route}/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await supervisor.GetAsync($"{Route}/{id}")).StatusCode);
    }

    [Fact]
    public async Task Unknown_ids_give_404_and_a_period_without_type_gives_400()
    {
        var supervisor = host.ClientFor(TestHost.Supervisor);
        var unknown = Guid.NewGuid();

        // An unknown id gives 404 on read, delete, rename and the tree route alike.
        Assert.Equal(HttpStatusCode.NotFound, (await supervisor.GetAsync($"{Route}/{unknown}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await supervisor.DeleteAsync($"{Route}/{unknown}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await supervisor.PostAsJsonAsync($"{Route}/info", new { id = unknown, name = "x" })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await supervisor.GetAsync($"{Route}/all/{unknown}")).StatusCode);
        // The id is unknown here too, yet the answer is 400 because the period lacks its type.
        Assert.Equal(HttpStatusCode.BadRequest, (await supervisor.PostAsJsonAsync(Route, View(unknown, TestHost.PumpB, period: new { relativePeriod = "P1D" }))).StatusCode);
    }

    [Fact]
    public async Task The_view_tree_holds_the_users_own_and_the_public_views_of_the_subtree_without_empty_branches()
    {
        var admin = host.ClientFor(TestHost.Admin);
        // Seeds one public view on North Plant, one private admin view on Pump B and one private
        // supervisor view on Pump B.
        var northPublic = await Save(admin, TestHost.NorthPlant, true);
        var adminsPrivate = await Save(admin, TestHost.PumpB);
        var own = await Save(host.ClientFor(TestHost.Supervisor), TestHost.PumpB);

        var tree = await host.ClientFor(TestHost.Supervisor).GetFromJsonAsync<JsonNode>($"{Route}/all/{TestHost.NorthPlant}");
        // The operator asks for North Plant's tree; other tests show he has no access there.
        var refused = await host.ClientFor(TestHost.Operator).GetFromJsonAsync<JsonNode>($"{Route}/all/{TestHost.NorthPlant}");

        // Collects the ids of the views attached directly to one tree node.
        Guid[] Ids(JsonNode node) => node["views"].AsArray().Select(v => (Guid)v["id"]).ToArray();
        Assert.Contains(northPublic, Ids(tree));
        Assert.True((bool)tree["canManagePublicView"]);
        // Pump B is the only child because the other branches under North Plant hold no visible
        // view and are pruned.
        var pumpB = Assert.Single(tree["children"].AsArray());
        Assert.Equal(TestHost.PumpB, (Guid)pumpB["node"]["id"]);
        Assert.Contains(own, Ids(pumpB));
        // Another user's private view never appears, even on a node the reader can see.
        Assert.DoesNotContain(adminsPrivate, Ids(pumpB));
        Assert.True((bool)pumpB["canManagePublicView"]);
        // A user without rights on the node gets an empty root: no views, no children array, and
        // no public-view right.
        Assert.Empty(Ids(refused));
        Assert.Null(refused["children"]);
        Assert.False((bool)refused["canManagePublicView"]);
    }
}
