// Stand-in for the missing platform: configuration services that hierarchy translators and map layers use.
using FendaVia.Em2s;

namespace Lordetro.Em2s.Configuration.Services;

public interface IEntitiesIconCssClassContainer
{
    string GetIconCssClass(IEntityBase entity);
}

/// <summary>An icon class per entity class name ("aqvz-i aqvz-i--{class name in lower case}").</summary>
public class EntitiesIconCssClassContainer : IEntitiesIconCssClassContainer
{
    public string GetIconCssClass(IEntityBase entity) => entity == null ? null : $"aqvz-i aqvz-i--{entity.GetType().Name.ToLowerInvariant()}";
}

public interface IDataSourceProviderManager
{
    IEnumerable<Type> DataSourceTypes { get; }
}
