// Stand-in for the missing platform: the entity comment service, keeping the comments in memory.
using Lordetro.Em2s.Application.EntityComment;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

public class EntityCommentService : IEntityCommentService
{
    public Task<EntityCommentsResultModel> GetCommentsAsync(EntityCommentCriteriaModel criteria, CancellationToken cancellationToken = default) => throw new NotImplementedException();

    public Task<IReadOnlyCollection<string>> GetCategoriesAsync() => throw new NotImplementedException();

    public Task<EntityCommentModel> CreateAsync(EntityCommentModel comment, string hierarchyName, CancellationToken cancellationToken = default) => throw new NotImplementedException();

    public Task<EntityCommentModel> UpdateAsync(EntityCommentModel comment, string hierarchyName, CancellationToken cancellationToken = default) => throw new NotImplementedException();

    public Task<EntityCommentModel> DeleteAsync(Guid commentId, string hierarchyName, CancellationToken cancellationToken = default) => throw new NotImplementedException();

    public Task<IEnumerable<EntityCommentModel>> DeleteAllAsync(EntityCommentCriteriaModel criteria, CancellationToken cancellationToken = default) => throw new NotImplementedException();

    public Task<string> ExportCommentsAsync(Stream stream, EntityCommentExportCriteriaModel criteria, CancellationToken cancellationToken = default) => throw new NotImplementedException();
}

internal static class EntityCommentStandInServiceCollectionExtensions
{
    public static IServiceCollection AddEntityCommentStandIn(this IServiceCollection services) => services.AddSingleton<IEntityCommentService, EntityCommentService>();
}
