using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Hierarchy;
using Lordetro.Em2s.Application.Web.API.Hierarchy;
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.Runtime.Abstractions;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries;

/// <summary>
/// Implementation of <see cref="HierarchyNodeFilter{WorkspaceEntityHierarchyNode}"/> that set node's permissions.
/// </summary>
internal class WorkspaceTimeSeriesNodePermissionEnricher : HierarchyNodeFilter<WorkspaceEntityHierarchyNode>
{
    // Data
    private readonly IAuthorizationChecker authorizationChecker;
    private readonly ILicenseInfoProvider licenseInfoProvider;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="authorizationChecker">The <see cref="IAuthorizationChecker"/> component.</param>
    /// <param name="licenseInfoProvider">The <see cref="ILicenseInfoProvider"/> component.</param>
    public WorkspaceTimeSeriesNodePermissionEnricher(IAuthorizationChecker authorizationChecker,
        ILicenseInfoProvider licenseInfoProvider)
    {
        this.authorizationChecker = authorizationChecker;
        this.licenseInfoProvider = licenseInfoProvider;
    }

    /// <summary>
    /// Filter a node.
    /// </summary>
    /// <param name="node">The node to filter.</param>
    /// <param name="context">A tree context.</param>
    protected override void OnEnrichNode(WorkspaceEntityHierarchyNode node, IHierarchyNodeEnrichContext context)
    {
        // Only scalar time-series nodes get any permission tag; every other node leaves the tags
        // untouched.
        if (!node.IsScalarTimeSeries)
        {
            return;
        }

        // OnEnrichNode is synchronous, so the async authorization checks are run to completion
        // here before the method returns.
        AsyncHelper.RunSynchronously(async () =>
        {
            // add view-permission if user has relevant hierarchy node profile
            if (await authorizationChecker.CanViewTimeSeriesDataAsync(node.Id))
            {
                context.Tags.AllowTimeSeriesAnalyticView();
            }

            // add permission for manual data entry if license is valid
            if (!licenseInfoProvider.IsLicenseValidOrLicenseCheckDisabled())
            {
                // An invalid license stops the manual-entry check and also the edit-and-validation
                // check below it, so only the view tag can be set.
                return;
            }

            bool manualDataEntryAllowed = node.HasTimeSeriesManualDataEntry();

            // only if manual data entry is allowed
            if (manualDataEntryAllowed)
            {
                // The authorization check runs only when the node itself supports manual data
                // entry, so both conditions must hold for the tag.
                manualDataEntryAllowed = await authorizationChecker.CanEnterTimeSeriesDataInWorkspaceAsync(node.Id);
            }

            // add permission for manual data entry if all conditions are met
            if (manualDataEntryAllowed)
            {
                context.Tags.AllowTimeSeriesManualDataEntry();
            }

            // This check does not depend on the manual-entry result, but it is skipped whenever
            // the license check above returns early.
            if (await authorizationChecker.CanEditAndValidateTimeSeriesDataAsync(node.Id))
            {
                context.Tags.AllowTimeSeriesDataEditionAndValidation();
            }
        });
    }
}
