using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;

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
        client.DefaultRequestHeaders.Authorization = Credentials(userName, password);
        return client;
    }

    /// <summary>
    /// A connection (not started) to the hub at the path, signed in as the user.
    /// </summary>
    public HubConnection HubFor(string userName, string path) => new HubConnectionBuilder()
        .WithUrl(new Uri(Server.BaseAddress, path), options =>
        {
            options.HttpMessageHandlerFactory = _ => Server.CreateHandler();
            options.Transports = HttpTransportType.LongPolling;
            options.Headers["Authorization"] = Credentials(userName, null).ToString();
        })
        .Build();

    private static AuthenticationHeaderValue Credentials(string userName, string password) =>
        new("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{userName}:{password ?? userName + "-pass"}")));
}

public static class SignedInScope
{
    /// <summary>
    /// Signs the scope's requests in as the user (with the Admin role for the administrator) and gives its services.
    /// </summary>
    public static IServiceProvider SignedIn(this IServiceScope scope, string userName)
    {
        var claims = new List<Claim> { new(ClaimTypes.Name, userName), new(ClaimTypes.NameIdentifier, userName) };
        if (userName == TestHost.Admin)
        {
            claims.Add(new Claim(ClaimTypes.Role, "Admin"));
        }

        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext { User = new ClaimsPrincipal(new ClaimsIdentity(claims, "Basic")), RequestServices = scope.ServiceProvider };
        return scope.ServiceProvider;
    }
}
