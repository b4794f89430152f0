using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace Lordetro.Em2s.Application.Web.API.Tasks;

/// <summary>
/// Task service.
/// </summary>
public interface ITaskService
{
    /// <summary>
    /// Gets tasks from status repository in time period.
    /// </summary>
    /// <param name="startTime">Time period start.</param>
    /// <param name="endTime">Time period end.</param>
    /// <param name="cancellationToken">The cancellation token to cancel operation.</param>
    /// <returns>Tasks.</returns>
    Task<IReadOnlyCollection<TaskInstanceDto>> GetTasksAsync(DateTime startTime, DateTime endTime, CancellationToken cancellationToken);
}
