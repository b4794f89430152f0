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
        await using var connection = host.HubFor(TestHost.Operator, path);

        await connection.StartAsync();

        Assert.Equal(HubConnectionState.Connected, connection.State);
    }
}
