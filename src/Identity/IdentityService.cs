/*
 * Exposes the current request's user through IHttpContextAccessor, as a ClaimsPrincipal and as a
 * user id string.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;


namespace Lordetro.Em2s.Application.Web.API.Identity;

public class IdentityService : IIdentityService
{
    private readonly IHttpContextAccessor httpContextAccessor;

    public IdentityService(IHttpContextAccessor httpContextAccessor)
    {
        this.httpContextAccessor = httpContextAccessor;
    }

    public string CurrentUserId
    {
        // Falls back to "DefaultUser" when there is no HTTP context or user, or when the identity
        // name is null.
        get { return this.httpContextAccessor?.HttpContext?.User?.Identity!.Name ?? "DefaultUser"; }
    }

    public ClaimsPrincipal? CurrentUser {
        get {
            return this.httpContextAccessor?.HttpContext?.User;
                }
    }
}
