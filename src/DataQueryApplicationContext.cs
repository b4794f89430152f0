/*
 * Holds the time settings and optional hierarchy node of a data query and turns them into an
 * IDataSourceContext through DataSourceContextFactory.
 */
using System;
using System.Text.Json.Serialization;
using Lordetro.Em2s.Application.TimeSeries;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Web.API
{
    public class DataQueryApplicationContext
    {
        public DataQueryApplicationTime TimeContext { get; set; }

        public Guid? CurrentHierarchyNode { get; set; }

        public IDataSourceContext ConvertToDataSourceContext(DataSourceContextFactory dataSourceContextFactory)
        {
            // TimeContext must be set. When UseMostRecentValues is true, Time is ignored and the
            // current UTC time is used; otherwise Time is converted to UTC and rounded to seconds.
            var time = TimeContext.UseMostRecentValues ? DateTimeHelper.UtcNowInSeconds : DateTimeHelper.RoundToSeconds(TimeContext.Time.ToUniversalTime());

            return dataSourceContextFactory.Create(
                applicationTime: time,
                currentHierarchyNodeId: CurrentHierarchyNode,
                isSnapshotTime: TimeContext.IsSnapshotTime
                );
        }
    }
}
