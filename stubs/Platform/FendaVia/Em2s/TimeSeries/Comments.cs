// Stand-in for the missing platform: comments on the samples of a time series.
namespace FendaVia.Em2s.TimeSeries;

public class DataSamplesComment
{
    public int Id { get; init; }

    public string Type { get; init; }

    public string Message { get; init; }
}

public class DataSamplesCommentsAtTime
{
    public DateTime Time { get; init; }

    public IEnumerable<DataSamplesComment> Comments { get; init; } = [];
}

public class DataSamplesComments
{
    public List<DataSamplesCommentsAtTime> Times { get; init; } = [];
}

public class DataSamplesCommentCriteria
{
    public DataSamplesCommentCriteria(IntervalTime interval) => Interval = interval;

    public IntervalTime Interval { get; }
}

public class DataSamplesCommentDeletion
{
    public DataSamplesCommentDeletion(int id) => Id = id;

    public int Id { get; }

    public List<DateTime> Times { get; } = [];
}

public class DataSamplesCommentCreation
{
    public DataSamplesCommentCreation(string type, string message, List<DateTime> times)
    {
        Type = type;
        Message = message;
        Times = times;
    }

    public string Type { get; }

    public string Message { get; }

    public List<DateTime> Times { get; }
}

public interface IDataSamplesCommentManager
{
    Task<DataSamplesComments> FindAsync(TimeSeriesDataContainer container, TimeSeriesBase<double> timeSeries, DataSamplesCommentCriteria criteria);

    Task AddAsync(TimeSeriesDataContainer container, TimeSeriesBase<double> timeSeries, DataSamplesCommentCreation creation);

    Task DeleteAsync(TimeSeriesDataContainer container, TimeSeriesBase<double> timeSeries, DataSamplesCommentDeletion deletion);
}
