/*
 * Client contract for entity comment notifications: one call each for creation, update and
 * deletion, plus a bulk deletion call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.EntityComment;

public interface IEntityCommentHubClient
{
    Task OnEntityCommentCreated(UltraLightEntityCommentDto notification);
    Task OnEntityCommentUpdated(UltraLightEntityCommentDto notification);
    Task OnEntityCommentDeleted(UltraLightEntityCommentDto notification);
    /// <summary>
    /// A bulk deletion arrives as a single call carrying a read-only collection rather than one
    /// call per comment.
    /// </summary>
    Task OnEntityCommentsDeleted(IReadOnlyCollection<UltraLightEntityCommentDto> notifications);
}
