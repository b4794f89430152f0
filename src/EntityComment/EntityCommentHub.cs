/*
 * SignalR hub typed to entity-comment clients; it declares the connection-id header name.
 */
using Microsoft.AspNetCore.SignalR;

 namespace Lordetro.Em2s.Application.Web.API.EntityComment;

public class EntityCommentHub : Hub<IEntityCommentHubClient>
{
    public const string ConnectionIdHeaderName = "em2s.hub.connection.id";
}
