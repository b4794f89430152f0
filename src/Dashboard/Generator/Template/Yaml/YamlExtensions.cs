/*
 * Maps YAML tags of the form !TypeName to the given types, so objects of different kinds can be
 * read without a type property.
 */
using YamlDotNet.Core;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using YamlDotNet.Serialization.NodeTypeResolvers;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Yaml;

internal static class YamlExtensions
{
    public static DeserializerBuilder WithTagMappingResolver(this DeserializerBuilder deserializerBuilder, ICollection<Type> types)
    {
        if (!types.Any())
        {
            return deserializerBuilder;
        }

        var tagMappings = new Dictionary<TagName, Type>();
        foreach (var type in types)
        {
            // Only the simple type name is used, so two types that share a name make
            // Dictionary.Add throw.
            tagMappings.Add($"!{type.Name}", type);
        }
        
        // The existing tag resolver is removed before one with these mappings is added, so only
        // these mappings resolve tags.
        deserializerBuilder.WithoutNodeTypeResolver<TagNodeTypeResolver>();
        return deserializerBuilder
            .WithNodeTypeResolver(new TagNodeTypeResolver(tagMappings));
    }
}
