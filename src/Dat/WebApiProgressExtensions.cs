/*
 * Adds a progress report that checks its inputs and adds a prefix, so "disk full" is reported as
 * "ERROR: disk full".
 */
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Web.API.Dat;

internal static class WebApiProgressExtensions {
    public static void ReportError(this IProgress progress, string message) {
        ValidationHelper.IsNotNull(progress, nameof(progress));
        ValidationHelper.IsNotNullOrWhiteSpace(message, nameof(message));
        ProgressExtensions.Report(progress, "ERROR: " + message);
    }
}
