/*
 * Serves dashboard reads, writes, deletion, locking and generation on top of a repository, and
 * narrows list queries to one hierarchy subtree and to what the caller may access. The navigation
 * hierarchy definition is resolved once in the constructor. List queries first expand a node into
 * its descendant IDs through GetDescendantHierarchyNodeIds and keep only dashboards on those
 * nodes. FilterDashboardsByAccessibilityAsync then drops dashboards the user cannot access and
 * fills IsReadOnly on the rest. Generation builds a context from the command's attributes and
 * hands it to a generator the factory picks for that command.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Hierarchies;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Dashboard;
using Lordetro.Em2s.Application.Dashboard.Generator;
using Lordetro.Em2s.Application.Dashboard.Generator.Template;
using Lordetro.Em2s.Application.Dashboard.Widgets;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Hierarchy;

namespace Lordetro.Em2s.Application.Web.API.Dashboard
{
    internal class DashboardService : IDashboardService
    {
        private const string LockedByAttribute = "locked-by";
        private const string EntityIdentifierAttribute = "entityId";
        private const string HierarchyEntityType = "em2s-hierarchy-node-type";
        private readonly IHttpContextAccessor httpContextAccessor;
        private readonly IHierarchyService hierarchyService;
        private readonly ILogger<IDashboardService> logger;
        private readonly IDashboardRepository repository;
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Resolved once at construction and reused by every subtree lookup in
        /// GetDescendantHierarchyNodeIds.
        /// </summary>
        private readonly HierarchyDefinition navigationHierarchyDefinition;
        private readonly IAuthorizationChecker authorizationChecker;
        private readonly IDashboardReadOnlyEvaluator dashboardReadOnlyEvaluator;

        public DashboardService(IDashboardRepository repository, IServiceProvider serviceProvider,
            IHttpContextAccessor httpContextAccessor, ILogger<DashboardService> logger,
            IHierarchyService hierarchyService, IAuthorizationChecker authorizationChecker,
            IDashboardReadOnlyEvaluator dashboardReadOnlyEvaluator)
        {
            this.repository = repository;
            this.httpContextAccessor = httpContextAccessor;
            this.hierarchyService = hierarchyService;
            this.serviceProvider = serviceProvider;
            this.logger = logger;
            this.authorizationChecker = authorizationChecker;
            this.dashboardReadOnlyEvaluator = dashboardReadOnlyEvaluator;

            navigationHierarchyDefinition =
                hierarchyService.GetDefinition(DefaultHierarchyDefinitions.NavigationHierarchy);
        }

        public Task<bool> DeleteAsync(Guid id, CancellationToken cancellationToken = default)
        {
            return repository.DeleteAsync(id, cancellationToken);
        }

        /// <summary>
        /// Returns null when the factory yields no generator, but only after the entity lookups and
        /// context building have run.
        /// </summary>
        public async Task<AquavizDashboard> GenerateAsync(GenerateDashboardCommand command)
        {
            ValidationHelper.IsNotNull(command, nameof(command));

            IDashboardGenerator dashboardGenerator = serviceProvider.GetService<IDashboardGeneratorFactory>()
                .Create(command);
            IEntityStore entityStore = serviceProvider.GetService<IEntityStore>();

            Dictionary<string, string> contextAttributes = new();
            EntityBase entityToGenerate = null;

            // The node must resolve to an entity, because its runtime type name is read further
            // down.
            EntityBase node = entityStore.GetEntity(command.HierarchyNodeId);

            // The entityId attribute chooses the entity to generate for and is not copied into the
            // context. A value that is not a GUID, such as "abc", falls back to the command's
            // HierarchyNodeId.
            foreach (KeyValuePair<string, string> attribute in command.Attributes)
            {
                if (attribute.Key.Equals(EntityIdentifierAttribute))
                {
                    entityToGenerate = entityStore.GetEntity(Guid.TryParse(attribute.Value, out Guid guid)
                        ? guid
                        : command.HierarchyNodeId);
                }
                else
                {
                    contextAttributes.Add(attribute.Key, attribute.Value);
                }
            }

            // Used when there is no entityId attribute or when the lookup for it returned null.
            if (entityToGenerate == null)
            {
                entityToGenerate = node;
            }

            // Dictionary.Add throws if the command already supplied an attribute with this key.
            contextAttributes.Add(HierarchyEntityType, node.GetType().Name);

            DashboardGenerationContext generationContext = new GenerationContextBuilder<DashboardGenerationContext>()
                .WithEntityInstance(entityToGenerate)
                .WithAttributes(contextAttributes)
                .WithServiceProvider(serviceProvider)
                .Build();
            generationContext.SetHierarchyNodeId(command.HierarchyNodeId);
            return dashboardGenerator is null
                ? null
                : await dashboardGenerator.GenerateAsync(generationContext).ConfigureAwait(false);
        }

        /// <summary>
        /// IsReadOnly is evaluated on each read rather than taken from storage; a missing dashboard
        /// is returned as null.
        /// </summary>
        public async Task<AquavizDashboard> GetAsync(Guid id, CancellationToken cancellationToken = default)
        {
            var dashboard = await repository.GetAsync(id, cancellationToken)
                .ConfigureAwait(false);

            if (dashboard != null)
            {
                dashboard.IsReadOnly = await dashboardReadOnlyEvaluator.IsReadOnlyAsync(dashboard, cancellationToken);
            }

            return dashboard;
        }

        public async Task<IEnumerable<AquavizDashboardInfo>> GetDashboardsInfoAsync(Guid hierarchyNodeId,
            CancellationToken cancellationToken = default)
        {
            var hierarchyNodes = GetDescendantHierarchyNodeIds(hierarchyNodeId);

            var dashboardInfos = await repository.GetDashboardInfoAsync(hierarchyNodes, cancellationToken)
                .ConfigureAwait(false);

            // The list is sorted by name before filtering, so the filtered result keeps name
            // order.
            return await FilterDashboardsByAccessibilityAsync(dashboardInfos.OrderBy(d => d.Name), cancellationToken);
        }

        public async Task<IEnumerable<AquavizDashboard>> GetAsync(DashboardQuery query,
            CancellationToken cancellationToken = default)
        {
            ValidationHelper.IsNotNull(query, nameof(query));

            var result = await repository.GetAsync(query, cancellationToken);
            // Materialized once so that the emptiness check and the later filters do not run the
            // repository query again.
            var dashboards = result as AquavizDashboard[] ?? result.ToArray();
            // The inner if is the body of the outer one. A dashboard is created only when nothing
            // matched and CreateIfNotExists is set, and only after an access check when a node id
            // is given. Without a node id it is created with no check.
            if (!dashboards?.Any() ?? true)
                if (query.CreateIfNotExists && (!query.HierarchyNodeId.HasValue || await authorizationChecker.CanAccessDashboardAsync(query.HierarchyNodeId.Value)))
                {
                    var newDashboard = CreateDashboard(query);
                    var res = await repository.SaveAsync(newDashboard, cancellationToken);
                    dashboards = new[] { res };
                }

            IEnumerable<AquavizDashboard> filteredDashboards = dashboards;

            if (!string.IsNullOrWhiteSpace(query.Tag))
            {
                var queryTag = query.Tag.Trim();
                // Both sides are trimmed and compared case-insensitively, so " Ops " matches "ops
                // ". Dashboards whose Tags is null are excluded.
                filteredDashboards = filteredDashboards.Where(d => d.Tags?.Any(tag => tag.Trim().Equals(queryTag, StringComparison.OrdinalIgnoreCase)) == true);
            }

            // Without a node id the result is returned with no subtree or access filtering, and
            // IsReadOnly is not set.
            if (!query.HierarchyNodeId.HasValue)
                return filteredDashboards;

            // If the node cannot be resolved this is empty, so the join returns nothing, including
            // a dashboard just created above.
            var nodes = GetDescendantHierarchyNodeIds(query.HierarchyNodeId.Value);

            var accessibleDashboards = filteredDashboards
                .Join(nodes, r => r.HierarchyNodeId, ni => ni, (r, _) => r)
                .OrderBy(d => d.Name);

            return await FilterDashboardsByAccessibilityAsync(accessibleDashboards, cancellationToken);
        }


        /// <summary>
        /// Throws DashboardNotFoundException for an unknown id and DashboardAlreadyLockedException
        /// only when locking an already locked dashboard. Unlocking an unlocked dashboard still
        /// saves it.
        /// </summary>
        public async Task<AquavizDashboard> LockDashboardAsync(Guid id, bool isLock,
            CancellationToken cancellationToken = default)
        {
            logger.LogInformation(
                $"{httpContextAccessor.GetUserName()} is trying to set lock to {isLock} on dashboard {id}");
            var result = await repository.GetAsync(id, cancellationToken);

            if (result == null)
            {
                throw new DashboardNotFoundException($"Dashboard with id {id} not found");
            }

            if (result.IsLocked && isLock)
            {
                throw new DashboardAlreadyLockedException($"Dashboard {id} is already in locked state");
            }

            result.IsLocked = isLock;

            if (isLock)
            {
                // The current user name is recorded on lock and removed on unlock, so locked-by
                // exists only while IsLocked is true.
                result.Attributes[LockedByAttribute] = httpContextAccessor.GetUserName();
            }

            else if (result.Attributes.ContainsKey(LockedByAttribute))
            {
                result.Attributes.Remove(LockedByAttribute);
            }

            return await repository.SaveAsync(result, cancellationToken).ConfigureAwait(false);
        }

        public Task<AquavizDashboard> SaveAsync(AquavizDashboard dashboard, CancellationToken cancellationToken = default)
        {
            ValidationHelper.IsNotNull(dashboard, nameof(dashboard));
            // Widgets get their IDs before the repository sees them.
            AssignIdToWidgets(dashboard);

            return repository.SaveAsync(dashboard, cancellationToken);
        }

        public Task<AquavizDashboardInfo> UpdateInfoAsync(AquavizDashboardInfo dashboardInfo,
            CancellationToken cancellationToken = default)
        {
            ValidationHelper.IsNotNull(dashboardInfo, nameof(dashboardInfo));

            return repository.UpdateInfoAsync(dashboardInfo, cancellationToken);
        }

        /// <summary>
        /// Only widgets whose Id is Guid.Empty get a new ID, so IDs that already exist are kept
        /// across saves.
        /// </summary>
        private static void AssignIdToWidgets(AquavizDashboard dashboard)
        {
            IEnumerable<Widget> widgets = dashboard.Pages.SelectMany(a => a.Widgets)
                .Where(w => w.Id == Guid.Empty);

            foreach (Widget widget in widgets)
            {
                widget.Id = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Builds the dashboard that GetAsync saves when a query finds nothing. The tag is stored
        /// as given, without trimming.
        /// </summary>
        private static AquavizDashboard CreateDashboard(DashboardQuery query)
        {
            AquavizDashboard dashboard = new()
            {
                Attributes = query.CustomAttributes
            };
            if (query.HierarchyNodeId.HasValue)
            {
                dashboard.HierarchyNodeId = query.HierarchyNodeId.Value;
            }

            if (!string.IsNullOrWhiteSpace(query.Tag))
            {
                dashboard.Tags = new[] { query.Tag };
            }

            return dashboard;
        }

        /// <summary>
        /// Checks access one dashboard at a time and sets IsReadOnly on the kept items themselves.
        /// The returned list is materialized, so later enumeration does not repeat the
        /// authorization calls.
        /// </summary>
        private async Task<List<T>> FilterDashboardsByAccessibilityAsync<T>(IEnumerable<T> dashboards,
            CancellationToken cancellationToken = default) where T : class, IAquavizDashboardInfo
        {
            var filteredDashboards = new List<T>();
            foreach (var dashboard in dashboards)
            {
                if (await authorizationChecker.CanAccessDashboardAsync(dashboard.HierarchyNodeId))
                {
                    dashboard.IsReadOnly =
                        await dashboardReadOnlyEvaluator.IsReadOnlyAsync(dashboard, cancellationToken);
                    filteredDashboards.Add(dashboard);
                }
            }

            return filteredDashboards;
        }
        
        /// <summary>
        /// NodeHierarchyExtractor hands the collected IDs back through the callback while GetNode
        /// walks the hierarchy, so allNodeIds can only be read after that call.
        /// </summary>
        private IEnumerable<Guid> GetDescendantHierarchyNodeIds(Guid hierrachyNodeId)
        {
            ICollection<Guid> allNodeIds = null;
            var view = new NodeHierarchyExtractor(hierrachyNodeId, res => allNodeIds = res);

            var rootNode = hierarchyService.GetNode(navigationHierarchyDefinition, hierrachyNodeId, view);

            // An empty array comes back when the node is not found or the callback never ran.
            if (rootNode == null || allNodeIds == null)
                return Array.Empty<Guid>();

            return allNodeIds;
        }
    }
}
