namespace Lordetro.Em2s.Application.Web.API;

/// <summary>
/// Route parts shared by the controllers.
/// </summary>
internal static class Constants
{
    public const string ApiRouteBase = "api/em2s.platform";
    public const string ApiRouteProfiles = "profiles";
}
