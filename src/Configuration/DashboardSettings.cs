/*
 * Dashboards are on by default, and YAML template file paths default to an empty array.
 */
namespace Lordetro.Em2s.Application.Web.API.Configuration
{
    public class DashboardSettings
    {
        public bool Enabled { get; set; } = true;
        public string[] YamlTemplateFilesPaths { get; init; } = Array.Empty<string>();
    }
}
