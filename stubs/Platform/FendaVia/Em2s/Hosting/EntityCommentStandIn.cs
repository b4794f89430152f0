// Stand-in for the missing platform: the entity comment service, keeping the comments in memory.
using Aspose.Cells;
using FendaVia.Em2s.Hierarchies;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.EntityComment;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.Hosting;

/// <summary>
/// A user sees the comments on the entities where they may view comments, and writes those on the
/// entities where they may manage them. Stored comments are replaced, never changed.
/// </summary>
public class EntityCommentService : IEntityCommentService
{
    private readonly Dictionary<Guid, EntityCommentModel> comments = [];
    private readonly IAuthorizationChecker checker;
    private readonly IHierarchyService hierarchyService;
    private readonly IHttpContextAccessor httpContextAccessor;
    private readonly ITimeService timeService;

    public EntityCommentService(IAuthorizationChecker checker, IHierarchyService hierarchyService, IHttpContextAccessor httpContextAccessor, ITimeService timeService)
    {
        this.checker = checker;
        this.hierarchyService = hierarchyService;
        this.httpContextAccessor = httpContextAccessor;
        this.timeService = timeService;
    }

    private string CurrentUser => httpContextAccessor.HttpContext?.User.Identity?.Name;

    /// <summary>The filter values are those of the comments in the period and subtree, before the filter applies.</summary>
    public async Task<EntityCommentsResultModel> GetCommentsAsync(EntityCommentCriteriaModel criteria, CancellationToken cancellationToken = default)
    {
        var inScope = await InScopeAsync(criteria);
        var matches = inScope.Where(c => Matches(c, criteria.Filter ?? new EntityCommentFilterModel())).ToList();
        var sort = criteria.SortCriteria ?? new EntityCommentSortCriteriaModel { Field = EntityCommentSortField.CreatedDate };
        Func<EntityCommentModel, object> key = sort.Field switch
        {
            EntityCommentSortField.StartTime => c => c.StartTime,
            EntityCommentSortField.EndTime => c => c.EndTime,
            EntityCommentSortField.ModifiedAt => c => c.ModifiedAt,
            EntityCommentSortField.Category => c => c.Category,
            EntityCommentSortField.Title => c => c.Title,
            EntityCommentSortField.EntityName => c => c.EntityName,
            EntityCommentSortField.CreatedBy => c => c.CreatedBy,
            _ => c => c.CreatedDate
        };
        var sorted = sort.Ascending ? matches.OrderBy(key) : matches.OrderByDescending(key);
        return new EntityCommentsResultModel
        {
            Comments = sorted.Skip(criteria.StartIndex).Take((criteria.EndIndex ?? int.MaxValue) - criteria.StartIndex).ToList(),
            TotalNumberOfComments = matches.Count,
            FilterValues = new EntityCommentFilterValuesModel
            {
                Categories = Distinct(inScope.Select(c => FirstLevel(c.Category))),
                EntitiesIds = inScope.Select(c => c.EntityId).Distinct().ToList(),
                Creators = Distinct(inScope.Select(c => c.CreatedBy)),
                LastAuthors = Distinct(inScope.Select(c => c.LastAuthor))
            }
        };
    }

    public Task<IReadOnlyCollection<string>> GetCategoriesAsync()
    {
        lock (comments)
        {
            return Task.FromResult(Distinct(comments.Values.Select(c => c.Category)));
        }
    }

    public async Task<EntityCommentModel> CreateAsync(EntityCommentModel comment, string hierarchyName, CancellationToken cancellationToken = default)
    {
        await CheckManageAsync(comment.EntityId);
        SetEntity(comment, hierarchyName);
        comment.Id = Guid.NewGuid();
        comment.CreatedBy = CurrentUser;
        comment.CreatedDate = timeService.GetCurrentUtcTime();
        lock (comments)
        {
            comments[comment.Id] = comment;
        }

        return comment;
    }

    public async Task<EntityCommentModel> UpdateAsync(EntityCommentModel comment, string hierarchyName, CancellationToken cancellationToken = default)
    {
        var stored = Find(comment.Id);
        await CheckManageAsync(stored.EntityId);
        await CheckManageAsync(comment.EntityId);
        SetEntity(comment, hierarchyName);
        comment.CreatedBy = stored.CreatedBy;
        comment.CreatedDate = stored.CreatedDate;
        comment.LastAuthor = CurrentUser;
        comment.ModifiedAt = timeService.GetCurrentUtcTime();
        lock (comments)
        {
            Find(comment.Id);
            comments[comment.Id] = comment;
        }

        return comment;
    }

    public async Task<EntityCommentModel> DeleteAsync(Guid commentId, string hierarchyName, CancellationToken cancellationToken = default)
    {
        await CheckManageAsync(Find(commentId).EntityId);
        lock (comments)
        {
            var deleted = Find(commentId);
            comments.Remove(commentId);
            return deleted;
        }
    }

    /// <summary>Deletes all the matches, or none when the user may not manage one of them.</summary>
    public async Task<IEnumerable<EntityCommentModel>> DeleteAllAsync(EntityCommentCriteriaModel criteria, CancellationToken cancellationToken = default)
    {
        var matches = (await GetCommentsAsync(criteria, cancellationToken)).Comments.ToList();
        foreach (var comment in matches)
        {
            await CheckManageAsync(comment.EntityId);
        }

        lock (comments)
        {
            return matches.Where(c => comments.Remove(c.Id)).ToList();
        }
    }

    public async Task<string> ExportCommentsAsync(Stream stream, EntityCommentExportCriteriaModel criteria, CancellationToken cancellationToken = default)
    {
        var result = await GetCommentsAsync(criteria, cancellationToken);
        var workbook = new Workbook();
        var cells = workbook.Worksheets[0].Cells;
        object[] headers = ["Category", "Title", "Content", "Entity", "Path", "Start", "End", "Created by", "Created", "Last author", "Modified"];
        var rows = result.Comments.Select(c => new object[] { c.Category, c.Title, c.Content, c.EntityName, c.PathToEntity, c.StartTime, c.EndTime, c.CreatedBy, c.CreatedDate, c.LastAuthor, c.ModifiedAt });
        foreach (var (row, index) in rows.Prepend(headers).Select((row, index) => (row, index)))
        {
            for (var column = 0; column < row.Length; column++)
            {
                cells[index, column].PutValue(row[column]);
            }
        }

        workbook.Save(stream, SaveFormat.Xlsx);
        return "EntityComments.xlsx";
    }

    private async Task<List<EntityCommentModel>> InScopeAsync(EntityCommentCriteriaModel criteria)
    {
        var definition = hierarchyService.GetDefinition(criteria.HierarchyName);
        List<EntityCommentModel> all;
        lock (comments)
        {
            all = comments.Values.ToList();
        }

        var result = new List<EntityCommentModel>();
        foreach (var comment in all)
        {
            if ((criteria.StarTime == null || comment.EndTime == null || comment.EndTime >= criteria.StarTime)
                && (criteria.EndTime == null || comment.StartTime == null || comment.StartTime <= criteria.EndTime)
                && (criteria.CommentIds is not { Count: > 0 } || criteria.CommentIds.Contains(comment.Id))
                && IsUnder(hierarchyService.GetNode(definition, comment.EntityId)?.Node, criteria.HierarchyNodeId)
                && await AuthorizationCheckerHelper.CanViewEntityCommentAsync(checker, comment.EntityId))
            {
                result.Add(comment);
            }
        }

        return result;
    }

    /// <summary>The node is the given one or below it; the empty id is the hierarchy's root.</summary>
    private static bool IsUnder(HierarchyNode node, Guid nodeId)
    {
        for (var current = node; current != null; current = current.Parent)
        {
            if (current.Id == nodeId)
            {
                return true;
            }
        }

        return node != null && nodeId == Guid.Empty;
    }

    private static bool Matches(EntityCommentModel comment, EntityCommentFilterModel filter) =>
        (string.IsNullOrEmpty(filter.Keyword) || $"{comment.Title}\n{comment.Content}".Contains(filter.Keyword, StringComparison.OrdinalIgnoreCase))
        && In(filter.Categories, FirstLevel(comment.Category)) && In(filter.EntitiesIds, comment.EntityId)
        && In(filter.Creators, comment.CreatedBy) && In(filter.LastAuthors, comment.LastAuthor);

    private static bool In<T>(IReadOnlyCollection<T> values, T value) => values is not { Count: > 0 } || values.Contains(value);

    private static string FirstLevel(string category) => category?.Split('/')[0];

    private static IReadOnlyCollection<string> Distinct(IEnumerable<string> values) => values.Where(v => v != null).Distinct().Order().ToList();

    private EntityCommentModel Find(Guid commentId)
    {
        lock (comments)
        {
            return comments.GetValueOrDefault(commentId) ?? throw new NotFoundException($"The comment {commentId} does not exist.");
        }
    }

    private async Task CheckManageAsync(Guid entityId)
    {
        if (!await AuthorizationCheckerHelper.CanManageEntityCommentAsync(checker, entityId))
        {
            throw new UnauthorizedAccessException($"The user may not manage the comments on the entity {entityId}.");
        }
    }

    private void SetEntity(EntityCommentModel comment, string hierarchyName)
    {
        var node = hierarchyService.GetNode(hierarchyService.GetDefinition(hierarchyName), comment.EntityId)?.Node
            ?? throw new NotFoundException($"The entity {comment.EntityId} is not in the hierarchy '{hierarchyName}'.");
        comment.EntityName = node.Name;
        comment.PathToEntity = node.GetNodePath();
    }
}

internal static class EntityCommentStandInServiceCollectionExtensions
{
    public static IServiceCollection AddEntityCommentStandIn(this IServiceCollection services) => services.AddSingleton<IEntityCommentService, EntityCommentService>();
}
