/*
 * Registers IdentityService as the single shared IIdentityService for the container's lifetime and
 * returns the collection for chaining.
 */
using Microsoft.Extensions.DependencyInjection;
using Lordetro.Em2s.Application.Web.API.Identity;

namespace Microsoft.Extensions.DependencyInjection
{
    internal static class IdentitySetupExtensions
    {
        internal static IServiceCollection AddIdentityService(this IServiceCollection services)
        {
            return services
                .AddSingleton<IIdentityService, IdentityService>();
        }
    }
}
