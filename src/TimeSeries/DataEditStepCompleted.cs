/*
 * Holds the result of one completed data-edit step: the edited time series, the samples the save
 * reported, and the computation results, all set once from the constructor and read-only
 * afterwards.
 */
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Bus;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

public class DataEditStepCompleted(TimeSeriesBase<double> timeSeries, IReadOnlyList<SavedDataSample<double>> savedDataSamples, ComputeResults[] computationResults) : IDataEditStepCompleted
{
    public TimeSeriesBase<double> TimeSeries { get; } = timeSeries;

    public IReadOnlyList<SavedDataSample<double>> SavedDataSamples { get; } = savedDataSamples;

    public IReadOnlyList<ComputeResults> ComputationResults { get; } = computationResults;
}
