/*
 * Checks the settings endpoint and OpenAPI documents: the menu is filtered by each user's grants,
 * stored user settings belong to the caller, categories come from the registrations, and callers
 * without valid credentials are refused. MenuIds flattens the nested menu into ids for the
 * membership assertions.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Lordetro.Em2s.Application.Web.API.Tests;

public class SettingsTests : IClassFixture<TestHost>
{
    private const string Route = "api/em2s.platform/Settings";
    private readonly TestHost host;

    public SettingsTests(TestHost host) => this.host = host;

    /// <summary>
    /// Lists ids depth first, parent before children. It calls AsArray on every item's "children",
    /// so each menu item must carry a children array, even an empty one, or the walk throws.
    /// </summary>
    private static IEnumerable<string> MenuIds(JsonNode items) =>
        items.AsArray().SelectMany(i => new[] { (string)i["id"] }.Concat(MenuIds(i["children"])));

    [Fact]
    public async Task Settings_hold_the_menu_the_user_is_granted_and_the_configured_settings()
    {
        var admin = await host.ClientFor(TestHost.Admin).GetFromJsonAsync<JsonNode>(Route);
        var viewer = await host.ClientFor(TestHost.Operator).GetFromJsonAsync<JsonNode>(Route);

        var adminMenu = MenuIds(admin["menuItems"]).ToList();
        var viewerMenu = MenuIds(viewer["menuItems"]).ToList();
        // The first id in depth-first order is the first top-level item.
        Assert.Equal("core.dashboard", adminMenu[0]);
        Assert.Contains("core.administration.users", adminMenu);
        Assert.Contains("core.administration.audit", adminMenu);
        Assert.Contains("site.reports", adminMenu);
        Assert.Contains("site.trends", viewerMenu);
        // The operator sees site.trends but neither the administration nor the acquisition menus
        // nor the reports.
        Assert.DoesNotContain("core.administration", viewerMenu);
        Assert.DoesNotContain("core.acquisition", viewerMenu);
        Assert.DoesNotContain("site.reports", viewerMenu);
        // Single searches only the top level, so the documentation item must sit there exactly
        // once.
        Assert.Equal("https://docs.example.org/", (string)admin["menuItems"].AsArray().Single(i => (string)i["id"] == "site.documentation")["externalUrl"]);
        Assert.Equal("culture", (string)admin["userSettingCategories"][0]["id"]);
        Assert.Equal("Help", (string)admin["userMenuItems"][0]["label"]);
        Assert.True((bool)admin["workspaceSettings"]["enableDataEdition"]);
        Assert.True((bool)admin["isEntityCommentEnabled"]);
        Assert.StartsWith("EM2S : ", (string)admin["versionNumbers"][0]);
    }

    [Fact]
    public async Task Stored_settings_are_the_signed_in_users_own()
    {
        var supervisor = host.ClientFor(TestHost.Supervisor);
        // The body is stored as the supervisor's own settings object.
        var response = await supervisor.PutAsJsonAsync(Route, new { culture = "fr-FR", theme = "dark" });
        response.EnsureSuccessStatusCode();

        var stored = await supervisor.GetFromJsonAsync<JsonNode>(Route);
        var other = await host.ClientFor(TestHost.Operator).GetFromJsonAsync<JsonNode>(Route);
        Assert.Equal("fr-FR", (string)stored["userSettings"]["culture"]);
        Assert.Equal("dark", (string)stored["userSettings"]["theme"]);
        // The operator has stored nothing, so their userSettings is null rather than an empty
        // object.
        Assert.Null(other["userSettings"]);
    }

    [Fact]
    public async Task Categories_are_the_registered_ones()
    {
        var categories = await host.ClientFor(TestHost.Operator).GetFromJsonAsync<JsonArray>(Route + "/categories");

        Assert.Equal(["culture"], categories.Select(c => (string)c["id"]));
    }

    [Fact]
    public async Task Anonymous_callers_and_bad_passwords_are_refused()
    {
        // A client without credentials and a valid user with a wrong password both get 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await host.CreateClient().GetAsync(Route)).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await host.ClientFor(TestHost.Admin, "wrong").GetAsync(Route)).StatusCode);
    }

    [Fact]
    public async Task Each_declared_OpenAPI_document_lists_the_routes_of_its_group()
    {
        // The OpenAPI documents are fetched without credentials.
        var client = host.CreateClient();
        var common = await client.GetFromJsonAsync<JsonNode>("/openapi/em2s.common.v1.json");
        var dashboard = await client.GetFromJsonAsync<JsonNode>("/openapi/em2s.dashboard.v1.json");

        Assert.Equal("EM2S Application (Common)", (string)common["info"]["title"]);
        Assert.Contains("/api/em2s.platform/Settings", common["paths"].AsObject().Select(p => p.Key));
        // Each route belongs to one group, so Settings appears in the common document and not in
        // the dashboard one.
        Assert.DoesNotContain("/api/em2s.platform/Settings", dashboard["paths"].AsObject().Select(p => p.Key));
        Assert.Contains(dashboard["paths"].AsObject(), p => p.Key.StartsWith("/api/em2s.platform/Dashboard"));
    }
}
