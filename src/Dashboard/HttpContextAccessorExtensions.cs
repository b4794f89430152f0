using Microsoft.AspNetCore.Http;

namespace Lordetro.Em2s.Application.Web.API.Dashboard;

internal static class HttpContextAccessorExtensions
{
    /// <summary>
    /// Reads the name claim first and falls back to the name identifier claim. Returns null if
    /// neither is present. This needs an active HttpContext.
    /// </summary>
    internal static string? GetUserName(this IHttpContextAccessor httpContextAccessor)
    {
        string? userId = httpContextAccessor.HttpContext!.User.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name")?.Value;
        if (string.IsNullOrEmpty(userId))
        {
            userId = httpContextAccessor.HttpContext!.User.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier")?.Value;
        }
        
        return userId;
    }
}
