/*
 * Maps entity-comment data between API DTOs and application models through extension methods. The
 * criteria and export-criteria mappers fill defaults: an unparsable node id becomes a new random
 * Guid, a missing start index becomes 0, and a missing hierarchy name becomes the navigation
 * hierarchy. Nested filter and sort criteria go through private mappers that pass null through.
 * Results map each comment with ToDto and map filter values with a null-tolerant private mapper.
 */
using EntityCommentFilterModel = Lordetro.Em2s.Application.EntityComment.EntityCommentFilterModel;
using EntityCommentModel = Lordetro.Em2s.Application.EntityComment.EntityCommentModel;

using EntityCommentFilterValuesModel = Lordetro.Em2s.Application.EntityComment.EntityCommentFilterValuesModel;

using EntityCommentsResultModel = Lordetro.Em2s.Application.EntityComment.EntityCommentsResultModel;
using EntityCommentCriteriaModel = Lordetro.Em2s.Application.EntityComment.EntityCommentCriteriaModel;
using EntityCommentExportCriteriaModel = Lordetro.Em2s.Application.EntityComment.EntityCommentExportCriteriaModel;
using EntityCommentSortCriteriaModel = Lordetro.Em2s.Application.EntityComment.EntityCommentSortCriteriaModel;

namespace Lordetro.Em2s.Application.Web.API.EntityComment;

public static class TranslationExtensions
{
    /// <summary>
    /// The node id is parsed leniently. For example, null or "abc" fails TryParse and yields a
    /// freshly generated Guid, different on every call. EndIndex is copied as is, so it may stay
    /// null.
    /// </summary>
    public static EntityCommentCriteriaModel FromDto(this EntityCommentCriteriaDto criteria)
    {
        return new EntityCommentCriteriaModel
        {
            StarTime = criteria.StarTime,
            EndTime = criteria.EndTime,
            HierarchyNodeId = Guid.TryParse(criteria.HierarchyNodeId, out Guid tempHierarchyNodeId) ? tempHierarchyNodeId : Guid.NewGuid(),
            Filter = criteria.Filter.FromDto(),
            StartIndex = criteria.StartIndex ?? 0,
            EndIndex = criteria.EndIndex,
            SortCriteria = criteria.SortCriteria.FromDto(),
            CommentIds = criteria.CommentIds,
            HierarchyName = criteria.HierarchyName ?? Lordetro.Em2s.Application.Hierarchy.DefaultHierarchyDefinitions.NavigationHierarchy
        };
    }

    /// <summary>
    /// Mirrors the criteria mapper field for field and adds Format. Keep both in step when fields
    /// change.
    /// </summary>
    public static EntityCommentExportCriteriaModel FromDto(this EntityCommentExportCriteriaDto criteria)
    {
        return new EntityCommentExportCriteriaModel
        {   StarTime = criteria.StarTime,
            EndTime = criteria.EndTime,
            HierarchyNodeId = Guid.TryParse(criteria.HierarchyNodeId, out Guid tempHierarchyNodeId) ? tempHierarchyNodeId : Guid.NewGuid(),
            Filter = criteria.Filter.FromDto(),
            StartIndex = criteria.StartIndex ?? 0,
            EndIndex = criteria.EndIndex,
            SortCriteria = criteria.SortCriteria.FromDto(),
            CommentIds = criteria.CommentIds,
            Format = criteria.Format,
            HierarchyName = criteria.HierarchyName ?? Lordetro.Em2s.Application.Hierarchy.DefaultHierarchyDefinitions.NavigationHierarchy
        };
    }

    /// <summary>
    /// Produces the full DTO, including the entity path, the creator and the last-modification
    /// metadata taken from the model.
    /// </summary>
    public static EntityCommentDto ToDto(this EntityCommentModel comment)
    {
        return new EntityCommentDto
        {
            Id = comment.Id,
            Category = comment.Category,
            Title = comment.Title,
            Content = comment.Content,
            EntityId = comment.EntityId,
            EntityName = comment.EntityName,
            PathToEntity = comment.PathToEntity,
            StartTime = comment.StartTime,
            EndTime = comment.EndTime,
            CreatedBy = comment.CreatedBy,
            CreatedDate = comment.CreatedDate,
            LastAuthor = comment.LastAuthor,
            ModifiedAt = comment.ModifiedAt,
        };
    }

    /// <summary>
    /// Maps only the fields a client supplies. Entity name, path, creator, creation date, last
    /// author and modification time stay unset on the model.
    /// </summary>
    public static EntityCommentModel FromDto(this BasicEntityCommentDto comment)
    {
        return new EntityCommentModel
        {
            Id = comment.Id,
            Category = comment.Category,
            Title = comment.Title,
            Content = comment.Content,
            EntityId = comment.EntityId,
            StartTime = comment.StartTime,
            EndTime = comment.EndTime
        };
    }

    /// <summary>
    /// A null comment list stays null instead of becoming an empty array. Null filter values also
    /// map to null through the private mapper.
    /// </summary>
    public static EntityCommentsResultDto ToDto(this EntityCommentsResultModel result)
    {
        return new EntityCommentsResultDto
        {
            Comments = result.Comments?.Select(c => c.ToDto()).ToArray(),
            TotalNumberOfComments = result.TotalNumberOfComments,
            FilterValues = result.FilterValues.ToDto()
        };
    }

    /// <summary>
    /// Minimal projection that carries only the id, the entity and the time span.
    /// </summary>
    public static UltraLightEntityCommentDto ToUltraLightDto(this EntityCommentModel comment)
    {
        return new UltraLightEntityCommentDto
        {
            Id = comment.Id,
            EntityId = comment.EntityId,
            StartTime = comment.StartTime,
            EndTime = comment.EndTime
        };
    }

    /// <summary>
    /// Returns null for null input, so a result without filter values still maps.
    /// </summary>
    private static EntityCommentFilterValuesDto ToDto(this EntityCommentFilterValuesModel values)
    {
        if (values != null)
        {
            return new EntityCommentFilterValuesDto
            {
                Categories = values.Categories,
                EntitiesIds = values.EntitiesIds,
                Creators = values.Creators,
                LastAuthors = values.LastAuthors
            };
        }
        return null;
    }

    /// <summary>
    /// Returns null for null input, so criteria sent without a filter map to a model whose Filter
    /// is null.
    /// </summary>
    private static EntityCommentFilterModel FromDto(this EntityCommentFilterDto filter)
    {
        if (filter != null)
        {
            return new EntityCommentFilterModel
            {
                Creators = filter.Creators,
                LastAuthors = filter.LastAuthors,
                Categories = filter.Categories,
                Keyword = filter.Keyword,
                EntitiesIds = filter.EntitiesIds
            };
        }
        return null;
    }

    /// <summary>
    /// Returns null for null input. Otherwise it copies the direction and the field name unchanged.
    /// </summary>
    private static EntityCommentSortCriteriaModel FromDto(this EntityCommentSortCriteriaDto sortCriteria)
    {
        if (sortCriteria != null)
        {
            return new EntityCommentSortCriteriaModel
            {
                Ascending = sortCriteria.Ascending,
                Field = sortCriteria.Field
            };
        }
        return null;
    }
}
