namespace Lordetro.Em2s.Application.Web.API.Infrastructure;

internal static class ConfigurationExtensions
{
    public const string StatelessKey = "Em2s:Stateless";

    /// <summary>
    /// Whether the platform runs without the entity configuration store.
    /// </summary>
    public static bool IsStateless(this IConfiguration configuration) => configuration.GetValue<bool>(StatelessKey);
}
