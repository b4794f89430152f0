/*
 * Builds the payload for editing a time series. Create copies the series information and its lock
 * date, then fills Data by walking the samples in order, attaching pending comments to each
 * sample, flagging user input, and trimming the result to the requested interval.
 */
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.Abstractions.TimeSeries;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

public class DataEditDataSamples<TValue>
{
    public ScalarDataSource DataSource { get; set; }

    public TimeSeriesInformation TimeSeriesInformation { get; set; }

    public DataEditDataSample<TValue>[] Data { get; set; }

    public DateTime? LockDate { get; set; }

    public static DataEditDataSamples<TValue> Create(TimeSeriesInformation timeSeries,
        ScalarDataSource dataSource, IEnumerable<DataSample<TValue>> dataSamples, DataSamplesComments comments,
        DateTime intervalStartTime, DateTime intervalEndTime) =>
        new()
        {
            TimeSeriesInformation = timeSeries,
            LockDate = timeSeries.LockDate,
            DataSource = dataSource,
            Data = MergeDataSamplesAndComments(dataSamples, comments, intervalStartTime, intervalEndTime).ToArray(),
        };

    private static IEnumerable<DataEditDataSample<TValue>> MergeDataSamplesAndComments(
        IEnumerable<DataSample<TValue>> dataSamples, DataSamplesComments dataSamplesComments, DateTime intervalStartTime
        , DateTime intervalEndTime)
    {
        // The merged comment list is consumed from the front, so the pairing assumes comments and
        // samples both come in ascending time order; comments later than the last sample are never
        // attached.
        var commentsList = dataSamplesComments.MergeAndSimplify();
        var editSamples = new List<DataEditDataSample<TValue>>();
        foreach (var dataSample in dataSamples)
        {
            DisplayDataSampleComments comment = null;
            // Every comment not later than the sample's time and not yet attached goes to this sample,
            // joined by "; ". Example: comments at 10:00 and 10:05 with samples at 10:10 and 10:20
            // both go to the first sample.
            while (commentsList.Count > 0 && commentsList[0].Time <= dataSample.Time)
            {
                comment = DisplayDataSampleComments.From(comment == null ? commentsList[0].Message : comment.Message + "; " + commentsList[0].Message);
                commentsList.RemoveAt(0);
            }

            // A sample counts as user input when any of its tags is named UserInput, compared
            // case-insensitively.
            editSamples.Add(new DataEditDataSample<TValue>(dataSample)
            {
                Comment = comment,
                IsUserInput = dataSample.Tags.Any(p => p.Name.Equals("UserInput", StringComparison.OrdinalIgnoreCase))
            });
        }

        // The filter keeps samples whose time lies within the interval, with both ends inclusive;
        // it runs after merging, so samples before the interval still absorb their comments, which
        // are then dropped with them.
        IEnumerable<DataEditDataSample<TValue>> filteredSamples =
            editSamples.Where(p =>
                p.Time >= intervalStartTime &&
                p.Time <= intervalEndTime);

        // If no sample falls in the interval, all samples are returned unfiltered instead of an
        // empty result.
        if (!filteredSamples.Any())
        {
            return editSamples;
        }

        return filteredSamples;
    }
}
