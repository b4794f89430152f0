using Microsoft.AspNetCore.Mvc;
using Lordetro.Em2s.Application.Authorization;

namespace Lordetro.Em2s.Application.Web.API.Tasks;

/// <summary>
/// Represents the controller used to handle tasks management.
/// </summary>
[ApiController]
[Route("api/em2s.platform/[controller]")]
[ApiExplorerSettings(GroupName = ApiGroupNames.TaskV1)]
public class TaskController : ControllerBase
{
    /// <summary>
    /// The service does all the filtering; this controller only applies the access grant and
    /// forwards the call.
    /// </summary>
    private readonly ITaskService taskService;

    /// <summary>
    /// Creates a new instance of <see cref="TaskController"/>.
    /// </summary>
    /// <param name="taskService">An instance of <see cref="ITaskService"/>.</param>
    public TaskController(ITaskService taskService)
    {
        this.taskService = taskService;
    }

    /// <summary>
    /// Gets a collection of instances of <see cref="TaskInstanceDto"/> for all task instances comprised between <paramref name="startTime"/> and <paramref name="endTime"/>.
    /// This method is only accessible for administrators.
    /// </summary>
    /// <param name="startTime">A date time that defines the start date time. If it is unspecified, no date filter is applied.</param>
    /// <param name="endTime">A date time that defines the end date time. If it is unspecified, no date filter is applied.</param>
    /// <param name="cancellationToken">An optional instance of <see cref="CancellationToken"/> that is used to observe cancellation request.</param>
    /// <returns>A task that returns a collection of instances of <see cref="TaskInstanceDto"/>.</returns>
    [HttpGet]
    [Grant("DataAdministration")]
    public Task<IReadOnlyCollection<TaskInstanceDto>> GetTasks(DateTime startTime, DateTime endTime, CancellationToken cancellationToken = default)
    {
        // Both bounds are value types, so a missing query parameter binds as default(DateTime),
        // which the service treats as no date filter.
        return taskService.GetTasksAsync(startTime, endTime, cancellationToken);
    }
}
