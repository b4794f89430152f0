/*
 * Copies a task instance state from the execution layer into a transfer object with settable
 * properties. The parameterless constructor leaves every property at its default value.
 */
using FendaVia.Em2s.Execution;
using System;
using System.Linq;

namespace Lordetro.Em2s.Application.Web.API.Dat;

public class TaskInstanceStateDto
{
	public TaskInstanceStateDto()
	{
	}

    public TaskInstanceStateDto(TaskInstanceState taskInstanceState)
    {
        Id = taskInstanceState.Id;
        // Only each log entry's message is copied, giving one transfer entry per source entry.
        Log = taskInstanceState.Log.Select(l => { return new TaskInstanceLogEntryDto() { Message = l.Message }; }).ToArray();
        ProgressionValue = taskInstanceState.ProgressionValue;
        StartTime = taskInstanceState.StartTime;
        Status = taskInstanceState.Status;
    }

	public int Id { get; set; }

    public TaskInstanceLogEntryDto[]? Log { get; set; }

	public decimal ProgressionValue { get; set; }

	public DateTime StartTime { get; set; }

	public TaskInstanceStatus Status { get; set; }
}
