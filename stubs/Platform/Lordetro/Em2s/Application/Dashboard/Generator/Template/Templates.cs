// Stand-in for the missing platform: the dashboard template model read from YAML.
namespace Lordetro.Em2s.Application.Dashboard.Generator.Template;

public abstract class RepeatableTemplateBase
{
    public string ResolverKey { get; set; }

    public Dictionary<string, object> RepeatConfiguration { get; set; } = [];

    public bool HasRepeatConfiguration => RepeatConfiguration is { Count: > 0 };
}

public class DataSourceReferenceTemplate
{
    public string ResolverKey { get; set; }

    public Dictionary<string, object> Attributes { get; set; } = [];

    public bool ExtendLatestKnowDataSample { get; set; }
}

public class WidgetGroupTemplate : RepeatableTemplateBase
{
    public List<Widgets.WidgetTemplateBase> Widgets { get; set; } = [];
}

public class FitGridOptionsTemplate
{
}

public class FixedGridOptionsTemplate
{
}

public class UserCustomGridOptionsTemplate
{
}

public abstract class PageTemplateBase
{
    public string Name { get; set; }

    public List<WidgetGroupTemplate> WidgetGroups { get; set; } = [];
}

public class RowLayoutPageTemplate : PageTemplateBase
{
    public int ColumnCount { get; set; } = 12;

    public int RowSpan { get; set; } = 4;
}

public class ColumnLayoutPageTemplate : PageTemplateBase
{
    public int ColumnCount { get; set; } = 12;

    public List<int> ColumnWidths { get; set; } = [];
}

public class FixedLayoutPageTemplate : PageTemplateBase
{
}

public class DashboardTemplate
{
    public Dictionary<string, object> Attributes { get; set; } = [];

    public PageTemplateBase Page { get; set; }
}

public interface IDashboardTemplateProvider
{
    Task<DashboardTemplate> GetTemplateAsync(DashboardGenerationContext context);
}

public interface IDashboardTemplateProviderFactory
{
    IDashboardTemplateProvider Create(DashboardGenerationContext context);
}

public interface IDashboardTemplatedStringResolver
{
    string Resolve(string input, FendaVia.Em2s.IEntityBase entity);
}

public interface IWidgetGenerationContextEnricher
{
    IList<(Widgets.WidgetGenerationContext context, Widgets.WidgetTemplateBase template)> Enrich(IEnumerable<(Widgets.WidgetGenerationContext context, Widgets.WidgetTemplateBase template)> widgetTemplatesWithContexts, Widgets.WidgetGenerationContextEnricherOptionsBase options);
}
