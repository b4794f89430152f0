namespace Lordetro.Em2s.Application.Web.API.NlsResources;

/// <summary>
/// The namespace of the module's localized texts.
/// </summary>
internal static class NlsResourcesNamespace
{
}
