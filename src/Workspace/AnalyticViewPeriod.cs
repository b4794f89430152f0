/*
 * Abstract base for a view's time period. Each subclass fixes its Type, and
 * AnalyticViewPeriodConverter reads that Type to choose the concrete class when deserializing. The
 * KnownType attributes name the three subclasses for DataContract-style serializers.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Application.Web.API.Workspace
{
    [KnownType(typeof(AnalyticViewRelativePeriod))]
    [KnownType(typeof(AnalyticViewStaticPeriod))]
    [KnownType(typeof(AnalyticViewDetailedPeriod))]
    [JsonConverter(typeof(AnalyticViewPeriodConverter))]
    public abstract class AnalyticViewPeriod
    {
        protected AnalyticViewPeriod(AnalyticViewPeriodType type)
        {
            Type = type;
        }

        public AnalyticViewPeriodType Type { get; }
    }
}
