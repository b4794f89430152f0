using Microsoft.AspNetCore.SignalR;
using System.Collections.Concurrent;
using System.Security.Claims;

namespace Lordetro.Em2s.Application.Web.API.Tasks;

/// <summary>
/// Represents a signalR hub used for tasks management.
/// </summary>
internal sealed class TaskHub : Hub<ITaskHubClient>
{
    /// <summary>
    /// Static so that the gateway, which has no hub instance, can read it; keyed by connection id,
    /// one entry per open connection.
    /// </summary>
    private static readonly ConcurrentDictionary<string, ClaimsPrincipal> ConnectedUsersValue = new();

    /// <summary>
    /// Gets the collection of connected users.
    /// </summary>
    /// <returns>Gets a collection of connected users.</returns>
    public static IReadOnlyCollection<ClaimsPrincipal> GetConnectedUsers() => ConnectedUsersValue.Values.DistinctBy(user => user.Identity!.Name).ToArray();

    /// <inheritdoc />
    public override Task OnConnectedAsync()
    {
        // Connections without a name are not tracked and so never get events; a user with several
        // connections is listed once.
        if (!string.IsNullOrWhiteSpace(Context.User?.Identity?.Name))
            ConnectedUsersValue[Context.ConnectionId] = Context.User;
        return base.OnConnectedAsync();
    }

    /// <inheritdoc />
    public override Task OnDisconnectedAsync(Exception exception)
    {
        if (!string.IsNullOrWhiteSpace(Context.User?.Identity?.Name))
            ConnectedUsersValue.TryRemove(Context.ConnectionId, out _);
        return base.OnDisconnectedAsync(exception);
    }
}
