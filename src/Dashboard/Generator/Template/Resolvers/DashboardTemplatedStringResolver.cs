/*
 * Replaces each {{path}} placeholder in a string with a value read from an entity. The path is
 * split on dots and followed one property at a time, and each step uses the template metadata for
 * the current object's runtime type. An unknown property, a null value or missing metadata turns
 * the placeholder into an empty string.
 */
using FendaVia.Em2s;
using System.Text.RegularExpressions;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Entities.Templating;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers;

internal partial class DashboardTemplatedStringResolver : IDashboardTemplatedStringResolver
{
    private readonly IEntityTemplateMetadataProvider entityTemplateMetadataProvider;

    /// <summary>
    /// [^}]+ needs at least one character, so "{{}}" is left untouched, and the captured group
    /// excludes the braces.
    /// </summary>
    [GeneratedRegex(@"\{\{([^}]+)\}\}", RegexOptions.Compiled)]
    private static partial Regex TemplatePattern();

    public DashboardTemplatedStringResolver(IEntityTemplateMetadataProvider entityTemplateMetadataProvider)
    {
        this.entityTemplateMetadataProvider = entityTemplateMetadataProvider;
    }

    public string Resolve(string input, IEntityBase entity)
    {
        // Empty input or a null entity returns the input unchanged, with its placeholders still in
        // it.
        if (string.IsNullOrEmpty(input))
            return input;
        
        if (entity is null) 
            return input;

        var metadata = this.entityTemplateMetadataProvider.GetEntityMetadata(entity.GetType());

        return TemplatePattern().Replace(input, match =>
        {
            var propertyPath = match.Groups[1].Value;
            return GetStringValue(metadata, entity, propertyPath);
        });
    }

    private string GetStringValue(EntityTemplateMetadata? metadata, object instance, string propertyPath)
    {
        // Spaces around the path are trimmed, so "{{ Parent.Name }}" becomes ["Parent", "Name"]:
        // Parent is read from the entity, then Name is read from the parent using its own type's
        // metadata.
        var pathParts = propertyPath.Trim().Split('.');
        var counter = 1;
        foreach (var part in pathParts)
        {
            var prop = metadata?.GetProperty(part);
            if (prop is null)
                return string.Empty;

            var value = prop.GetValue(instance);
            if (value is null)
                return string.Empty;

            // Only the last part is turned into text with ToString; each earlier part becomes the
            // instance for the next step.
            if (counter == pathParts.Length)
                return value.ToString() ?? string.Empty;

            instance = value;
            metadata = this.entityTemplateMetadataProvider.GetEntityMetadata(instance.GetType());
            if (metadata is null)
                return string.Empty;

            counter++;
        }

        return string.Empty;
    }
}
