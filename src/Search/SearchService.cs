/*
 * Routes a search query to the search source named in its context, resolved through the source
 * provider, and returns that source's result task unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Lordetro.Em2s.Application.Search;

namespace Lordetro.Em2s.Application.Web.API.Search
{
    internal class SearchService : ISearchService
    {
        private readonly ISearchSourceProvider searchSourceProvider;

        public SearchService(ISearchSourceProvider searchSourceProvider)
        {
            this.searchSourceProvider = searchSourceProvider;
        }

        public Task<SearchResult> SearchAsync(SearchQuery query, CancellationToken cancellationToken = default)
        {
            // A null query or a null Context throws here, before any source is chosen.
            var searchSource = searchSourceProvider.Get(query.Context.Source);
            return searchSource.SearchAsync(query, cancellationToken);
        }
    }
}
