/*
 * Helpers over IFeatureManager for checking feature flags, including the stateless flag.
 */
using Microsoft.FeatureManagement;

namespace Lordetro.Em2s.Application.Web.API.Settings;

internal static class FeatureManagerExtensions
{
    /// <summary>
    /// ConfigurationExtensions.IsStateless builds its configuration key from this constant, so
    /// renaming it changes what both read.
    /// </summary>
    public const string StatelessFeature = "Stateless";

    /// <summary>
    /// Runs the action when the feature is on.
    /// </summary>
    public static async Task IfFeatureIsEnabledAsync(this IFeatureManager featureManager, string feature, Action action)
    {
        // The action runs only after the check completes, and it runs synchronously.
        if (await featureManager.IsEnabledAsync(feature))
        {
            action();
        }
    }

    public static Task<bool> IsStatelessFeatureEnabledAsync(this IFeatureManager featureManager) => featureManager.IsEnabledAsync(StatelessFeature);
}
