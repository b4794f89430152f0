/*
 * Forwards internal task and scheduler events to clients connected to TaskHub over SignalR. Each
 * task event handler passes a client method name to CallMethodAsync, which reads TaskHub's static
 * list of connected users, keeps those that CanUserSeeEventAsync accepts and sends each a DTO.
 * Events matching ITaskInternalEvent are sent as a TaskInstanceDto, and ITaskScheduled events as a
 * TaskScheduledDto. Scheduler-started events skip the permission check and go to every listed user
 * with a null argument.
 */
using Microsoft.AspNetCore.SignalR;
using System.Security.Claims;
using Lordetro.Em2s.Bus;
using Lordetro.Em2s.Application.Authorization;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;

namespace Lordetro.Em2s.Application.Web.API.Tasks;

/// <summary>
/// Represents an event hub gateway for the Tasks Infrastructure.
/// </summary>
internal class TaskEventHubGateway : IInternalEventHandler<ITaskCreated>,
                                     IInternalEventHandler<ITaskProgressUpdated>,
                                     IInternalEventHandler<ITaskCompleted>,
                                     IInternalEventHandler<ITaskScheduled>,
                                     IInternalEventHandler<ISchedulerStarted>
{
    private readonly IHubContext<TaskHub> taskHub;
    private readonly IUserAuthorizationInfoProvider userAuthorizationInfoProvider;

    public TaskEventHubGateway(IHubContext<TaskHub> taskHub,
        IUserAuthorizationInfoProvider userAuthorizationInfoProvider)
    {
        this.taskHub = taskHub;
        this.userAuthorizationInfoProvider = userAuthorizationInfoProvider;
    }

    /// <inheritdoc />
    public Task HandleAsync(IInternalEventReceptionContext<ITaskCreated> context, CancellationToken cancellationToken = default)
    {
        return CallMethodAsync("OnTaskCreatedEvent", context.Event, cancellationToken);
    }

    /// <inheritdoc />
    public Task HandleAsync(IInternalEventReceptionContext<ITaskProgressUpdated> context, CancellationToken cancellationToken = default)
    {
        return CallMethodAsync("OnTaskProgressUpdatedEvent", context.Event, cancellationToken);
    }

    /// <inheritdoc />
    public Task HandleAsync(IInternalEventReceptionContext<ITaskCompleted> context, CancellationToken cancellationToken = default)
    {
        return CallMethodAsync("OnTaskCompletedEvent", context.Event, cancellationToken);
    }

    /// <inheritdoc />
    public Task HandleAsync(IInternalEventReceptionContext<ITaskScheduled> context, CancellationToken cancellationToken = default)
    {
        return CallMethodAsync("OnTaskScheduledEvent", context.Event, cancellationToken);
    }

    /// <inheritdoc />
    public Task HandleAsync(IInternalEventReceptionContext<ISchedulerStarted> context,
        CancellationToken cancellationToken = default)
    {
        return SendSchedulerStartedEventAsync(cancellationToken);
    }
    
    /// <summary>
    /// Builds the DTO from the fields that all internal task events share, wrapping each log string
    /// as an entry's Message. Name and Metadata are then passed to FillMetadataProperties.
    /// </summary>
    private static async Task ProcessTaskInternalEventAsync(IClientProxy client, string method,
        ITaskInternalEvent taskInternalEvent, CancellationToken cancellationToken)
    {
        TaskInstanceDto taskInstance = new TaskInstanceDto
        { 
            Id = taskInternalEvent.Id, 
            TaskId = taskInternalEvent.TaskId,
            Name = taskInternalEvent.Name,
            StartTime = taskInternalEvent.StartTime, 
            ProgressValue = taskInternalEvent.ProgressValue, 
            Status = taskInternalEvent.Status, 
            Logs = taskInternalEvent.Logs.Select(l => new TaskInstanceLogEntryDto { Message = l }).ToArray()
        }.FillMetadataProperties(taskInternalEvent.Name, taskInternalEvent.Metadata);
        
        // Duration and EndTime stay null unless the event type carries them: progress updates set
        // Duration only, and completions set both. Cases are tested in order, so an event matching
        // both types takes the progress branch.
        switch (taskInternalEvent)
        {
            case ITaskProgressUpdated taskProgressUpdated:
                taskInstance.Duration = taskProgressUpdated.Duration;
                break;
            case ITaskCompleted taskCompleted:
                taskInstance.Duration = taskCompleted.Duration;
                taskInstance.EndTime = taskCompleted.EndTime;
                break;
        }
        
        await client.SendAsync(method, taskInstance, cancellationToken);   
    }
    
    private async Task CallMethodAsync(string method, IBaseTaskEvent taskEvent, CancellationToken cancellationToken)
    {
        // The list is read once, so a user who connects while the loop runs gets nothing for this
        // event.
        IReadOnlyCollection<ClaimsPrincipal> connectedUsers = TaskHub.GetConnectedUsers();
    
        foreach (ClaimsPrincipal user in connectedUsers)
        {
            // Each user costs one awaited authorization lookup, and the users are checked one
            // after another.
            if (!await CanUserSeeEventAsync(taskEvent, user))
                continue;
            // Messages are addressed by identity name, so they reach every open connection of the
            // user, which TaskHub lists once.
            IClientProxy connection = taskHub.Clients.User(user.Identity.Name);

            // An event that matches neither case passes the permission check but is sent nothing.
            switch (taskEvent)
            {
                case ITaskInternalEvent taskInternalEvent:
                    await ProcessTaskInternalEventAsync(connection, method, taskInternalEvent, cancellationToken);
                    break; 
                case ITaskScheduled taskScheduled:
                    await connection.SendAsync(method, new TaskScheduledDto
                        { TaskId = taskScheduled.TaskId, NextScheduledDate = taskScheduled.NextScheduledDate }, cancellationToken);
                    break;
            }
        }
    }

    /// <summary>
    /// No visibility check is made here, unlike CallMethodAsync, so every listed user gets the
    /// message.
    /// </summary>
    private async Task SendSchedulerStartedEventAsync(CancellationToken cancellationToken)
    {
        IReadOnlyCollection<ClaimsPrincipal> connectedUsers = TaskHub.GetConnectedUsers();
        
        foreach (ClaimsPrincipal user in connectedUsers)
        {
            IClientProxy connection = taskHub.Clients.User(user.Identity.Name);

            await connection.SendAsync("OnSchedulerStartedEvent", null, cancellationToken);
        }
    }

    /// <summary>
    /// Administrators see every event. Anyone else needs the entity-ids metadata entry to hold an
    /// IReadOnlyCollection&lt;Guid&gt;, and a missing entry or another type gives false. Every id
    /// must pass two checks: the user has a profile on that node, and the permissions of that
    /// node's profiles, flattened through ChildPermissions, include DataAdministration. For
    /// example, with ids {A, B}, holding DataAdministration on A but no profile on B gives false at
    /// B. An empty id collection gives true.
    /// </summary>
    private async Task<bool> CanUserSeeEventAsync(IBaseTaskEvent task, ClaimsPrincipal user)
    {
        var userProfileDefinitions = await userAuthorizationInfoProvider.GetUserAuthorizationInfoAsync(user);
        
        if (userProfileDefinitions.IsAdministrator)
            return true;

        if (task.Metadata.TryGetValue(TaskAttribute.EntityIdsKey, out var metadataValue) 
            && metadataValue?.Value is IReadOnlyCollection<Guid> entityIds)
        {
            foreach (Guid entityId in entityIds)
            {
                if (userProfileDefinitions.Profiles.FirstOrDefault(p => p.NodeId == entityId) == null)
                return false;
                
                IEnumerable<ProfilePermission> allHierarchicalPermissions =
                    userAuthorizationInfoProvider.GetUserEntityProfiles(new SecurableHierarchyNode(entityId), userProfileDefinitions).RecursiveSelect(p => p.ChildPermissions.OfType<ProfilePermission>()).ToArray();

                // All returns true on an empty sequence, so a node whose profiles grant no
                // permissions at all also yields false.
                if (allHierarchicalPermissions.All(p => p != PlatformHierarchicalPermissions.DataAdministration))
                {
                    // user is not administrator
                    return false;
                }
            }

            return true;
        }

        return false;
    }
}
