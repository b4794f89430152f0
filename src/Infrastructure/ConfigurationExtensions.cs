namespace Lordetro.Em2s.Application.Web.API.Infrastructure;

internal static class ConfigurationExtensions
{
    /// <summary>
    /// Whether the platform runs without the entity configuration store: the feature flag that
    /// <see cref="Settings.FeatureManagerExtensions.IsStatelessFeatureEnabledAsync"/> reads.
    /// </summary>
    public static bool IsStateless(this IConfiguration configuration) =>
        configuration.GetValue<bool>("FeatureManagement:" + Settings.FeatureManagerExtensions.StatelessFeature);
}
