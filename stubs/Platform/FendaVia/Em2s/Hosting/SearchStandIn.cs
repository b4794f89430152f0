// Stand-in for the missing platform: the search source that the platform hands in (entities of the seed data, by name).
using Lordetro.Em2s.Application.Search;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

/// <summary>The entities whose name holds the query's text (ignoring case), by name, at most <see cref="SearchQuery.MaxResults"/>.</summary>
public class EntitySearchSource : ISearchSource
{
    private readonly EntityStore entityStore;

    public EntitySearchSource(EntityStore entityStore) => this.entityStore = entityStore;

    public Task<SearchResult> SearchAsync(SearchQuery query, CancellationToken cancellationToken = default) => Task.FromResult(new SearchResult
    {
        Items = entityStore.Entities
            .Where(e => !string.IsNullOrWhiteSpace(query.Text) && e.Name?.Contains(query.Text.Trim(), StringComparison.OrdinalIgnoreCase) == true)
            .OrderBy(e => e.Name)
            .Take(query.MaxResults ?? int.MaxValue)
            .Select(e => new SearchResultItem { Id = e.Id, Name = e.Name, Type = e.GetType().Name, Path = e.GetPath() })
            .ToList()
    });
}

internal static class SearchStandInServiceCollectionExtensions
{
    public const string SourceName = "em2s.entities";

    public static IServiceCollection AddSearchStandIn(this IServiceCollection services) => services
        .AddSingleton<EntitySearchSource>()
        .Configure<SearchSourceProviderOptions>(SourceName, options => options.SourceType = typeof(EntitySearchSource));
}
