// Stand-in for the missing platform: the YAML template folders and tag types that the template provider reads.
namespace Lordetro.Em2s.Application.Dashboard.Generator.Template.Yaml;

public interface IDashboardTemplateFileProvider : ITemplateFileProvider
{
}

public interface IYamlSerializerType
{
    Type Type { get; }
}
