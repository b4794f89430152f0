// Stand-in for the missing platform: the entity comment contracts and models.
namespace Lordetro.Em2s.Application.EntityComment;

public enum EntityCommentSortField
{
    StartTime,
    EndTime,
    CreatedDate,
    ModifiedAt,
    Category,
    Title,
    EntityName,
    CreatedBy
}

public enum EntityCommentExportFormat
{
    Xlsx
}

public class EntityCommentModel
{
    public Guid Id { get; set; }

    public string Category { get; set; }

    public string Title { get; set; }

    public string Content { get; set; }

    public Guid EntityId { get; set; }

    public string EntityName { get; set; }

    public string PathToEntity { get; set; }

    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public string CreatedBy { get; set; }

    public DateTime CreatedDate { get; set; }

    public string LastAuthor { get; set; }

    public DateTime? ModifiedAt { get; set; }
}

public class EntityCommentFilterModel
{
    public IReadOnlyCollection<string> Creators { get; set; }

    public IReadOnlyCollection<string> LastAuthors { get; set; }

    public IReadOnlyCollection<string> Categories { get; set; }

    public string Keyword { get; set; }

    public IReadOnlyCollection<Guid> EntitiesIds { get; set; }
}

public class EntityCommentSortCriteriaModel
{
    public bool Ascending { get; set; }

    public EntityCommentSortField Field { get; set; }
}

public class EntityCommentCriteriaModel
{
    public DateTime? StarTime { get; set; }

    public DateTime? EndTime { get; set; }

    public Guid HierarchyNodeId { get; set; }

    public EntityCommentFilterModel Filter { get; set; }

    public int StartIndex { get; set; }

    public int? EndIndex { get; set; }

    public EntityCommentSortCriteriaModel SortCriteria { get; set; }

    public IReadOnlyCollection<Guid> CommentIds { get; set; }

    public string HierarchyName { get; set; }
}

public class EntityCommentExportCriteriaModel : EntityCommentCriteriaModel
{
    public EntityCommentExportFormat Format { get; set; }
}

public class EntityCommentFilterValuesModel
{
    public IReadOnlyCollection<string> Categories { get; set; }

    public IReadOnlyCollection<Guid> EntitiesIds { get; set; }

    public IReadOnlyCollection<string> Creators { get; set; }

    public IReadOnlyCollection<string> LastAuthors { get; set; }
}

public class EntityCommentsResultModel
{
    public IEnumerable<EntityCommentModel> Comments { get; set; }

    public int TotalNumberOfComments { get; set; }

    public EntityCommentFilterValuesModel FilterValues { get; set; }
}

public class NotFoundException : Exception
{
    public NotFoundException(string message) : base(message)
    {
    }
}

public interface IEntityCommentService
{
    Task<EntityCommentsResultModel> GetCommentsAsync(EntityCommentCriteriaModel criteria, CancellationToken cancellationToken = default);

    Task<IReadOnlyCollection<string>> GetCategoriesAsync();

    Task<EntityCommentModel> CreateAsync(EntityCommentModel comment, string hierarchyName, CancellationToken cancellationToken = default);

    Task<EntityCommentModel> UpdateAsync(EntityCommentModel comment, string hierarchyName, CancellationToken cancellationToken = default);

    Task<EntityCommentModel> DeleteAsync(Guid commentId, string hierarchyName, CancellationToken cancellationToken = default);

    Task<IEnumerable<EntityCommentModel>> DeleteAllAsync(EntityCommentCriteriaModel criteria, CancellationToken cancellationToken = default);

    /// <summary>Writes the file to the stream and returns its name.</summary>
    Task<string> ExportCommentsAsync(Stream stream, EntityCommentExportCriteriaModel criteria, CancellationToken cancellationToken = default);
}
