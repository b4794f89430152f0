/*
 * Serves dashboard templates read from YAML files supplied by the registered template file
 * providers. Files are turned into templates by the YAML serializer, using the known types taken
 * from the registered IYamlSerializerType entries. GetTemplateAsync prepares the cache first, then
 * asks it for the template that fits the request attributes, scored by ComputeTemplateScore.
 */
using System.Text.Json;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using Lordetro.Em2s.Application.Dashboard;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Generator.Template.Yaml;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Yaml;

internal class YamlDashboardTemplateProvider: YamlTemplateProviderBase<DashboardTemplate, IDashboardTemplateFileProvider>, IDashboardTemplateProvider
{
    private readonly IEnumerable<Type> yamlKnownTypes;
    public YamlDashboardTemplateProvider(IEnumerable<IDashboardTemplateFileProvider> fileProviders, IEnumerable<IYamlSerializerType> yamlSerializerTypes, ILogger<YamlDashboardTemplateProvider> logger): base(fileProviders, logger)
    {
        this.yamlKnownTypes = yamlSerializerTypes.Select(p => p.Type);
    }

    public async Task<DashboardTemplate> GetTemplateAsync(DashboardGenerationContext context)
    {
        await PrepareCache();
        var template = GetYamlTemplateFromCache(new DashboardTemplateDescriptorContext(context.Attributes));
        
        // When no template fits, a DashboardBuilderException is thrown that quotes the request
        // attributes as JSON.
        if (template == null)
        {
            var attributesString = JsonSerializer.Serialize(context.Attributes);
            throw new DashboardBuilderException(string.Format(DashboardResources.DashboardTemplateNotFoundOrNotWellFormatted, attributesString));
        }

        return template;
    }

    protected override Task<DashboardTemplate?> ToTemplateAsync(IFileInfo fileInfo)
    {
        return Task.FromResult(fileInfo.ToDashboardTemplate(this.yamlKnownTypes, this.Logger));
    }

    /// <summary>
    /// Each request attribute that the template also defines must match, ignoring case, or the
    /// template scores -1. Each matching attribute adds 1, and attributes the template lacks are
    /// ignored. For a request {site: a, kind: x}, a template with site: A scores 1 and one with
    /// site: B scores -1.
    /// </summary>
    protected override int ComputeTemplateScore(DashboardTemplate template, TemplateDescriptorContextBase context)
    {
        // Only take in account filters
        var templateFilterScore = 0;
        foreach (var filter in context.Attributes)
        {
            if (template.Attributes.TryGetValue(filter.Key, out var value))
            {
                if (!string.Equals(value.ToString(), filter.Value, StringComparison.OrdinalIgnoreCase))
                    return -1;
        
                templateFilterScore++;
            }
        }
        
        return templateFilterScore;
    }
}
