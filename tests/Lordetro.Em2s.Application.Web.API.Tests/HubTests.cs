using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.SignalR.Client;

namespace Lordetro.Em2s.Application.Web.API.Tests;

// The task hub keeps its connected users in a static list, so its tests do not run beside each other.
[Collection("Task hub")]
public class HubTests : IClassFixture<TestHost>
{
    private readonly TestHost host;

    public HubTests(TestHost host) => this.host = host;

    [Theory]
    [InlineData("hubs/em2s.entity-comment")]
    [InlineData("hubs/em2s.task")]
    [InlineData("hubs/em2s.dashboard")]
    public async Task Mapped_hubs_accept_connections(string path)
    {
        var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes("operator:operator-pass"));
        await using var connection = new HubConnectionBuilder()
            .WithUrl(new Uri(host.Server.BaseAddress, path), options =>
            {
                options.HttpMessageHandlerFactory = _ => host.Server.CreateHandler();
                options.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.LongPolling;
                options.Headers["Authorization"] = new AuthenticationHeaderValue("Basic", credentials).ToString();
            })
            .Build();

        await connection.StartAsync();

        Assert.Equal(HubConnectionState.Connected, connection.State);
    }
}
