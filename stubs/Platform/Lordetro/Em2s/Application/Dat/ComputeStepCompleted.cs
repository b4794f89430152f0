// Stand-in for the missing platform: the event of a finished computation step.
using FendaVia.Em2s.Execution;

namespace Lordetro.Em2s.Application.Dat;

public interface IComputeStepCompleted
{
    IReadOnlyList<TimeSeriesComputeInterval> TimeSeriesComputeIntervalList { get; }

    ComputeResults[] ComputationResults { get; }
}
