// Stand-in for the missing platform: model metadata read from the entity classes by reflection.
using System.ComponentModel;
using System.Reflection;

namespace FendaVia.Em2s.Metadata;

public class PropertyMetadata
{
    private readonly PropertyInfo property;

    public PropertyMetadata(PropertyInfo property, TypeMetadataBase type)
    {
        this.property = property;
        Type = type;
    }

    public string Name => property.Name;

    public string DisplayName => property.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? property.Name;

    public TypeMetadataBase Type { get; }

    public object GetValue(object instance) => property.GetValue(instance);
}

public class TypeMetadataBase
{
    private readonly Lazy<IReadOnlyList<PropertyMetadata>> properties;

    public TypeMetadataBase(Type clrType, Func<Type, TypeMetadataBase> resolve)
    {
        ClrType = clrType;
        properties = new(() => clrType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Select(p => new PropertyMetadata(p, resolve(p.PropertyType)))
            .ToList());
    }

    public Type ClrType { get; }

    public IEnumerable<PropertyMetadata> Properties => properties.Value;
}

public class TypeMetadata : TypeMetadataBase
{
    public TypeMetadata(Type clrType, Func<Type, TypeMetadataBase> resolve) : base(clrType, resolve)
    {
    }

    public string DataContractFullName => ClrType.FullName;

    public string DisplayName => ClrType.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? ClrType.Name;
}

public interface IModelMetadata
{
    IEnumerable<TypeMetadataBase> Types { get; }

    TypeMetadataBase GetTypeMetadata(Type type);

    TypeMetadataBase GetTypeMetadata(string dataContractName);
}
