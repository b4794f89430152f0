using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.Abstractions.TimeSeries;

/// <summary>
/// A sample as it is shown: its data, its validity status and its comment.
/// </summary>
public class DisplayFormatedDataSample<T>
{
    public DisplayFormatedDataSample(DataSample<T> formatedData) => FormatedData = formatedData;

    public DataSample<T> FormatedData { get; }

    public DataSampleValidityStatus? ValidityStatus { get; private set; }

    public DisplayDataSampleComments Comment { get; private set; }

    public DisplayFormatedDataSample<T> WithValidityStatus(Func<DisplayFormatedDataSample<T>, DataSampleValidityStatus?> validityStatus)
    {
        ValidityStatus = validityStatus(this);
        return this;
    }

    public DisplayFormatedDataSample<T> WithComment(DisplayDataSampleComments comment)
    {
        Comment = comment;
        return this;
    }
}

/// <summary>
/// The comment of a sample.
/// </summary>
public class DisplayDataSampleComments
{
    public string Message { get; init; }

    public static DisplayDataSampleComments From(string message) => new() { Message = message };
}

public static class ValidityStatusHelper
{
    /// <summary>
    /// The validity status of a sample, none for a missing one.
    /// </summary>
    public static DataSampleValidityStatus? GetValidityStatus<T>(DisplayFormatedDataSample<T> sample) =>
        sample?.FormatedData.IsNotMissing() == true ? sample.FormatedData.GetValidityStatus() : null;
}
