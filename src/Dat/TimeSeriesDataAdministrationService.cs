/*
 * Schedules background tasks that delete, acquire or compute time-series data, and lists the time
 * series found under a workspace hierarchy node. Each action method follows the same path. It
 * validates the query's dates, then requires the DataAdministration permission on every requested
 * entity id. It selects the matching series from the entity store, wraps them in a workflow,
 * attaches descriptive metadata to the task options and hands the workflow to the runtime
 * scheduler. The result reports either IsAuthorized false with no task, or the states of the tasks
 * it started. AcquireAndComputeAsync splits one selection between AcquireAsync and ComputeAsync,
 * acquiring first.
 */
using Microsoft.AspNetCore.Http;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Hierarchies;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Dashboard;
using Lordetro.Em2s.Application.Web.API.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.Dat
{
    class TimeSeriesDataAdministrationService : ITimeSeriesDataAdministrationService
    {
        private readonly IRuntimeScheduler scheduler;
        private readonly IHierarchyService hierarchyService;
        private readonly IEntityStore entityStore;
        private readonly IServiceProvider serviceProvider;
        private readonly IHttpContextAccessor httpContextAccessor;
        private readonly ITimeSeriesManager timeSeriesManager;
        /// <summary>
        /// Passed both to the scheduler when a task is run and to the compute workflow, so both run
        /// under the same execution context.
        /// </summary>
        private readonly IExecutionContext executionContext;
        private readonly IAuthorizationChecker authorizationChecker;
        private readonly IHierarchyViewFactory hierarchyViewFactory;

        public TimeSeriesDataAdministrationService(
            IRuntimeScheduler scheduler,
            IHierarchyService hierarchyService,
            IEntityStore entityStore,
            IServiceProvider serviceProvider,
            IHttpContextAccessor httpContextAccessor,
            ITimeSeriesManager timeSeriesManager,
            IExecutionContext executionContext,
            IAuthorizationChecker authorizationChecker,
            IHierarchyViewFactory hierarchyViewFactory)
        {
            this.scheduler = scheduler;
            this.hierarchyService = hierarchyService;
            this.entityStore = entityStore;
            this.serviceProvider = serviceProvider;
            this.httpContextAccessor = httpContextAccessor;
            this.timeSeriesManager = timeSeriesManager;
            this.executionContext = executionContext;
            this.authorizationChecker = authorizationChecker;
            this.hierarchyViewFactory = hierarchyViewFactory;
        }

        public async Task<TimeSeriesDataAdministrationResult> DeleteTimeSeriesDataAsync(ActionQuery query)
        {
            // Deletion skips both date checks, but the end-before-start check in
            // ValidateActionQuery still applies when both dates are set.
            ValidateActionQuery(query, checkStartDate: false, checkEndDate: false);

            var result = new TimeSeriesDataAdministrationResult() { IsAuthorized = true, TaskInstanceStates = new List<TaskInstanceStateDto>() };

            // Permission is all-or-nothing: if even one requested id is not granted, the whole
            // request is refused and no task is created.
            var filteredEntitiesId = await FilterNodeOnUserHierarchyWithDataAdministrationPermission(query.Entities);
            if (filteredEntitiesId.Count != query.Entities.Count())
            {
                result.IsAuthorized = false;
                return result;
            }

            // Only ScalarTimeSeries entities are deleted; permitted ids that belong to other
            // entity types are silently dropped.
            var timeSeries = entityStore.GetAll<ScalarTimeSeries>()
                .Where(ts => filteredEntitiesId.Contains(ts.Id)).ToList();

            // An authorized request that matches no series returns success with an empty task list
            // rather than an error.
            if (timeSeries.Count == 0)
            {
                return result;
            }

            // When DeleteAllDataSamples is set, both bounds become null, so the query's dates are
            // ignored; otherwise either bound may still be null because no date was required.
            var startTime = query.DeleteAllDataSamples ? null : query.StartTime;
            var endTime = query.DeleteAllDataSamples ? null : query.EndTime;

            var workflow = new DeleteTimeSeriesTaskWorkflow(timeSeries, new DataSamplesDeletionCriteria(startTime, endTime));
            // RequestEntityNodeName is not filled here, so the task metadata carries whatever name
            // the caller supplied.
            query.ActionType = "Delete";
            var taskOptions = this.BuildTaskOptions(query, timeSeries.Count);

            var taskInstance = await this.CreateTask(LocalizableString.FromString("Data Administration Deletion"), workflow, taskOptions);

            result.TaskInstanceStates = new List<TaskInstanceStateDto>() { new TaskInstanceStateDto(new TaskInstanceState(taskInstance)) };

            return result;
        }

        public async Task<DataAdminTimeSeriesInfo[]> GetTimeSeriesAsync(Guid entityId)
        {
            var result = new List<DataAdminTimeSeriesInfo>();

            // Resolves the node in the workspace hierarchy; the whole subtree below it is then
            // searched for scalar time series.
            var workspaceHierarchy = GetHierarchyNodeView(entityId);

            var timeSeriesNodes = GetAllTimeSeriesNodeFromNode(workspaceHierarchy);

            // Descriptions are fetched one at a time, so the output order matches the depth-first
            // order of the hierarchy walk.
            foreach (var node in timeSeriesNodes)
            {
                var res = await GetTimeSeriesDescription(node);
                result.Add(res);
            }

            return result.ToArray();
        }

        /// <summary>
        /// A start date is required. A null EndTime acquires up to now; AcquireAndComputeAsync
        /// always fills it.
        /// </summary>
        public async Task<TimeSeriesDataAdministrationResult> AcquireAsync(ActionQuery query)
        {
            // Only the start date is mandatory here; a missing end date is replaced by the current
            // time when the intervals are built.
            ValidateActionQuery(query, true, false);

            var result = new TimeSeriesDataAdministrationResult() { IsAuthorized = true, TaskInstanceStates = new List<TaskInstanceStateDto>() };

            // DeletePreviousDataSamples takes the query's DeleteAllDataSamples flag, so
            // acquisition can clear old samples before writing new ones.
            var timeSeriesAquisitionOptions = new TimeSeriesAdministrationAcquisitionOptions() { DeletePreviousDataSamples = query.DeleteAllDataSamples };

            var filteredEntitiesId = await FilterNodeOnUserHierarchyWithDataAdministrationPermission(query.Entities);
            if (filteredEntitiesId.Count != query.Entities.Count())
            {
                result.IsAuthorized = false;
                return result;
            }

            // Series with a compute method, either coded or configured, are excluded; only series
            // fed from an external source count as acquirable.
            var acquierableTimeSeries = entityStore.GetAll<TimeSeriesBase<double>>()
                .Where(ts => filteredEntitiesId.Contains(ts.Id) && !ts.IsCodedComputeMethod && ts.ComputeMethod == null)
                .ToList();

            if (!acquierableTimeSeries.Any())
            {
                return result;
            }

            // A selected series with no source aborts the whole request before any task is
            // scheduled, and the message lists every such series name joined with "/".
            if (acquierableTimeSeries.Any(t => t.Source == null))
            {
                string entityNames = string.Join("/", acquierableTimeSeries.Where(t => t.Source == null).Select(i => i.Name));
                throw new InvalidOperationException(string.Format(TimeSeriesDataAdministrationResources.TimeSeriesWithNullSource, entityNames));
            }

            // Only sources that are IDataConnectorTimeSeriesSource get an interval. Other
            // acquirable series pass the null-source check but are not added, yet they are still
            // counted in the TimeSeriesCount metadata.
            acquierableTimeSeries.Where(t => t.Source is IDataConnectorTimeSeriesSource).ForEach(ts =>
            {
                // The fallback end time is rounded to whole seconds; for example, a call at
                // 10:15:42.7 UTC acquires up to 10:15:42 or 10:15:43, depending on how
                // DateTimeHelper rounds.
                timeSeriesAquisitionOptions.TimeSeries.Add(new TimeSeriesAcquisitionTimeSeriesInterval(ts, query.StartTime, query.EndTime ?? DateTimeHelper.RoundToSeconds(DateTime.UtcNow)));
            });

            var workflow = new AcquisitionTaskWorkflow(timeSeriesAquisitionOptions, serviceProvider);

            query.ActionType = "Acquire";
            // The request node's hierarchy path is stored for display in the task metadata,
            // replacing any name the caller supplied.
            query.RequestEntityNodeName = GetNodePath(query.RequestEntityNodeId);
            var taskOptions = this.BuildTaskOptions(query, acquierableTimeSeries.Count());
            var taskInstance = await this.CreateTask(LocalizableString.FromString("Data Administration Acquisition"), workflow, taskOptions);

            result.TaskInstanceStates = new List<TaskInstanceStateDto>() { new TaskInstanceStateDto(new TaskInstanceState(taskInstance)) };

            return result;
        }

        public async Task<TimeSeriesDataAdministrationResult> ComputeAsync(ActionQuery query)
        {
            // Both dates are required, which is what makes the later .Value reads on StartTime and
            // EndTime safe.
            ValidateActionQuery(query, true, true);

            var result = new TimeSeriesDataAdministrationResult() { IsAuthorized = true, TaskInstanceStates = new List<TaskInstanceStateDto>() };
            var filteredEntitiesId = await FilterNodeOnUserHierarchyWithDataAdministrationPermission(query.Entities);

            if (filteredEntitiesId.Count != query.Entities.Count())
            {
                result.IsAuthorized = false;
                return result;
            }

            // Unlike AcquireAsync, this selection does not filter on compute method, so every
            // permitted series of type TimeSeriesBase<double> is sent to the compute workflow.
            var timeSeries = entityStore.GetAll<TimeSeriesBase<double>>()
                .Where(ts => filteredEntitiesId.Contains(ts.Id)).ToList();

            if (!timeSeries.Any())
            {
                return result;
            }

            var timeSeriesOptions = new TimeSeriesAdministrationTimeSeriesComputeOptions() { DeletePreviousDataSamples = query.DeleteAllDataSamples };
            timeSeries.ForEach(ts =>
            {
                // Every series shares the same start and end time from the query.
                timeSeriesOptions.TimeSeries.Add(new TimeSeriesInterval(ts, query.StartTime.Value, query.EndTime.Value));
            });

            var workflow = new ComputeTimeSeriesTaskWorkflow(timeSeriesOptions, serviceProvider, executionContext);

            query.ActionType = "Compute";
            query.RequestEntityNodeName = GetNodePath(query.RequestEntityNodeId);
            var taskOptions = this.BuildTaskOptions(query, timeSeries.Count());
            var taskInstance = await this.CreateTask(LocalizableString.FromString("Data Administration Computation"), workflow, taskOptions);

            result.TaskInstanceStates = new List<TaskInstanceStateDto>() { new TaskInstanceStateDto(new TaskInstanceState(taskInstance)) };

            return result;
        }

        public async Task<TimeSeriesDataAdministrationResult> AcquireAndComputeAsync(ActionQuery query)
        {
            // The full selection is read before any permission check; the permission checks happen
            // inside AcquireAsync and ComputeAsync on each half. Requested ids that are not
            // TimeSeriesBase<double> fall into neither half.
            var timeSeriesSelected = entityStore.GetAll<TimeSeriesBase<double>>().Where(ts => query.Entities.Contains(ts.Id))
                                                                                    .ToList();

            // The two predicates are exact complements, so each selected series goes to exactly
            // one of the two tasks.
            var timeSeriesToAcquire = timeSeriesSelected.Where(ts => !ts.IsCodedComputeMethod && ts.ComputeMethod == null);
            var timeSeriesToCompute = timeSeriesSelected.Where(ts => ts.IsCodedComputeMethod || ts.ComputeMethod != null);

            var taskInstanceStates = new List<TaskInstanceStateDto>();
            var result = new TimeSeriesDataAdministrationResult() { IsAuthorized = true, TaskInstanceStates = new List<TaskInstanceStateDto>() };

            // BuildActionQuery fixes EndTime to the current time when it is missing, so
            // ComputeAsync's end-date check passes. A missing StartTime still makes AcquireAsync
            // throw before anything is scheduled.
            var queryAcquisition = BuildActionQuery(query, timeSeriesToAcquire);
            // If one half is empty, its query has no entities. Zero permitted ids then equals zero
            // requested ids, so the call returns authorized with no task.
            var acquisitionResult = await AcquireAsync(queryAcquisition);

            // Acquisition runs first, so a refused acquisition stops the compute request from ever
            // being made.
            if (!acquisitionResult.IsAuthorized)
            {
                result.IsAuthorized = false;
                return result;
            }

            taskInstanceStates.AddRange(acquisitionResult.TaskInstanceStates);

            var queryCompute = BuildActionQuery(query, timeSeriesToCompute);
            var computeResult = await ComputeAsync(queryCompute);

            if (!computeResult.IsAuthorized)
            {
                result.IsAuthorized = false;
                return result;
            }

            taskInstanceStates.AddRange(computeResult.TaskInstanceStates);

            result.TaskInstanceStates = taskInstanceStates;

            return result;
        }

        /// <summary>
        /// Copies the caller's query but narrows Entities to the given series. It resolves the node
        /// path and the end time once, so both derived queries share the same values.
        /// </summary>
        private ActionQuery BuildActionQuery(ActionQuery query, IEnumerable<TimeSeriesBase<double>> timeSeries)
        {
            return new ActionQuery()
            {
                RequestEntityNodeId = query.RequestEntityNodeId,
                RequestEntityNodeName = query.RequestEntityNodeName ?? GetNodePath(query.RequestEntityNodeId),
                DeleteAllDataSamples = query.DeleteAllDataSamples,
                StartTime = query.StartTime,
                EndTime = query.EndTime ?? DateTimeHelper.RoundToSeconds(DateTime.UtcNow),
                ActionType = query.ActionType,
                Entities = timeSeries.Select(p => p.Id).ToList()
            };
        }

        private void ValidateActionQuery(ActionQuery actionQuery, bool checkStartDate = true, bool checkEndDate = true)
        {
            // This combined check only changes which message is thrown when both dates are
            // missing; the single checks below would throw otherwise.
            if (checkEndDate && checkStartDate)
            {
                if (actionQuery.EndTime == null && actionQuery.StartTime == null)
                {
                    throw new InvalidOperationException(TimeSeriesDataAdministrationResources.DateShouldNotBeEmpty);
                }
            }

            if (checkStartDate)
            {
                if (actionQuery.StartTime == null)
                {
                    throw new InvalidOperationException(TimeSeriesDataAdministrationResources.StartDateShouldNotBeEmpty);
                }
            }

            if (checkEndDate)
            {
                if (actionQuery.EndTime == null)
                {
                    throw new InvalidOperationException(TimeSeriesDataAdministrationResources.EndDateShouldNotBeEmpty);
                }
            }

            // Lifted comparison on nullable DateTime is false when either side is null, so this
            // throws only when both dates are set and the end is strictly earlier. Equal start and
            // end pass.
            if (actionQuery.EndTime < actionQuery.StartTime)
            {
                throw new InvalidOperationException(TimeSeriesDataAdministrationResources.EndDateException);
            }
        }

        private string GetNodePath(Guid requestEntityNodeId)
        {
            // GetHierarchyNodeView builds a new hierarchy view on each call; the node on the
            // returned view is dereferenced without a null check.
            var currentnode = GetHierarchyNodeView(requestEntityNodeId);

            return currentnode.Node.GetNodePath();
        }

        private Task<ITaskInstance> CreateTask(LocalizableString name, ITaskWorkflow workflow, ManualTaskOptions manualTaskOptions)
        {
            // The request date is stamped here at scheduling time, after all other metadata has
            // been added by BuildTaskOptions.
            manualTaskOptions.AddMetadataAttribute(TaskAttribute.RequestDateKey, DateTime.UtcNow);
            // The workflow factory ignores its context argument and returns the same workflow
            // instance that was built by the caller.
            var taskInstance = scheduler.Run(executionContext, name, context => { return workflow; }, manualTaskOptions);
            // Scheduling is synchronous; the result is only wrapped in a completed Task so callers
            // can await it.
            return Task.FromResult(taskInstance);
        }

        private async Task<DataAdminTimeSeriesInfo> GetTimeSeriesDescription(TimeSeriesHierarchyNodeView timeSeriesHierarchyNodeView)
        {
            // Sample dates, lock time and last compute time all come from the time-series manager,
            // not from the entity itself.
            var timeSeriesProperties = await timeSeriesManager.GetPropertiesAsync(timeSeriesHierarchyNodeView.TimeSeries);

            var dataAdministrationTimesSeriesInfo = new DataAdminTimeSeriesInfo()
            {
                Id = timeSeriesHierarchyNodeView.TimeSeries.Id,
                Name = BuildNodeName(timeSeriesHierarchyNodeView.NodeView.Node),
                ParentName = timeSeriesHierarchyNodeView.NodeView.Node?.Parent?.Name,
                RelevantParentName = timeSeriesHierarchyNodeView.NodeView.Node?.RelevantParent?.Name,
                FirstDate = timeSeriesProperties.FirstDataSampleTime,
                LastDate = timeSeriesProperties.LastDataSampleTime,
                LockedDate = timeSeriesProperties.LockTime,
                LastUpdate = timeSeriesProperties.LastComputeTime,
                DataType = timeSeriesHierarchyNodeView.TimeSeries.Quantity?.Name ?? string.Empty
            };

            // A series counts as computed if it has either a coded compute method or a configured
            // one; otherwise it is reported as acquired.
            if (timeSeriesHierarchyNodeView.TimeSeries.IsCodedComputeMethod || timeSeriesHierarchyNodeView.TimeSeries.ComputeMethod != null)
            {
                dataAdministrationTimesSeriesInfo.SourceType = "Computation";
                dataAdministrationTimesSeriesInfo.LastUpdate = timeSeriesProperties.LastComputeTime;

                if (timeSeriesHierarchyNodeView.TimeSeries.IsCodedComputeMethod)
                {
                    dataAdministrationTimesSeriesInfo.Source = LocalizableString.FromResource(typeof(TimeSeriesDataAdministrationResources), "InternalComputeMethod");
                }
                else
                {
                    // The display name comes from a LocalizableDisplayNameAttribute on the compute
                    // method's runtime type. Source is left null when that type has no such
                    // attribute.
                    var computeDisplayNameAttribute = timeSeriesHierarchyNodeView.TimeSeries.ComputeMethod?.GetType().GetCustomAttribute<LocalizableDisplayNameAttribute>();
                    dataAdministrationTimesSeriesInfo.Source = computeDisplayNameAttribute?.LocalizableDisplayName;
                }
            }
            else
            {
                dataAdministrationTimesSeriesInfo.SourceType = "Acquisition";
                dataAdministrationTimesSeriesInfo.Source = timeSeriesHierarchyNodeView.TimeSeries.SourceDisplayName;

                // For data-connector sources, LastUpdate is replaced by the time the last value
                // was received, overwriting the compute time set in the initializer.
                if (timeSeriesHierarchyNodeView.TimeSeries.Source is TimeSeriesDataConnectorSource<double> dataConnector)
                {
                    dataAdministrationTimesSeriesInfo.LastUpdate = dataConnector.TimeOfLastReceivedValue;
                }
            }

            return dataAdministrationTimesSeriesInfo;
        }

        /// <summary>
        /// Prefixes the entity property display name only when it differs from the node name. For
        /// example, node "Temperature" with display name "Room" gives "[Room] Temperature", while a
        /// display name of "Temperature" gives just "Temperature".
        /// </summary>
        private static string BuildNodeName(HierarchyNode hierarchyNode)
        {
            if (hierarchyNode is not WorkspaceEntityHierarchyNode workspaceEntity)
            {
                return hierarchyNode.Name;
            }

            if (workspaceEntity.EntityPropertyDisplayName == null)
            {
                return hierarchyNode.Name;
            }

            // Both sides are compared as strings, case- and culture-sensitively, via their
            // ToString output.
            if (!hierarchyNode.Name.ToString().Equals(workspaceEntity.EntityPropertyDisplayName.ToString()))
            {
                return $"[{workspaceEntity.EntityPropertyDisplayName}] {hierarchyNode.Name}";
            }

            return hierarchyNode.Name;
        }

        /// <summary>
        /// Recursive pre-order walk: a node's own series comes before those of its children. Only
        /// entity nodes whose entity is a ScalarTimeSeries are collected, and recursion depth
        /// equals the subtree's depth.
        /// </summary>
        private IEnumerable<TimeSeriesHierarchyNodeView> GetAllTimeSeriesNodeFromNode(HierarchyNodeView node)
        {
            var timeSeriesNodes = new List<TimeSeriesHierarchyNodeView>();

            if (node.Node is EntityHierarchyNode entityNode
                && entityNode.Entity is ScalarTimeSeries timeSeries)
            {
                timeSeriesNodes.Add(new TimeSeriesHierarchyNodeView() { NodeView = node, TimeSeries = timeSeries });
            }

            node.Children.ForEach(children => timeSeriesNodes.AddRange(GetAllTimeSeriesNodeFromNode(children)));

            return timeSeriesNodes;
        }

        private ManualTaskOptions BuildTaskOptions(ActionQuery query, int timeSeriesCount)
        {
            return BuildTaskOptions(query.RequestEntityNodeId, query.RequestEntityNodeName, query.ActionType, query.StartTime, query.EndTime, timeSeriesCount, query.DeleteAllDataSamples);
        }

        private HierarchyNodeView GetHierarchyNodeView(Guid nodeId)
        {
            // Always resolves nodes against the default workspace hierarchy, whatever hierarchy
            // the caller has in mind.
            var definition = hierarchyService.GetDefinition(DefaultHierarchyDefinitions.WorkspaceHierarchy);
            var view = hierarchyViewFactory.Create(new HierarchyViewCreateOptions(definition));

            return hierarchyService.GetNode(definition, nodeId, view);
        }

        /// <summary>
        /// Each metadata entry pairs a key with a localized label from the UI resources and a
        /// value.
        /// </summary>
        private ManualTaskOptions BuildTaskOptions(Guid nodeId, string nodeName, string action, DateTime? periodStartTime, DateTime? periodEndTime, int timeSeriesCount, bool deleteAllDataSamples)
        {
            // Parallel execution is allowed, so several data-administration tasks can run at once.
            var manualTaskOptions = new ManualTaskOptions(allowParallelExecution: true);
            // EntityIds holds only the request node id, not the ids of the series the task
            // processes.
            manualTaskOptions.AddMetadataAttribute(TaskAttribute.EntityIdsKey, LocalizableString.FromResource(typeof(TimeSeriesDataAdministrationResourcesUI), "EntityIdsKey"), new List<Guid>() { nodeId });
            manualTaskOptions.AddMetadataAttribute(TaskAttribute.RequestEntityNodeKey, LocalizableString.FromResource(typeof(TimeSeriesDataAdministrationResourcesUI), "RequestEntityNode"), nodeName);
            manualTaskOptions.AddMetadataAttribute(TaskAttribute.TaskNameKey, LocalizableString.FromResource(typeof(TimeSeriesDataAdministrationResourcesUI), "TaskName"), action);
            manualTaskOptions.AddMetadataAttribute(TaskAttribute.PeriodStartTimeKey, LocalizableString.FromResource(typeof(TimeSeriesDataAdministrationResourcesUI), "PeriodStartTime"), periodStartTime);
            manualTaskOptions.AddMetadataAttribute(TaskAttribute.PeriodEndTimeKey, LocalizableString.FromResource(typeof(TimeSeriesDataAdministrationResourcesUI), "PeriodEndTime"), periodEndTime);
            manualTaskOptions.AddMetadataAttribute(TaskAttribute.TimeSeriesCountKey, LocalizableString.FromResource(typeof(TimeSeriesDataAdministrationResourcesUI), "TimeSeriesCount"), timeSeriesCount);
            manualTaskOptions.AddMetadataAttribute(TaskAttribute.DeleteAllDataSamplesKey, LocalizableString.FromResource(typeof(TimeSeriesDataAdministrationResourcesUI), "DeleteAllDataSamples"), deleteAllDataSamples);
            // The launcher is the user name taken from the current HTTP context.
            manualTaskOptions.AddMetadataAttribute(TaskAttribute.Launcher, LocalizableString.FromResource(typeof(TimeSeriesDataAdministrationResourcesUI), "Launcher"), httpContextAccessor.GetUserName());

            return manualTaskOptions;
        }

        /// <summary>
        /// Checks permission for each id one after another, awaiting each check before the next.
        /// Granted ids keep their input order, and duplicates are kept, so callers can compare the
        /// result's count directly with the requested count.
        /// </summary>
        private async Task<IReadOnlyCollection<Guid>> FilterNodeOnUserHierarchyWithDataAdministrationPermission(IEnumerable<Guid> entityIds)
        {
            var filteredIds = new List<Guid>();

            foreach (var entityId in entityIds)
            {
                if (await authorizationChecker.IsGrantedAsync(
                    PlatformHierarchicalPermissions.DataAdministration,
                    entityId)
                    )
                {
                    filteredIds.Add(entityId);
                }
            }

            return filteredIds;
        }

        /// <summary>
        /// Pairs a hierarchy node view with the scalar time series found on it, so one description
        /// can be built from both.
        /// </summary>
        private class TimeSeriesHierarchyNodeView
        {
            internal HierarchyNodeView NodeView { get; init; }

            internal ScalarTimeSeries TimeSeries { get; init; }
        }
    }
}
