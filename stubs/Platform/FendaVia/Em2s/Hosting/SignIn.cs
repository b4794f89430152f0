// Stand-in for the missing platform: the sign-in service, HTTP Basic against the identity stand-in's users.
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Text.Encodings.Web;
using Lordetro.Em2s.Application.Authorization;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FendaVia.Em2s.Hosting;

public class BasicAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
    public const string SchemeName = "Basic";

    private readonly UserStore userStore;

    public BasicAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, UserStore userStore)
        : base(options, logger, encoder) => this.userStore = userStore;

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        if (!AuthenticationHeaderValue.TryParse(Request.Headers.Authorization, out var header) || !string.Equals(header.Scheme, SchemeName, StringComparison.OrdinalIgnoreCase) || header.Parameter == null)
        {
            return Task.FromResult(AuthenticateResult.NoResult());
        }

        string[] credentials;
        try
        {
            credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Parameter)).Split(':', 2);
        }
        catch (FormatException)
        {
            return Task.FromResult(AuthenticateResult.Fail("Malformed credentials."));
        }

        var user = userStore.SignIn(credentials[0], credentials.Length > 1 ? credentials[1] : null, Request.Headers.UserAgent.ToString());
        if (user == null)
        {
            return Task.FromResult(AuthenticateResult.Fail("Invalid user name or password."));
        }

        var claims = new List<Claim> { new(ClaimTypes.Name, user.UserName), new(ClaimTypes.NameIdentifier, user.UserName) };
        claims.AddRange(Enum.GetValues<PlatformRoles>().Where(r => r != PlatformRoles.None && user.Roles.HasFlag(r)).Select(r => new Claim(ClaimTypes.Role, r.ToString())));
        var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, SchemeName));
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, SchemeName)));
    }

    protected override Task HandleChallengeAsync(AuthenticationProperties properties)
    {
        Response.Headers.WWWAuthenticate = $"{SchemeName} realm=\"em2s\"";
        return base.HandleChallengeAsync(properties);
    }
}

public static class SignInServiceCollectionExtensions
{
    /// <summary>The sign-in stand-in's authentication scheme (HTTP Basic), as the default scheme.</summary>
    public static AuthenticationBuilder AddSignInStandIn(this IServiceCollection services) =>
        services.AddAuthentication(BasicAuthenticationHandler.SchemeName)
                .AddScheme<AuthenticationSchemeOptions, BasicAuthenticationHandler>(BasicAuthenticationHandler.SchemeName, null);
}
