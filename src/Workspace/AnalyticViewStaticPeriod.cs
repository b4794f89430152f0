/*
 * Period of type Static bounded by fixed Start and End timestamps with offsets.
 */
namespace Lordetro.Em2s.Application.Web.API.Workspace
{
    public class AnalyticViewStaticPeriod : AnalyticViewPeriod
    {
        public AnalyticViewStaticPeriod() : base(AnalyticViewPeriodType.Static)
        {
        }

        public DateTimeOffset Start { get; set; }
        public DateTimeOffset End { get; set; }
    }
}
