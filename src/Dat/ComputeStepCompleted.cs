/*
 * Init-only carrier for a finished compute step: the series intervals that were computed and their
 * computation results.
 */
using System.Collections.Generic;

using Lordetro.Em2s.Bus;
using Lordetro.Em2s.Application.Dat;

namespace Lordetro.Em2s.Application.Web.API.Dat
{
    using FendaVia.Em2s.Execution;

    internal class ComputeStepCompleted
        : IComputeStepCompleted
    {
        public IReadOnlyList<TimeSeriesComputeInterval> TimeSeriesComputeIntervalList { get; init; }

        public ComputeResults[] ComputationResults { get; init; }
    }
}
