/*
 * Marks workspace hierarchy nodes as eligible for the data administration tool. When licensing
 * allows it and the user can access the tool for the node, tags are set on the node. The tags tell
 * whether the node is a scalar time series with a data source, with a calculation method, or
 * neither.
 */
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Hierarchy;

namespace Lordetro.Em2s.Application.Web.API.Dat
{
    internal class DataAdministrationWorkspaceHierarchyNodeFilter : HierarchyNodeFilter<WorkspaceEntityHierarchyNode>
    {
        private readonly IAuthorizationChecker authorizationChecker;
        private readonly ILicenseInfoProvider licenseInfoProvider;

        public DataAdministrationWorkspaceHierarchyNodeFilter(IAuthorizationChecker authorizationChecker, ILicenseInfoProvider licenseInfoProvider)
        {
            this.authorizationChecker = authorizationChecker;
            this.licenseInfoProvider = licenseInfoProvider;
        }

        protected override void OnEnrichNode(WorkspaceEntityHierarchyNode node, IHierarchyNodeEnrichContext context)
        {
            if (!licenseInfoProvider.IsLicenseValidOrLicenseCheckDisabled())
            {
                return;
            }

            // Node enrichment is synchronous, so the async authorization check is run to
            // completion here.
            FendaVia.Em2s.AsyncHelper.RunSynchronously(async () =>
            {
                if (await this.authorizationChecker.CanAccessDataAdministrationToolAsync(node.Id))
                {
                    bool withDataSource = false;
                    bool withCalculationMethod = false;

                    // Entities that are not scalar time series are still allowed, with both flags
                    // false.
                    if (node.Entity is FendaVia.Em2s.TimeSeries.ScalarTimeSeries scalarTimeSeries)
                    {
                        // A source takes precedence. A series with both a source and a compute
                        // method is tagged only as having a data source.
                        if (scalarTimeSeries.Source != null)
                        {
                            withDataSource = true;
                        }
                        else if (scalarTimeSeries.ComputeMethod != null || scalarTimeSeries.IsCodedComputeMethod)
                        {
                            withCalculationMethod = true;
                        }
                    }

                    context.Tags.AllowTimeSeriesDataAdministration(true, withDataSource, withCalculationMethod);
                }
            });
        }
    }
}
