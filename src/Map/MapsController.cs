/*
 * Handles POST requests for map content. It reads the query's source type, gets the matching
 * provider from the content provider manager and returns the content that provider produces. It
 * answers 404 when no provider exists for the type or the provider returns nothing. Each outcome
 * is logged with a bracketed tag made from the source type, hierarchy name, node id and time.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.Map
{
    [Route("api/em2s.platform/[controller]")]
    [ApiController]
    [ApiExplorerSettings(GroupName = ApiGroupNames.MapV1)]
    public class MapsController : ControllerBase
    {
        private readonly IMapContentProviderManager mapContentProviderManager;
        private readonly ILogger<MapsController> logger;

        public MapsController(IMapContentProviderManager mapContentProviderManager,
            ILogger<MapsController> logger)
        {
            this.mapContentProviderManager = mapContentProviderManager;
            this.logger = logger;
        }

        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<ActionResult<MapContent>> GetMapContent([Required] MapContentQuery query, CancellationToken cancellationToken = default)
        {
            // The tag is built before the try block so the catch handler can log it too; it reads
            // query.Source and query.Context directly, so both must be present.
            var logMapId = $"[{query.Source.Type} / {query.Context.HierarchyName} / {query.Context.HierarchyNodeId} / {query.Context.Time}]";
            try
            {
                // MapContentProviderManager throws MapContentProviderNotfoundException for an
                // unknown type; both that exception and a null result end in 404.
                var provider = mapContentProviderManager.GetProvider(query.Source.Type);

                if (provider == null)
                {
                    logger.LogWarning("No map content provider found. {LogMapId}", logMapId);
                    return NotFound();
                }

                // The request's cancellation token is handed to the provider.
                var mapContent = await provider.GetAsync(query, cancellationToken);
                if (mapContent == null)
                {
                    logger.LogWarning("Provider return no map content. {LogMapId}", logMapId);
                    return NotFound();
                }

                logger.LogInformation("Map content collected successfully. {LogMapId}", logMapId);
                return mapContent;
            }
            catch (MapContentProviderNotfoundException)
            {
                // Only the not-found exception becomes 404; a ConfigurationErrorsException for a
                // provider type absent from the container is not caught here.
                logger.LogWarning("No map content provider found. {LogMapId}", logMapId);
                return NotFound();
            }
        }
    }
}
