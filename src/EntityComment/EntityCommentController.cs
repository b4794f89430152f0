using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Lordetro.Em2s.Application.EntityComment;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.Web;


namespace Lordetro.Em2s.Application.Web.API.EntityComment
{
    /// <summary>
    /// Controller that handles operations related to entity comments.
    /// </summary>
    /// <remarks>
    /// Initializes a new instance of the <see cref="EntityCommentController"/> class.
    /// </remarks>
    /// <param name="entityCommentService">The service used to manage entity comments.</param>
    /// <param name="hubContext">The hub context used for SignalR communication.</param>
    [ApiController]
    [Route("api/em2s.platform/[controller]")]
    [ApiExplorerSettings(GroupName = ApiGroupNames.EntityCommentV1)]
    [IsFeatureEnabled("EntityComment")]
    public class EntityCommentController(IEntityCommentService entityCommentService, IHubContext<EntityCommentHub, IEntityCommentHubClient> hubContext) : ControllerBase
    {
        private readonly IEntityCommentService entityCommentService = entityCommentService;
        private readonly IHubContext<EntityCommentHub, IEntityCommentHubClient> hubContext = hubContext;



        /// <summary>
        /// Retrieves entity comments based on the specified search criteria.
        /// </summary>
        /// <param name="criteria">The search criteria used to filter the entity comments.</param>
        /// <param name="cancellationToken">An optional token to cancel the operation.</param>
        /// <returns>
        /// Returns an ActionResult containing a collection of entity comments matching the criteria.
        /// </returns>
        [HttpPost("query")]
        public async Task<ActionResult<EntityCommentsResultDto>> GetEntityCommentsAsync([FromBody] EntityCommentCriteriaDto criteria, CancellationToken cancellationToken = default)
        {
            // Criteria are mapped from the DTO to the service's model before the query; the result
            // is mapped back so the service types never reach the wire.
            var result = await this.entityCommentService.GetCommentsAsync(criteria.FromDto(), cancellationToken);

            return Ok(result.ToDto());
        }


        /// <summary>
        /// Retrieves the list of entity comment categories.
        /// </summary>
        /// <returns>
        /// Returns an ActionResult containing a collection of categories.
        /// </returns>
        [HttpGet("categories")]
        public async Task<ActionResult<IReadOnlyCollection<string>>> GetEntityCommentCategoriesAsync()
        {
            // Categories come back as plain strings and are returned as they stand, without
            // mapping or a cancellation token.
            var result = await this.entityCommentService.GetCategoriesAsync();

            return Ok(result);
        }



        /// <summary>
        /// Creates a new entity comment.
        /// </summary>
        /// <param name="comment">The comment data transfer object containing comment details.</param>
        /// <param name="hierarchyName">The optional name of the hierarchy to which the comment belongs.</param>
        /// <param name="hubConnectionId">The optional connection ID for the SignalR hub to send notifications about the creation.</param>
        /// <param name="cancellationToken">An optional token to cancel the operation.</param>
        /// <returns>
        /// Returns an ActionResult containing the created entity comment.
        /// </returns>
        [HttpPost]
        public async Task<ActionResult<EntityCommentDto>> CreateEntityCommentAsync([FromBody] BasicEntityCommentDto comment, [FromQuery] string? hierarchyName = null, [FromHeader(Name = EntityCommentHub.ConnectionIdHeaderName)] string? hubConnectionId = null, CancellationToken cancellationToken = default)
        {
            // A missing query value falls back to the navigation hierarchy, so omitting it always
            // targets that hierarchy rather than failing.
            hierarchyName ??= DefaultHierarchyDefinitions.NavigationHierarchy;

            try
            {
                // The hub notice is sent only after the service call succeeds; if creation throws,
                // no client hears of a comment that does not exist.
                var result = await this.entityCommentService.CreateAsync(comment.FromDto(), hierarchyName, cancellationToken);

                // AllExcept skips the caller's own connection so the client that made the change
                // does not receive an echo of it. With no header, the empty string matches no
                // connection, so every connected client is notified, including the caller.
                await this.hubContext.Clients.AllExcept(hubConnectionId ?? string.Empty).OnEntityCommentCreated(result.ToUltraLightDto());

                return Ok(result.ToDto());
            }
            catch (UnauthorizedAccessException)
            {
                return Unauthorized();
            }
        }



        /// <summary>
        /// Updates an existing entity comment.
        /// </summary>
        /// <param name="comment">The comment data transfer object containing updated comment details.</param>
        /// <param name="hierarchyName">The optional name of the hierarchy to which the comment belongs.</param>
        /// <param name="hubConnectionId">The optional connection ID for the SignalR hub to send notifications about the update.</param>
        /// <param name="cancellationToken">An optional token to cancel the operation.</param>
        /// <returns>
        /// Returns an ActionResult containing the updated entity comment.
        /// </returns>
        [HttpPut]
        public async Task<ActionResult<EntityCommentDto>> UpdateEntityCommentAsync([FromBody] BasicEntityCommentDto comment, [FromQuery] string? hierarchyName = null, [FromHeader(Name = EntityCommentHub.ConnectionIdHeaderName)] string? hubConnectionId = null, CancellationToken cancellationToken = default)
        {
            // Same default as create; after this line hierarchyName is non-null, which the
            // null-forgiving operator below relies on.
            hierarchyName ??= DefaultHierarchyDefinitions.NavigationHierarchy;

            try
            {
                var result = await this.entityCommentService.UpdateAsync(comment.FromDto(), hierarchyName!, cancellationToken);

                await this.hubContext.Clients
                    .AllExcept(hubConnectionId ?? string.Empty)
                    .OnEntityCommentUpdated(result.ToUltraLightDto());

                return Ok(result.ToDto());
            }
            catch (NotFoundException)
            {
                // A missing comment yields 204 with no body rather than 404, so callers must treat
                // an empty answer as "nothing was updated". No notice is broadcast in that case.
                return NoContent();
            }
            catch (UnauthorizedAccessException)
            {
                return Unauthorized();
            }
        }


        /// <summary>
        /// Deletes a specific comment by its unique identifier.
        /// </summary>
        /// <param name="commentId">The unique identifier of the comment that to be deleted.</param>
        /// <param name="hierarchyName">The optional name of the hierarchy to which the comment belongs.</param>
        /// <param name="hubConnectionId">The optional connection ID for the SignalR hub to send notifications about the deletion.</param>
        /// <param name="cancellationToken">An optional token to cancel the operation.</param>
        /// <returns>
        /// Returns an ActionResult containing the deleted entity comment.
        /// </returns>
        [HttpDelete("{commentId:guid}")]
        public async Task<ActionResult<UltraLightEntityCommentDto>> DeleteCommentAsync(Guid commentId, [FromQuery] string? hierarchyName = null, [FromHeader(Name = EntityCommentHub.ConnectionIdHeaderName)] string? hubConnectionId = null, CancellationToken cancellationToken = default)
        {
            hierarchyName ??= DefaultHierarchyDefinitions.NavigationHierarchy;

            try
            {
                var result = await this.entityCommentService.DeleteAsync(commentId, hierarchyName, cancellationToken);

                // The lightweight form is built once and used both for the broadcast and the
                // response, so listeners and the caller see the same payload.
                var ultraLightComment = result.ToUltraLightDto();

                await this.hubContext.Clients.AllExcept(hubConnectionId ?? string.Empty).OnEntityCommentDeleted(ultraLightComment);

                return Ok(ultraLightComment);
            }
            catch (NotFoundException)
            {
                // As with update, deleting a comment that is not found answers 204 and sends no
                // hub notice.
                return NoContent();
            }
            catch (UnauthorizedAccessException)
            {
                return Unauthorized();
            }
        }


        /// <summary>
        /// Deletes all comments asynchronously.
        /// </summary>
        /// <param name="criteria">The criteria used to filter the comments to delete.</param>
        /// <param name="hubConnectionId">The optional connection ID for the SignalR hub to send notifications about the deletion.</param>
        /// <param name="cancellationToken">An optional token to cancel the operation.</param>
        /// <returns>
        /// Returns an ActionResult containing all deleted entity comments.
        /// </returns>
        [HttpDelete]
        public async Task<ActionResult<IReadOnlyCollection<UltraLightEntityCommentDto>>> DeleteAllCommentsAsync([FromBody] EntityCommentCriteriaDto criteria, [FromHeader(Name = EntityCommentHub.ConnectionIdHeaderName)] string? hubConnectionId = null, CancellationToken cancellationToken = default)
        {
            // Unlike the single-item actions, this one catches neither NotFoundException nor
            // UnauthorizedAccessException, and it takes no hierarchy name; an empty match gives an
            // empty array, which is still broadcast to the other clients.
            var result = await this.entityCommentService.DeleteAllAsync(criteria.FromDto(), cancellationToken);

            // Materialised with ToArray so the projection runs once, not again for the broadcast
            // and again for the response.
            var ultraLightComments = result.Select(c => c.ToUltraLightDto()).ToArray();

            await this.hubContext.Clients.AllExcept(hubConnectionId ?? string.Empty).OnEntityCommentsDeleted(ultraLightComments);

            return Ok(ultraLightComments);
        }


        /// <summary>
        /// Exports entity comments based on the specified search criteria to an xlsx file.
        /// </summary>
        /// <param name="criteria">The search criteria used to filter the entity comments.</param>
        /// <param name="cancellationToken">An optional token to cancel the operation.</param>
        /// <returns>A file containing the exported entity comments.</returns>
        [HttpPost("export")]
        public async Task<FileStreamResult> ExportCommentsAsync([FromBody] EntityCommentExportCriteriaDto criteria, CancellationToken cancellationToken = default)
        {
            var ms = new MemoryStream();
            var fileName = await this.entityCommentService.ExportCommentsAsync(ms, criteria.FromDto(), cancellationToken);

            // The service writes into the stream and leaves the position at its end; rewinding to
            // 0 is needed or the response body would be empty. The stream is not disposed here
            // because FileStreamResult disposes it after sending.
            ms.Position = 0;

            // Sent as a generic binary type; the file name comes from the service, so the
            // extension seen by the client depends on it.
            return File(ms, "application/octet-stream", fileName);
        }
    }
}
