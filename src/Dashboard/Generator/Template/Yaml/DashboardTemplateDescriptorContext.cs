/*
 * Wraps the request attributes so they can be matched against template attributes when a template
 * is picked.
 */
using Lordetro.Em2s.Application.Dashboard.Generator.Template;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Yaml;
public class DashboardTemplateDescriptorContext: TemplateDescriptorContextBase
{
    public DashboardTemplateDescriptorContext(IReadOnlyDictionary<string, string> attributes) : base(attributes)
    {
        
    }
}
