// Stand-in for the missing platform: declares the OpenAPI documents of a module.
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.OpenApi;

public class OpenApiOptions
{
    private readonly IServiceCollection services;

    public OpenApiOptions(IServiceCollection services) => this.services = services;

    /// <summary>A document holding the controllers of <typeparamref name="TModule"/>'s assembly whose group is the document's name.</summary>
    public OpenApiOptions AddScopedOpenApiDocument<TModule>(string documentName, string title)
    {
        var assembly = typeof(TModule).Assembly;
        services.AddOpenApi(documentName, options =>
        {
            options.ShouldInclude = description => description.GroupName == documentName
                && description.ActionDescriptor is ControllerActionDescriptor action
                && action.ControllerTypeInfo.Assembly == assembly;
            options.AddDocumentTransformer((document, _, _) =>
            {
                document.Info.Title = title;
                return Task.CompletedTask;
            });
        });
        return this;
    }
}
