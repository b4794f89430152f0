using System.Security.Claims;

namespace Lordetro.Em2s.Application.Web.API.Identity;

/// <summary>
/// The signed-in user of the current request.
/// </summary>
public interface IIdentityService
{
    string CurrentUserId { get; }

    ClaimsPrincipal CurrentUser { get; }
}
