using FendaVia.Em2s;
using Lordetro.Em2s.Application.Audit;

namespace Lordetro.Em2s.Application.Web.API.TimeSeries
{
    /// <summary>
    /// Audit log category and actions of the data edition; the names come from nameof, so
    /// renaming a field changes the stored identifier.
    /// </summary>
    internal static class TimeSeriesAuditLogDefinitions
    {
        internal static readonly AuditLogCategory DataEdition =
            AuditLogCategory.Create(nameof(DataEdition), LocalizableString.FromString("Time series data edition"));

        internal static readonly AuditLogActionDefinition ManualDataSampleEntered =
            AuditLogActionDefinition.Create(DataEdition, nameof(ManualDataSampleEntered), LocalizableString.FromString("Manual data entry"));

        internal static readonly AuditLogActionDefinition DataValidationAction =
            AuditLogActionDefinition.Create(DataEdition, nameof(DataValidationAction), LocalizableString.FromString("Data validation"));
    }
}
