using FendaVia.Em2s;
using Lordetro.Em2s.Application.Audit;
using System.Linq.Expressions;

namespace Lordetro.Em2s.Application.Web.API.Dat
{
    /// <summary>
    /// Audit log category and action for deletion, reacquisition and recomputation; the names come from
    /// nameof, so renaming a field changes the stored identifier.
    /// </summary>
    internal static class DataAdministrationAuditLogDefinitions
    {
        internal static readonly AuditLogCategory DataReacquisitionAndRecomputation =
            AuditLogCategory.Create(nameof(DataReacquisitionAndRecomputation),
                LocalizableString.FromResource(() => TimeSeriesDataAdministrationResourcesUI.DataReacquisitionAndRecomputation));

        internal static readonly AuditLogActionDefinition DataReacquisitionAndRecomputationAction =
             AuditLogActionDefinition.Create(DataReacquisitionAndRecomputation, nameof(DataReacquisitionAndRecomputationAction),
                 LocalizableString.FromResource(() => TimeSeriesDataAdministrationResourcesUI.DataReacquisitionAndRecomputationAction));
    }
}
