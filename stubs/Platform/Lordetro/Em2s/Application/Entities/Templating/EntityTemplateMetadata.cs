// Stand-in for the missing platform: the properties that templated texts may read from an entity.
using System.Reflection;

namespace Lordetro.Em2s.Application.Entities.Templating;

public class EntityTemplateMetadata
{
    private readonly Type type;

    public EntityTemplateMetadata(Type type) => this.type = type;

    public PropertyInfo GetProperty(string name) => type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
}

public interface IEntityTemplateMetadataProvider
{
    EntityTemplateMetadata GetEntityMetadata(Type type);
}

public class EntityTemplateMetadataProvider : IEntityTemplateMetadataProvider
{
    public EntityTemplateMetadata GetEntityMetadata(Type type) => type == null ? null : new EntityTemplateMetadata(type);
}
