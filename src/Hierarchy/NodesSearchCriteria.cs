namespace Lordetro.Em2s.Application.Web.API.Hierarchy;

/// <summary>
/// Represents search criteria of hierarchyNodes.
/// </summary>
public class NodesSearchCriteria
{
    /// <summary>
    /// TextCriteria represent the text with filtering features (startsWith, matchWholeWord... etc.)
    /// </summary>
    public TextCriteria TextCriteria { get; set; }

    /// <summary>
    /// AttributesCriteria represent the filtering by attribute
    /// </summary>
    public string[] AttributesCriteria { get; set; }

    /// <summary>
    /// TypesCriteria represent the filtering by existance of types
    /// </summary>
    public string[] TypesCriteria { get; set; }
}
