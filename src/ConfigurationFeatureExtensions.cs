namespace Lordetro.Em2s.Application.Web.API;

internal static class ConfigurationFeatureExtensions
{
    /// <summary>
    /// Runs the action when the feature flag is on in the configuration (the key that feature management reads).
    /// </summary>
    public static void IfFeatureIsEnabled(this IConfiguration configuration, string feature, Action action)
    {
        if (configuration.GetValue<bool>($"FeatureManagement:{feature}"))
        {
            action();
        }
    }
}
