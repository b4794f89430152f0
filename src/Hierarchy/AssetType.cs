namespace Lordetro.Em2s.Application.Web.API.Hierarchy;

/// <summary>
/// An entity type that a search can be filtered on.
/// </summary>
public class AssetType
{
    public string Id { get; init; }

    public string Label { get; init; }
}

/// <summary>
/// An entity attribute that a search can look in.
/// </summary>
public class AssetAttribute
{
    public string Id { get; init; }

    public string Label { get; init; }
}

/// <summary>
/// The text a search looks for.
/// </summary>
public class TextCriteria
{
    public string Text { get; set; }

    public bool MatchWholeWord { get; set; }
}
