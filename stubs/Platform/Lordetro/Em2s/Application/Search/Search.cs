// Stand-in for the missing platform: the search contracts.
namespace Lordetro.Em2s.Application.Search;

public class SearchContext
{
    public string Source { get; set; }
}

public class SearchQuery
{
    public SearchContext Context { get; set; }

    public string Text { get; set; }

    public int? MaxResults { get; set; }
}

public class SearchResultItem
{
    public Guid Id { get; init; }

    public string Name { get; init; }

    public string Type { get; init; }

    public string Path { get; init; }
}

public class SearchResult
{
    public IReadOnlyList<SearchResultItem> Items { get; init; } = [];
}

public interface ISearchSource
{
    Task<SearchResult> SearchAsync(SearchQuery query, CancellationToken cancellationToken = default);
}

public class SearchSourceProviderOptions
{
    public Type SourceType { get; set; }
}
