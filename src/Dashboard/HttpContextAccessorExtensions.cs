/*
 * Reads the current user's name from the Name claim and falls back to the NameIdentifier claim
 * when that one is missing or empty. It needs an active HttpContext and can return null.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace Lordetro.Em2s.Application.Web.API.Dashboard;

internal static class HttpContextAccessorExtensions
{
    internal static string? GetUserName(this IHttpContextAccessor httpContextAccessor)
    {
        string? userName = httpContextAccessor.HttpContext!.User.FindFirst(ClaimTypes.Name)?.Value;
        if (string.IsNullOrEmpty(userName))
        {
            userName = httpContextAccessor.HttpContext!.User.FindFirst(ClaimTypes.NameIdentifier)?.Value;
        }
        
        return userName;
    }
}
