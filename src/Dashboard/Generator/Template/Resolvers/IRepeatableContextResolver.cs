/*
 * Declares a resolver that expands one generation context over a repeatable template.
 */
using System.Collections.Generic;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;

namespace Lordetro.Em2s.Application.Web.API.Dashboard.Generator.Template.Resolvers;

public interface IRepeatableContextResolver
{
    /// <summary>
    /// The constraint requires a parameterless constructor, so implementations can create each
    /// repeated context of type T.
    /// </summary>
    IEnumerable<T> RepeatContext<T>(RepeatableTemplateBase template, GenerationContextBase context) where T : GenerationContextBase, new();
}
