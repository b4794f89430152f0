/*
 * Period class the converter picks for both DetailedObserved and DetailedForecast. Unlike the
 * other period classes, it receives its Type through the constructor, so that value is bound by
 * name from the JSON when the object is read.
 */
namespace Lordetro.Em2s.Application.Web.API.Workspace
{
    public class AnalyticViewDetailedPeriod : AnalyticViewPeriod
    {
        public AnalyticViewDetailedPeriod(AnalyticViewPeriodType type) : base(type)
        {
        }

        public DateTimeOffset Start { get; set; }
        public DateTimeOffset Reference { get; set; }
        public DateTimeOffset End { get; set; }
        public string ObservedDuration { get; set; }
        public string ForecastDuration { get; set; }
    }
}
