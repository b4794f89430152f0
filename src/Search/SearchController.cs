using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Em2s.Application.Search;

namespace Lordetro.Em2s.Application.Web.API.Search
{
    /// <summary>
    /// Controller to launch the different searches.
    /// </summary>
    [ApiController]
    [Route("api/em2s.platform/[controller]")]
    [ApiExplorerSettings(GroupName = ApiGroupNames.CommonV1)]
    public class SearchController
    {
        /// <summary>
        /// All searches go through this service, which chooses the source from the query.
        /// </summary>
        private readonly ISearchService searchService;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="searchService"></param>
        public SearchController(ISearchService searchService)
        {
            this.searchService = searchService;
        }

        /// <summary>
        /// Executes a search with the provided search query.
        /// </summary>
        /// <param name="query">Search query definition.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Task to be awaited with the search result.</returns>
        public Task<SearchResult> SearchAsync(SearchQuery query, CancellationToken cancellationToken = default)
        {
            // The query's context picks the source; an unknown source leads to an
            // InvalidOperationException.
            return this.searchService.SearchAsync(query, cancellationToken);
        }
    }
}
