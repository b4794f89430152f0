/*
 * Deletes data samples from each given series in turn, using one criteria, and reports progress
 * per series.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using System.Collections.Generic;
using System.Linq;

namespace Lordetro.Em2s.Application.Web.API.Dat
{
    internal class DeleteTimeSeriesTaskWorkflow : ITaskWorkflow
    {
        private readonly IEnumerable<TimeSeriesBase<double>> timeSeries;
        private readonly DataSamplesDeletionCriteria criteria;

        public DeleteTimeSeriesTaskWorkflow(IEnumerable<TimeSeriesBase<double>> timeSeries, DataSamplesDeletionCriteria criteria)
        {
            this.timeSeries = timeSeries;
            this.criteria = criteria;
        }

        public void Execute(ITaskExecutionContext context)
        {
            // The sequence is materialized once so its length and elements stay fixed through the
            // loop. An empty input reports only the final 1/1.
            TimeSeriesBase<double>[] ts = this.timeSeries.ToArray();
            for (int i = 0; i < ts.Length; i++)
            {
                context.Progress.Report(i, ts.Length);
                ts[i].DeleteDataSamples(this.criteria);
            }
            context.Progress.Report(1, 1);
        }
    }
}
