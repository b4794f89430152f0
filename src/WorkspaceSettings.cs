/*
 * Two plain boolean flags, each freely set and read, with no logic.
 */
namespace Lordetro.Em2s.Application.Web.API;

public class WorkspaceSettings
{
    public bool EnableDataEdition { get; set; }

    public bool IsSearchAllowed { get; set; }
}
