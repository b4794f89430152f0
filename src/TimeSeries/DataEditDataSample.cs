/*
 * Holds one sample for data editing: it copies time, update time, missing flag, value and validity
 * status from a DataSample, and the caller sets the comment and user-input flag afterwards.
 */
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Abstractions.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

public class DataEditDataSample<TValue>
{
    public DataEditDataSample()
    {
    }

    public DataEditDataSample(DataSample<TValue> sample)
    {
        this.Time = sample.Time;
        this.UpdatedTime = sample.UpdatedTime;
        this.IsMissing = sample.IsMissing;
        // A missing sample leaves Value at default(TValue) and does not read the sample's value.
        if (!sample.IsMissing)
        {
            this.Value = sample.Value;
        }

        this.ValidityStatus = sample.GetValidityStatus();
    }

    public DateTime Time { get; set; }

    public DateTime? UpdatedTime { get; set; }
    public bool IsMissing { get; set; }

    public TValue Value { get; set; }

    public DataSampleValidityStatus ValidityStatus { get; set; }

    public DisplayDataSampleComments Comment { get; set; }
    public bool IsUserInput { get; set; }
}
