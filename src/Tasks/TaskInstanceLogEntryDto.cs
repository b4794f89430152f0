namespace Lordetro.Em2s.Application.Web.API.Tasks;

/// <summary>
/// Log data.
/// </summary>
public class TaskInstanceLogEntryDto
{
    /// <summary>
    /// Log entry message.
    /// </summary>
    public string Message { get; set; } = default!;
}
