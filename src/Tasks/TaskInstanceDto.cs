using FendaVia.Em2s.Execution;

namespace Lordetro.Em2s.Application.Web.API.Tasks
{
    /// <summary>
    /// Represents a task instance.
    /// </summary>
    public class TaskInstanceDto
    {
        /// <summary>
        /// Gets or sets the task instance id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the task id.
        /// </summary>
        public Guid TaskId { get; set; }

        /// <summary>
        /// Gets or sets the task status.
        /// </summary>
        public TaskInstanceStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the login of the user that created the task instance.
        /// </summary>
        public string Launcher { get; set; }

        /// <summary>
        /// Gets or sets the date of the request.
        /// </summary>
        public DateTime? RequestDate { get; set; }

        /// <summary>
        /// Gets or sets the start time of the task instance.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end time of the task instance.
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Gets or sets the duration of the task instance.
        /// </summary>
        public TimeSpan? Duration { get; set; }

        /// <summary>
        /// Gets or sets the name of the task.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the attributes of the task instance.
        /// </summary>
        public Dictionary<string, TaskAttributeDto> TaskAttributes { get; set; }

        /// <summary>
        /// Gets or sets the logs of the task instance.
        /// </summary>
        public IReadOnlyCollection<TaskInstanceLogEntryDto> Logs { get; set; }

        /// <summary>
        /// Gets or sets the progress value.
        /// </summary>
        public decimal ProgressValue { get; set; }
    }
}
