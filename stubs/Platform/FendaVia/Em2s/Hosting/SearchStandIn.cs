// Stand-in for the missing platform: the search source that the platform hands in (entities of the seed data, by name).
using Lordetro.Em2s.Application.Search;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

public class EntitySearchSource : ISearchSource
{
    public Task<SearchResult> SearchAsync(SearchQuery query, CancellationToken cancellationToken = default) => throw new NotImplementedException();
}

internal static class SearchStandInServiceCollectionExtensions
{
    public const string SourceName = "em2s.entities";

    public static IServiceCollection AddSearchStandIn(this IServiceCollection services) => services
        .AddSingleton<EntitySearchSource>()
        .Configure<SearchSourceProviderOptions>(SourceName, options => options.SourceType = typeof(EntitySearchSource));
}
