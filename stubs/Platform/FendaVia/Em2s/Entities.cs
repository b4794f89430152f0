// Stand-in for the missing platform: the entity model (entities, references, attached properties, units).
using System.Collections.Concurrent;

namespace FendaVia.Em2s;

public interface IObjectBase
{
    Guid Id { get; }
}

public interface IEntityBase : IObjectBase
{
    string Name { get; }

    bool TryGetAttachedProperty<T>(out T value);
}

public interface IEntityReference
{
    Type Type { get; }

    object Instance { get; }
}

public sealed class EntityReference<T> : IEntityReference where T : EntityBase
{
    public EntityReference(T instance) => Instance = instance;

    public Type Type => typeof(T);

    public T Instance { get; }

    object IEntityReference.Instance => Instance;
}

public abstract class EntityBase : IEntityBase
{
    private readonly ConcurrentDictionary<Type, object> attachedProperties = new();

    public Guid Id { get; set; }

    public string Name { get; set; }

    public EntityBase Parent { get; set; }

    public List<EntityBase> Children { get; } = [];

    public bool TryGetAttachedProperty<T>(out T value)
    {
        if (attachedProperties.TryGetValue(typeof(T), out var stored))
        {
            value = (T)stored;
            return true;
        }

        value = default;
        return false;
    }

    public void SetAttachedProperty<T>(T value) => attachedProperties[typeof(T)] = value;

    /// <summary>The entity and its parents, from the entity up.</summary>
    public IEnumerable<EntityBase> AncestorsAndSelf()
    {
        for (var entity = this; entity != null; entity = entity.Parent)
        {
            yield return entity;
        }
    }

    /// <summary>The names from the root entity down to this one, joined by "/".</summary>
    public string GetPath() => string.Join("/", AncestorsAndSelf().Reverse().Select(e => e.Name));

    public override string ToString() => Name;
}

/// <summary>A group of entities, such as a site.</summary>
public class Site : EntityBase
{
}

/// <summary>A located piece of equipment.</summary>
public class Equipment : EntityBase, Lordetro.Em2s.Configuration.Abstractions.Entities.ILocalizableEntity
{
    public Lordetro.Em2s.Configuration.Abstractions.Entities.Location Location { get; set; }
}

/// <summary>A connection to a device that acquires values.</summary>
public class DataConnector : EntityBase
{
    /// <summary>The acquisition period of the device stand-in.</summary>
    public TimeSpan Period { get; set; } = TimeSpan.FromHours(1);
}

public class Unit
{
    public Guid Id { get; set; }

    public string Name { get; set; }

    public string Symbol { get; set; }

    public double Offset { get; set; }

    public double Scale { get; set; } = 1;

    public bool DefaultUnit { get; set; }
}

public class QuantityDisplayConfiguration
{
    public Unit DisplayUnit { get; set; }

    public int DecimalPlaces { get; set; }
}

public class ValueName
{
    public byte Value { get; set; }

    public string Name { get; set; }
}

public class Quantity
{
    public Guid Id { get; set; }

    public string Name { get; set; }

    public string Symbol { get; set; }

    public Unit Unit { get; set; }

    public QuantityDisplayConfiguration DisplayConfiguration { get; set; }

    public IEnumerable<ValueName> ValueNames { get; set; } = [];
}

public interface IEntityStore
{
    IEnumerable<EntityBase> Entities { get; }

    EntityBase GetEntity(Guid id);

    IEnumerable<T> GetAll<T>();
}

public class IntervalTime
{
    public IntervalTime(DateTime start, DateTime end)
    {
        Start = start;
        End = end;
    }

    public DateTime Start { get; }

    public DateTime End { get; }
}

public class FiniteIntervalTime : IntervalTime
{
    public FiniteIntervalTime(DateTime start, DateTime end) : base(start, end)
    {
    }
}

public interface ITimeService
{
    TimeZoneInfo TimeZone { get; }

    DateTime GetCurrentUtcTime();

    DateTime GetCurrentLocalTime();
}

public interface IProgress
{
    void Report(decimal? value, string operation);
}

public static class ProgressExtensions
{
    public static void Report(this IProgress progress, string operation) => progress.Report(null, operation);

    public static void Report(this IProgress progress, int current, int total) => progress.Report(total == 0 ? 1 : (decimal)current / total, null);
}

public interface IRootServiceProvider
{
    IServiceProvider ServiceProvider { get; }
}

public static class RootServiceProviderExtensions
{
    public static async Task<TResult> RunUnderServiceScopeAsync<TService, TResult>(this IRootServiceProvider root, Func<TService, Task<TResult>> action)
    {
        using var scope = Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.CreateScope(root.ServiceProvider);
        return await action(Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetRequiredService<TService>(scope.ServiceProvider));
    }
}

public class ObjectAttributes : Dictionary<string, object>
{
}

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
public sealed class LocalizableDisplayNameAttribute : Attribute
{
    public LocalizableDisplayNameAttribute(string displayName) => LocalizableDisplayName = LocalizableString.FromString(displayName);

    public LocalizableString LocalizableDisplayName { get; }
}

public static class ApplicationVersionInfo
{
    public static string ProductVersionWithoutCommitId => typeof(ApplicationVersionInfo).Assembly.GetName().Version?.ToString(3);
}
