/*
 * Runs a search query asynchronously and returns its result, with optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using Lordetro.Em2s.Application.Search;

namespace Lordetro.Em2s.Application.Web.API.Search;

public interface ISearchService
{
    Task<SearchResult> SearchAsync(SearchQuery query, CancellationToken cancellationToken = default);
}
