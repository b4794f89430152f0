/*
 * Holds a time series together with a start and an end time, both checked to be UTC and free of
 * milliseconds. It exposes them read-only along with a readable description.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using static FendaVia.Em2s.ValidationHelper;

namespace Lordetro.Em2s.Application.Web.API.Dat;

internal sealed class TimeSeriesInterval {
    private readonly TimeSeriesBase timeSeries;
    private readonly DateTime startTime;
    private readonly DateTime endTime;

    /// <summary>
    /// Takes the bounds from a finite interval and hands them to the main constructor, which runs
    /// the time checks.
    /// </summary>
    public TimeSeriesInterval(TimeSeriesBase timeSeries, FiniteIntervalTime interval) : this(timeSeries, interval.Start, interval.End) {
        IsNotNull(timeSeries, nameof(timeSeries));
        IsNotNull(interval, nameof(interval));
    }
    public TimeSeriesInterval(TimeSeriesBase timeSeries, DateTime startTime, DateTime endTime) {
        IsNotNull(timeSeries, nameof(timeSeries));
        IsUtcDateTime(startTime, nameof(startTime));
        HasNoMillisecond(startTime, nameof(startTime));
        IsUtcDateTime(endTime, nameof(endTime));
        HasNoMillisecond(endTime, nameof(endTime));

        this.timeSeries = timeSeries;
        this.startTime = startTime;
        this.endTime = endTime;
    }

    public TimeSeriesBase TimeSeries => timeSeries;
    public DateTime StartTime => startTime;
    public DateTime EndTime => endTime;

    public override string ToString() {
        // Dates are formatted with the current culture.
        return "{0}: {1} => {2} (Id: {3}, Mnemonic: {4})".FormatCurrentCulture(TimeSeries.Name, StartTime, EndTime, TimeSeries.Id, TimeSeries.Mnemonic);
    }
}
