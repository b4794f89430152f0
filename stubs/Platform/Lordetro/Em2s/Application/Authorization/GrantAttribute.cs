// Stand-in for the missing platform: the attribute that guards controllers by permission or platform role.
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Authorization;

/// <summary>
/// 401 for an anonymous caller, 403 for a user without the profile permission (on some node; an administrator has them all)
/// or without one of the platform roles.
/// "KnownUser" asks only for a signed-in user.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
public sealed class GrantAttribute : Attribute, IAsyncAuthorizationFilter
{
    public const string KnownUser = nameof(KnownUser);

    public GrantAttribute(string permission = null, PlatformRoles platformRoles = PlatformRoles.None)
    {
        Permission = permission;
        PlatformRoles = platformRoles;
    }

    public GrantAttribute(PlatformRoles platformRoles) : this(null, platformRoles)
    {
    }

    public string Permission { get; }

    public PlatformRoles PlatformRoles { get; }

    public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
    {
        if (context.HttpContext.User.Identity?.IsAuthenticated != true)
        {
            context.Result = new ChallengeResult();
            return;
        }

        var checker = context.HttpContext.RequestServices.GetRequiredService<IAuthorizationChecker>();
        bool granted = true;
        if (!string.IsNullOrEmpty(Permission) && Permission != KnownUser)
        {
            granted = await checker.IsCurrentUserAdmin() || await checker.HasProfilePermission(Permission);
        }

        if (granted && PlatformRoles != PlatformRoles.None)
        {
            granted = false;
            foreach (var role in Enum.GetValues<PlatformRoles>().Where(r => r != PlatformRoles.None && PlatformRoles.HasFlag(r)))
            {
                granted |= await checker.IsInRoleAsync(role.ToString());
            }
        }

        if (!granted)
        {
            context.Result = new ForbidResult();
        }
    }
}
