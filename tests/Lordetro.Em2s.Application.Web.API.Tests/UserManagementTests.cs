/*
 * Drives the user and profile management endpoints over HTTP with clients signed in by Basic
 * credentials, checking both returned data and status codes. Each test uses its own new user
 * names, which keeps tests that share one class-level host apart. The status codes pinned here are
 * 204 for writes and for lookups that find nobody, and 400 for blank ids, missing fields or
 * mismatched profile ids. They also cover 401 without valid credentials and 403 when the caller
 * lacks the permission or scope.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;

namespace Lordetro.Em2s.Application.Web.API.Tests;

public class UserManagementTests : IClassFixture<TestHost>
{
    private const string Users = "api/em2s.platform/UserManagement";
    private const string Profiles = "api/em2s.platform/profiles-management";
    private readonly TestHost host;

    public UserManagementTests(TestHost host) => this.host = host;

    /// <summary>
    /// Builds the body for creating a user with one profile at one node and the password pass-1
    /// unless another is given. The anonymous property names are the JSON field names the API
    /// reads.
    /// </summary>
    private static object NewUser(string userName, string profile, Guid nodeId, string password = "pass-1") =>
        new { user = new { userName, firstName = "New", profiles = new[] { new { nodeId, profileName = profile } } }, password };

    [Fact]
    public async Task Users_are_created_read_listed_searched_updated_and_deleted()
    {
        var admin = host.ClientFor(TestHost.Admin);

        // The user is created, then a PUT renames it and sends an empty profiles array, which
        // replaces the Viewer profile given at creation.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsJsonAsync(Users, NewUser("carol", "Viewer", TestHost.PumpA))).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.PutAsJsonAsync(Users, new { userName = "carol", firstName = "Carol", email = "carol@example.org", profiles = Array.Empty<object>() })).StatusCode);
        var carol = await admin.GetFromJsonAsync<JsonNode>(Users + "/user/carol");
        var searched = await admin.GetFromJsonAsync<JsonNode>(Users + "/searchUser/carol");
        var listed = await admin.GetFromJsonAsync<JsonArray>(Users);
        // The delete comes last, so each earlier read still sees the user.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.DeleteAsync(Users + "/carol")).StatusCode);

        Assert.Equal("Carol", (string)carol["firstName"]);
        Assert.Empty(carol["profiles"].AsArray());
        Assert.Equal("carol@example.org", (string)searched["email"]);
        Assert.Contains("carol", listed.Select(u => (string)u["userName"]));
        // Once the user is deleted, the lookup answers 204 No Content rather than 404.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.GetAsync(Users + "/user/carol")).StatusCode);
    }

    [Fact]
    public async Task Any_signed_in_user_reads_who_they_are_and_the_settings_but_only_user_managers_list_users()
    {
        var viewer = host.ClientFor(TestHost.Operator);

        // The operator holds no user management rights, yet can read these two endpoints.
        var current = await viewer.GetFromJsonAsync<JsonNode>(Users + "/current");
        var settings = await viewer.GetFromJsonAsync<JsonNode>(Users + "/settings");

        Assert.Equal("operator", (string)current["userName"]);
        // The seeded operator's first profile sits at South Plant.
        Assert.Equal(TestHost.SouthPlant, (Guid)current["profiles"][0]["nodeId"]);
        // The test host reports directory sign-in as enabled.
        Assert.True((bool)settings["isLdapEnabled"]);
        Assert.Equal(HttpStatusCode.Forbidden, (await viewer.GetAsync(Users)).StatusCode);
        // A client without an Authorization header is refused with 401, while the signed-in
        // operator gets 403.
        Assert.Equal(HttpStatusCode.Unauthorized, (await host.CreateClient().GetAsync(Users)).StatusCode);
    }

    [Fact]
    public async Task A_changed_password_signs_in_and_the_old_one_no_longer_does()
    {
        // The admin creates the user with pass-1, which the next call uses to sign in.
        await host.ClientFor(TestHost.Admin).PostAsJsonAsync(Users, NewUser("dave", "Viewer", TestHost.SouthPlant));

        var changed = await host.ClientFor("dave", "pass-1").PutAsJsonAsync(Users + "/changePassword", new { oldPassword = "pass-1", newPassword = "pass-2" });

        Assert.Equal(HttpStatusCode.OK, changed.StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await host.ClientFor("dave", "pass-2").GetAsync(Users + "/current")).StatusCode);
        // The old password now fails to sign in, so the answer is 401 rather than 403.
        Assert.Equal(HttpStatusCode.Unauthorized, (await host.ClientFor("dave", "pass-1").GetAsync(Users)).StatusCode);
        // Omitting oldPassword gives 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await host.ClientFor("dave", "pass-2").PutAsJsonAsync(Users + "/changePassword", new { newPassword = "x" })).StatusCode);
    }

    [Fact]
    public async Task A_user_manager_resets_the_password_of_a_user_they_may_manage()
    {
        var supervisor = host.ClientFor(TestHost.Supervisor);
        // The supervisor creates a user with a Supervisor profile at Pump B, then resets that same
        // user's password.
        await supervisor.PostAsJsonAsync(Users, NewUser("erin", "Supervisor", TestHost.PumpB));

        var reset = await supervisor.PutAsJsonAsync(Users + "/resetPassword", new { userName = "erin", newPassword = "fresh" });

        Assert.Equal(HttpStatusCode.NoContent, reset.StatusCode);
        // Signing in with the new password shows the reset took effect.
        Assert.Equal("erin", (string)(await host.ClientFor("erin", "fresh").GetFromJsonAsync<JsonNode>(Users + "/current"))["userName"]);
    }

    [Fact]
    public async Task Users_are_looked_up_in_the_directory()
    {
        var admin = host.ClientFor(TestHost.Admin);

        var found = await admin.GetFromJsonAsync<JsonNode>(Users + "/userFromLdap/jdoe");

        Assert.Equal("Doe", (string)found["lastName"]);
        // An unknown directory name answers 204 rather than an error.
        Assert.Equal(HttpStatusCode.NoContent, (await admin.GetAsync(Users + "/userFromLdap/nobody")).StatusCode);
    }

    [Fact]
    public async Task A_blank_user_id_gives_400_and_an_unknown_user_204()
    {
        var admin = host.ClientFor(TestHost.Admin);

        // %20 decodes to a single space, which counts as a blank id.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync(Users + "/user/%20")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.GetAsync(Users + "/userFromLdap/%20")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await admin.GetAsync(Users + "/user/nobody")).StatusCode);
    }

    [Fact]
    public async Task A_user_manager_cannot_manage_users_with_profiles_or_roles_they_do_not_hold()
    {
        var supervisor = host.ClientFor(TestHost.Supervisor);

        // Each of these five calls goes beyond the supervisor's scope: a Viewer profile, a node
        // outside it, resetting the operator, and deleting or changing the admin.
        var otherProfile = await supervisor.PostAsJsonAsync(Users, NewUser("frank", "Viewer", TestHost.PumpA));
        var otherNode = await supervisor.PostAsJsonAsync(Users, NewUser("frank", "Supervisor", TestHost.SouthPlant));
        var resetViewer = await supervisor.PutAsJsonAsync(Users + "/resetPassword", new { userName = "operator", newPassword = "x" });
        var deleteAdmin = await supervisor.DeleteAsync(Users + "/admin");
        var stripAdmin = await supervisor.PutAsJsonAsync(Users, new { userName = "admin", roles = 0 });

        Assert.All([otherProfile, otherNode, resetViewer, deleteAdmin, stripAdmin], r => Assert.Equal(HttpStatusCode.Forbidden, r.StatusCode));
        // The PUT tried to set roles to 0, yet the admin read back still has 7.
        Assert.Equal(7, (int)(await host.ClientFor(TestHost.Admin).GetFromJsonAsync<JsonNode>(Users + "/user/admin"))["roles"]);
    }

    [Fact]
    public async Task Profile_settings_list_the_grantable_permissions_and_whether_the_user_may_edit()
    {
        var admin = await host.ClientFor(TestHost.Admin).GetFromJsonAsync<JsonNode>(Profiles + "/settings");
        var supervisor = await host.ClientFor(TestHost.Supervisor).GetFromJsonAsync<JsonNode>(Profiles + "/settings");

        // The admin's permission list includes ManageUser and the admin may edit, while the
        // supervisor may not.
        Assert.Contains("ManageUser", admin["permissions"].AsArray().Select(p => (string)p["id"]));
        Assert.True((bool)admin["canEdit"]);
        Assert.False((bool)supervisor["canEdit"]);
    }

    [Fact]
    public async Task A_created_profile_is_listed_updated_assigned_manageable_and_deleted()
    {
        var admin = host.ClientFor(TestHost.Admin);

        // The new profile's generated id is used in every later call, including as the profile
        // name for the new user.
        var created = await (await admin.PostAsJsonAsync(Profiles + "/profiles", new { displayName = "Auditor", permissions = new[] { "ViewData", "ManageUser" } })).Content.ReadFromJsonAsync<JsonNode>();
        var id = (string)created["id"];
        var updated = await (await admin.PutAsJsonAsync($"{Profiles}/profiles/{id}", new { id, displayName = "Chief auditor", permissions = new[] { "ManageUser" } })).Content.ReadFromJsonAsync<JsonNode>();
        var listed = await admin.GetFromJsonAsync<JsonArray>(Profiles + "/profiles");
        await admin.PostAsJsonAsync(Users, NewUser("gina", id, TestHost.SouthPlant));
        // The new user, holding the ManageUser profile at South Plant, lists South Plant's
        // UserManagement children, and the first node names the new profile as manageable.
        var nodes = await (await host.ClientFor("gina", "pass-1").PostAsJsonAsync("api/em2s.platform/Hierarchy/getChildren", new { hierarchyName = "UserManagement", parentNodeId = TestHost.SouthPlant })).Content.ReadFromJsonAsync<JsonArray>();
        // DELETE answers with a JSON bool telling whether a profile was removed.
        var deleted = await (await admin.DeleteAsync($"{Profiles}/profiles/{id}")).Content.ReadFromJsonAsync<bool>();

        Assert.True((bool)created["userDefined"]);
        Assert.Equal("Chief auditor", (string)updated["displayName"]);
        Assert.Equal(["ManageUser"], listed.Single(p => (string)p["id"] == id)["permissions"].AsArray().Select(p => (string)p));
        Assert.Equal([id], nodes[0]["attributes"]["manageableProfiles"].AsArray().Select(p => (string)p));
        Assert.True(deleted);
        Assert.DoesNotContain(id, (await admin.GetFromJsonAsync<JsonArray>(Profiles + "/profiles")).Select(p => (string)p["id"]));
    }

    [Fact]
    public async Task Built_in_profiles_stay_and_only_super_administrators_change_profiles()
    {
        var admin = host.ClientFor(TestHost.Admin);

        // Updating a built-in profile answers 204, yet its display name stays Viewer, as the last
        // assertion checks.
        var update = await admin.PutAsJsonAsync(Profiles + "/profiles/Viewer", new { id = "Viewer", displayName = "Reader", permissions = new[] { "ViewData" } });
        var delete = await (await admin.DeleteAsync(Profiles + "/profiles/Viewer")).Content.ReadFromJsonAsync<bool>();
        // Deleting a built-in or an unknown profile returns false rather than an error status.
        var unknown = await (await admin.DeleteAsync(Profiles + "/profiles/nothing")).Content.ReadFromJsonAsync<bool>();
        // The body's id must match the route's id; a mismatch gives 400.
        var mismatch = await admin.PutAsJsonAsync(Profiles + "/profiles/Viewer", new { id = "Other", displayName = "Reader", permissions = new[] { "ViewData" } });
        // The supervisor may not create profiles and gets 403.
        var bySupervisor = await host.ClientFor(TestHost.Supervisor).PostAsJsonAsync(Profiles + "/profiles", new { displayName = "Mine", permissions = new[] { "ViewData" } });

        Assert.Equal(HttpStatusCode.NoContent, update.StatusCode);
        Assert.False(delete);
        Assert.False(unknown);
        Assert.Equal(HttpStatusCode.BadRequest, mismatch.StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, bySupervisor.StatusCode);
        Assert.Equal("Viewer", (string)(await admin.GetFromJsonAsync<JsonArray>(Profiles + "/profiles")).Single(p => (string)p["id"] == "Viewer")["displayName"]);
    }
}
