/*
 * Reads a YAML file into a DashboardTemplate, using camel-case property names and tags mapped to
 * the given known types. Any failure while opening, reading or parsing is logged with the file
 * name and gives a null result instead of an exception.
 */
using System.Text;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Yaml;

internal static class DashboardYamlSerializer
{
    public static DashboardTemplate? ToDashboardTemplate(this IFileInfo fileInfo, IEnumerable<Type> knownTypes, ILogger logger)
    {
        try
        {
            using (var stream = fileInfo.CreateReadStream())
            {
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    // We won't need a deserializer factory with more performance
                    // but we need to be able to deserialize different kind of types without any type property in the json/yaml
                    // https://github.com/aaubry/YamlDotNet/wiki/Serialization.Deserializer#deserializing-an-object-graph

                    return Deserialize<DashboardTemplate>(reader, knownTypes);
                }
            }
        }
        catch (Exception e)
        {
            logger.LogError(e,"Error occured while reading template file: {TemplateFile}", fileInfo.Name);
        }

        return null;
    }
    
    private static T? Deserialize<T>(TextReader content, IEnumerable<Type> knownTypes)
    {
        // A new deserializer is built for every file. Known types are de-duplicated first because
        // identical entries would collide when the tag mappings are added.
        var deserializer = new DeserializerBuilder()
            .WithTagMappingResolver(knownTypes.Distinct().ToList())
            .WithNamingConvention(CamelCaseNamingConvention.Instance)
            .Build();
        return deserializer.Deserialize<T>(content);
    }
}
