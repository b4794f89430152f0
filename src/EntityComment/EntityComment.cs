using System.ComponentModel.DataAnnotations;
using Lordetro.Em2s.Application.EntityComment;

namespace Lordetro.Em2s.Application.Web.API.EntityComment;

/// <summary>
/// Criteria dto for entity comment.
/// </summary>
public record EntityCommentCriteriaDto
{
    /// <summary>
    /// Gets or sets a <see cref="DateTime" /> that specifies when the entity comments start.
    /// </summary>
    public DateTime? StarTime { get; init; }
    
    /// <summary>
    /// Gets or sets a <see cref="DateTime" /> that specifies when the entity comments end.
    /// </summary>
    public DateTime? EndTime { get; init; }
    
    /// <summary>
    /// Gets or sets default hierarchy id to present data.
    /// </summary>
    public string? HierarchyNodeId {get; init; }
    
    /// <summary>
    /// Gets or sets filter criteria.
    /// </summary>
    public EntityCommentFilterDto? Filter { get; init; }
        
    /// <summary>
    /// Gets or sets the index from which to start selection by priority.
    /// </summary>
    public int? StartIndex { get; init; }
    
    /// <summary>
    /// Gets or sets the index at which to end selection by priority.
    /// </summary>
    public int? EndIndex { get; init; }
        
    /// <summary>
    /// Gets or sets SortCriteria .
    /// </summary>
    public EntityCommentSortCriteriaDto? SortCriteria { get; set; }

    /// <summary>
    /// Gets or sets all selected comments.
    /// </summary>
    public IReadOnlyCollection<Guid>? CommentIds { get; set; }
    
    /// <summary>
    /// Gets or sets the hierarchy name.
    /// </summary>
    public string? HierarchyName { get; init; }
}

/// <summary>
/// Represents an application data structure for a comment
/// </summary>
public record BasicEntityCommentDto
{
    /// <summary>
    /// Gets or sets the comment unique id.
    /// </summary>
    public Guid Id { get; init; }
    
    /// <summary>
    /// Gets or sets the id of the object that has the comment
    /// </summary>
    public Guid ObjectId { get; init; }
    
    /// <summary>
    /// Gets or sets the id of the parent comment entity in tree
    /// </summary>
    public Guid? ParentId { get; init; }
    
    /// <summary>
    /// Gets or sets the comment content.
    /// </summary>
    public string? Comment { get; init; }
    
    /// <summary>
    /// Gets or sets the hierarchyId.
    /// </summary>
    public string? HierarchyNodeId { get; init; }
    
    /// <summary>
    /// Gets or sets the Category.
    /// </summary>
    [RegularExpression(@"^[a-zA-Z]([a-zA-Z0-9_/]*[a-zA-Z0-9])?$", ErrorMessage = "ValidationMessages:InvalidCategoryFormat")]
    public string? Category { get; init; }
    
    /// <summary>
    /// Gets or sets IsResolved.
    /// </summary>
    public bool IsResolved { get; init; }
    
    /// <summary>
    /// Gets or sets ResolvedBy.
    /// </summary>
    public string? ResolvedBy { get; init; }

    /// <summary>
    /// Gets or sets the comment title.
    /// </summary>
    public string? Title { get; init; }

    /// <summary>
    /// Gets or sets the comment text.
    /// </summary>
    public string? Content { get; init; }

    /// <summary>
    /// Gets or sets the id of the entity that has the comment.
    /// </summary>
    public Guid EntityId { get; init; }

    /// <summary>
    /// Gets or sets when the comment starts.
    /// </summary>
    public DateTime? StartTime { get; init; }

    /// <summary>
    /// Gets or sets when the comment ends.
    /// </summary>
    public DateTime? EndTime { get; init; }
}

/// <summary>
/// Represents an application data structure for a comment
/// </summary>
public record EntityCommentDto : BasicEntityCommentDto
{
    /// <summary>
    /// Gets or sets the name of the entity to which the comment belongs
    /// </summary>
    public string? EntityName { get; init; }
    
    /// <summary>
    /// Gets or sets the path to the entity to which the comment belongs
    /// </summary>
    public string? PathToEntity { get; init; }
    
    /// <summary>
    /// Gets or sets the UserName of creator to the comment
    /// </summary>
    public string? CreatedBy { get; init; }
    
    /// <summary>
    /// Gets or sets the creation date of this comment
    /// </summary>
    public DateTime CreatedDate { get; init; }
    
    /// <summary>
    /// Gets or sets the last author App User.
    /// </summary>
    public string? LastAuthor {get; init; }

    /// <summary>
    /// Gets or sets the last modified date of this comment
    /// </summary>
    public DateTime? ModifiedAt {get; init; }
}
///<summary>
/// Represents an application data structure for a comment used for exporting comments.
///</summary>
public record EntityCommentExportCriteriaDto : EntityCommentCriteriaDto
{
    /// <summary>
    /// Gets or sets the export format.
    /// </summary>
    public EntityCommentExportFormat Format { get; set; }
}
///<summary>
/// Represents an application data structure for a comment used to filter comments.
///</summary>
public record EntityCommentFilterDto
{
    /// <summary>
    /// Gets or sets a <see cref="string" /> that specifies text to be used for searching comments by keywords.
    /// </summary>
    public string? Keyword { get; init; }
    
    /// <summary>
    /// Gets or sets a <see>
    ///     <cref>First level on Category</cref>
    /// </see>
    /// </summary>
    [EachRegularExpression(@"^[a-zA-Z]([a-zA-Z0-9_/]*[a-zA-Z0-9])?$", ErrorMessage = "ValidationMessages:InvalidCategoryFormat")]
    public IReadOnlyCollection<string>? Categories { get; init; }
    
    /// <summary>
    /// Gets or sets a <see cref="Guid" /> that specifies the entities ids for which the history of the selected object is displayed.
    /// </summary>
    public IReadOnlyCollection<Guid>? EntitiesIds { get; init; }

    /// <summary>
    /// Gets or sets the creators of the comments.
    /// </summary>
    public IReadOnlyCollection<string>? Creators { get; init; }

    /// <summary>
    /// Gets or sets the last authors of the comments.
    /// </summary>
    public IReadOnlyCollection<string>? LastAuthors { get; init; }
}
