using FendaVia.Em2s.Execution;

namespace Lordetro.Em2s.Application.Web.API.Tasks;

/// <summary>
/// A task run that has ended, as the history keeps it.
/// </summary>
public class TaskHistory
{
    public int Id { get; set; }

    public Guid TaskId { get; set; }

    public string Name { get; set; }

    public DateTime StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public TimeSpan? Duration { get; set; }

    public TaskInstanceStatus Status { get; set; }

    public Dictionary<string, TaskHistoryMetaData> Metadata { get; set; }

    public IEnumerable<string> Logs { get; set; } = [];
}

/// <summary>
/// A labelled value that describes a task run.
/// </summary>
public record TaskHistoryMetaData(string Label, object Value);
