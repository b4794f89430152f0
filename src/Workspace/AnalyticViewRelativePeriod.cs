/*
 * Period of type Relative whose extent is held in the RelativePeriod string.
 */
namespace Lordetro.Em2s.Application.Web.API.Workspace
{
    public class AnalyticViewRelativePeriod : AnalyticViewPeriod
    {
        public AnalyticViewRelativePeriod() : base(AnalyticViewPeriodType.Relative)
        {
        }

        public string RelativePeriod { get; set; }
    }
}
