/*
 * Returns the search source that matches a source name.
 */
using Lordetro.Em2s.Application.Search;

namespace Lordetro.Em2s.Application.Web.API.Search;

internal interface ISearchSourceProvider
{
    ISearchSource Get(string searchSource);
}
