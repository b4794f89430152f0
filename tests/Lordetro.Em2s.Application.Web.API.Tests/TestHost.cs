using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Lordetro.Em2s.Application.Web.API.Tests;

/// <summary>
/// The stand-in host, started once per test class, with the seed data's users.
/// </summary>
public sealed class TestHost : WebApplicationFactory<Program>
{
    public const string Admin = "admin";
    public const string Supervisor = "supervisor";
    public const string Operator = "operator";

    public static readonly Guid NorthPlant = new("10000000-0000-0000-0000-000000000001");
    public static readonly Guid SouthPlant = new("10000000-0000-0000-0000-000000000002");
    public static readonly Guid PumpA = new("20000000-0000-0000-0000-000000000001");
    public static readonly Guid PumpB = new("20000000-0000-0000-0000-000000000002");
    public static readonly Guid ValveC = new("20000000-0000-0000-0000-000000000003");
    public static readonly Guid PumpAFlow = new("40000000-0000-0000-0000-000000000001");
    public static readonly Guid PumpAPressure = new("40000000-0000-0000-0000-000000000002");
    public static readonly Guid PumpBFlow = new("40000000-0000-0000-0000-000000000003");
    public static readonly Guid PumpBPower = new("40000000-0000-0000-0000-000000000004");
    public static readonly Guid ValveCPosition = new("40000000-0000-0000-0000-000000000005");

    /// <summary>
    /// A client signed in as the user (with the seed data's password, or the given one).
    /// </summary>
    public HttpClient ClientFor(string userName, string password = null)
    {
        var client = CreateClient();
        var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{userName}:{password ?? userName + "-pass"}"));
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
        return client;
    }
}
