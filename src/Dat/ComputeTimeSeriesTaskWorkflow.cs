/*
 * Runs a time-series recomputation as a synchronous task. Execute copies the task's progress
 * reporter and cancellation token into the shared options object, logs the overall time range,
 * then blocks until ExecuteWorkflowStepByStepAsync finishes. That method splits the requested
 * intervals into time groups by the configured step. For each group it opens a compute session,
 * appends every interval, flushes for results and disposes the session, then publishes a
 * completion event when an internal bus is registered. The step method reads progress and
 * cancellation from options, so Execute must set them first.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using FendaVia.Em2s;
using FendaVia.Em2s.Collections;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.Dat;
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Bus;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.Dat
{
    internal class ComputeTimeSeriesTaskWorkflow : ITaskWorkflow
    {
        private readonly TimeSeriesAdministrationTimeSeriesComputeOptions options;
        private readonly ILogger logger;
        private readonly IExecutionContext executionContext;

        public ComputeTimeSeriesTaskWorkflow(TimeSeriesAdministrationTimeSeriesComputeOptions options, System.IServiceProvider serviceProvider, IExecutionContext executionContext)
        {
            this.options = options;
            // The logger is resolved with the TimeSeriesDataAdministrationService category, so
            // these messages are filed under that service rather than under this workflow.
            this.logger = serviceProvider.GetService<ILogger<TimeSeriesDataAdministrationService>>();
            this.executionContext = executionContext;
        }

        public void Execute(ITaskExecutionContext context)
        {
            // Storing the task's reporter and token on the options object is how the step method
            // and the compute steps see progress and cancellation.
            this.options.Progress = context.Progress;
            this.options.CancellationToken = context.CancellationToken;

            // Returning early on an empty list also keeps the Min/Max range logging below from
            // running over no elements.
            if (!this.options.TimeSeries.Any())
            {
                return;
            }

            this.logger.LogInformation(
                TimeSeriesDataAdministrationResources.ComputeTimeSeriesStart,
                this.options.TimeSeries.Min(ts => ts.StartTime),
                this.options.TimeSeries.Max(ts => ts.EndTime),
                this.options.TimeSeries.Count);

            // Execute is synchronous, so the async step loop is run to completion on this thread
            // before the result is inspected.
            bool success = AsyncHelper.RunSynchronously(
                async () => await this.ExecuteWorkflowStepByStepAsync(this.options)
            );

            // Do not log when cancellation is requested because is already logged elsewhere
            if (this.options.CancellationToken.IsCancellationRequested)
            {
                return;
            }

            if (success)
            {
                this.logger.LogInformation(
                    TimeSeriesDataAdministrationResources.ComputeTimeSeriesEnd,
                    this.options.TimeSeries.Min(ts => ts.StartTime),
                    this.options.TimeSeries.Max(ts => ts.EndTime),
                    this.options.TimeSeries.Count);
            }
            else
            {
                this.logger.LogWarning(
                    TimeSeriesDataAdministrationResources.ComputeTimeSeriesEndPartiallyFailed,
                    this.options.TimeSeries.Min(ts => ts.StartTime),
                    this.options.TimeSeries.Max(ts => ts.EndTime),
                    this.options.TimeSeries.Count);

                // Besides the log warning, the failure is also pushed to the task's progress
                // reporter so a status view can show it.
                this.options.Progress.ReportError(TimeSeriesDataAdministrationResourcesUI.ComputationTimeSeriesPartiallyFailed);
            }
        }

        private async Task<bool> ExecuteWorkflowStepByStepAsync(TimeSeriesAdministrationTimeSeriesComputeOptions options)
        {
            // A null Step falls back to TimeSpanHelper.MaxValueInSeconds as the width used to
            // split intervals into groups.
            TimeSpan timeSpan = this.options.Step ?? TimeSpanHelper.MaxValueInSeconds;
            // Each group item pairs the original interval with an IntervalTime. The loop rebuilds
            // intervals from that IntervalTime rather than from the series' own start and end.
            IReadOnlyList<IntervalTimeGroupItems<TimeSeriesInterval>> groups = TimeSeriesIntervalTimeHelper.Split(options.TimeSeries, (timeSeries) => new IntervalTime(timeSeries.StartTime, timeSeries.EndTime), timeSpan);

            for (int currentStep = 0; currentStep < groups.Count; currentStep++)
            {
                // Progress counts steps before they run. With 3 groups it reports 0/3, 1/3 and
                // 2/3, and the final 1/1 after the loop marks completion.
                options.Progress.Report(currentStep, groups.Count);

                // Cancellation check after progress to acknowledge current state for e.g. status UI
                if (this.options.CancellationToken.IsCancellationRequested)
                {
                    this.logger.LogInformation(TimeSeriesDataAdministrationResources.ComputeTimeSeriesStepCancelled, currentStep + 1, groups.Count);
                    // Returning true is not logged as success, because Execute checks the token
                    // first and returns silently.
                    return true;
                }

                TimeSeriesInterval[] timeSeriesIntervals = groups[currentStep].Items.Select(item => new TimeSeriesInterval(item.Item.TimeSeries, item.IntervalTime.Start, item.IntervalTime.End)).ToArray();

                this.logger.LogInformation(
                    TimeSeriesDataAdministrationResources.ComputeTimeSeriesStepStart,
                    $"{currentStep + 1}/{groups.Count}",
                    timeSeriesIntervals.Min(t => t.StartTime),
                    timeSeriesIntervals.Max(t => t.EndTime)
                );

                var stepWatch = System.Diagnostics.Stopwatch.StartNew();
                // The dispatcher is declared outside the try so the finally block disposes it only
                // if StartComputeSession returned one.
                IComputeDispatcher computeDispatcher = null;
                IReadOnlyList<TimeSeriesComputeInterval> timeSeriesComputeIntervals = timeSeriesIntervals.Select(o => new TimeSeriesComputeInterval(o.TimeSeries, new FiniteIntervalTime(o.StartTime, o.EndTime))).ToList();
                ComputeResults[] computationResults = null;

                try
                {
                    // A new session is opened per group, so DeletePreviousDataSamples applies
                    // separately to each step's intervals.
                    computeDispatcher = this.executionContext.StartComputeSession(
                        this.logger,
                        this.options.DeletePreviousDataSamples);

                    foreach (TimeSeriesInterval item in timeSeriesIntervals)
                    {
                        computeDispatcher.AppendObservedCompute(
                            item.StartTime,
                            item.EndTime,
                            item.TimeSeries
                        );
                    }

                    // If appending or flushing throws, the session is still disposed, but the
                    // exception skips publishing and ends the whole loop.
                    computationResults = computeDispatcher.Flush();
                }
                finally
                {
                    computeDispatcher?.Dispose();
                }

                // Awaiting PublishAndWaitAsync holds back the next group until the bus call for
                // this step completes.
                await this.PublishComputeStepCompletedEventAsync(timeSeriesComputeIntervals, computationResults, options.CancellationToken);

                // The elapsed time covers session start, flush and event publication for this
                // step.
                this.logger.LogInformation(TimeSeriesDataAdministrationResources.ComputeTimeSeriesStepEnd, $"{currentStep + 1}/{groups.Count}", timeSeriesIntervals.Min(t => t.StartTime), timeSeriesIntervals.Max(t => t.EndTime), stepWatch.Elapsed.TotalSeconds);
            }

            options.Progress.Report(1, 1);

            return true;
        }

        private async Task PublishComputeStepCompletedEventAsync(IReadOnlyList<TimeSeriesComputeInterval> timeSeriesComputeIntervals, ComputeResults[] computationResults, CancellationToken cancellationToken)
        {
            // When no IInternalEventBus is registered, the step completes without publishing
            // anything.
            IInternalEventBus bus = this.executionContext.GetService<IInternalEventBus>();

            if (bus == null)
            {
                return;
            }

            IComputeStepCompleted computeStepCompleted = new ComputeStepCompleted
            {
                TimeSeriesComputeIntervalList = timeSeriesComputeIntervals,
                ComputationResults = computationResults
            };

            await bus.PublishAndWaitAsync(computeStepCompleted, cancellationToken);
        }
    }
}
