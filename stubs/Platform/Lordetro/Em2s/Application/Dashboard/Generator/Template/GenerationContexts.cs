// Stand-in for the missing platform: the contexts that dashboard generation passes from template level to level.
using FendaVia.Em2s;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Dashboard.Generator.Template;

public abstract class GenerationContextBase
{
    public IReadOnlyDictionary<string, string> Attributes { get; internal set; } = new Dictionary<string, string>();

    public IServiceProvider ServiceProvider { get; internal set; }

    public EntityBase Entity { get; internal set; }

    public T GetService<T>() => ServiceProvider.GetRequiredService<T>();
}

public class GenerationContextBuilder<T> where T : GenerationContextBase, new()
{
    private readonly T context = new();

    public GenerationContextBuilder<T> WithAttributes(IReadOnlyDictionary<string, string> attributes)
    {
        context.Attributes = attributes == null ? new Dictionary<string, string>() : new Dictionary<string, string>(attributes);
        return this;
    }

    public GenerationContextBuilder<T> WithAttributes(IDictionary<string, string> attributes) => WithAttributes(attributes == null ? null : new Dictionary<string, string>(attributes));

    public GenerationContextBuilder<T> WithAttributes(Dictionary<string, string> attributes) => WithAttributes((IReadOnlyDictionary<string, string>)attributes);

    public GenerationContextBuilder<T> WithServiceProvider(IServiceProvider serviceProvider)
    {
        context.ServiceProvider = serviceProvider;
        return this;
    }

    public GenerationContextBuilder<T> WithEntityInstance(EntityBase entity)
    {
        context.Entity = entity;
        return this;
    }

    public T Build() => context;
}

public class DashboardGenerationContext : GenerationContextBase
{
    public Guid HierarchyNodeId { get; private set; }

    public void SetHierarchyNodeId(Guid hierarchyNodeId) => HierarchyNodeId = hierarchyNodeId;
}

public class PageGenerationContext : GenerationContextBase
{
}

public class WidgetGroupGenerationContext : GenerationContextBase
{
}
