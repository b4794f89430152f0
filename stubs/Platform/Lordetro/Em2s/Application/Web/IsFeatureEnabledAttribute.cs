// Stand-in for the missing platform: hides a controller (404) while a feature flag is off.
using Microsoft.FeatureManagement.Mvc;

namespace Lordetro.Em2s.Application.Web;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public sealed class IsFeatureEnabledAttribute : FeatureGateAttribute
{
    public IsFeatureEnabledAttribute(string feature) : base(feature)
    {
    }
}
