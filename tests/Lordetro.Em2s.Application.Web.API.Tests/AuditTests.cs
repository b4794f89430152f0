/*
 * Checks two audit sources by resolving their controller services straight from the host's service
 * container, not over HTTP. The first is the audit log, fed by an HTTP action and exported to
 * Excel. The second is the sign-in log, fed by good and bad requests, listed for a time window and
 * exported with its resource headers.
 */
using System.Net.Http.Json;
using ClosedXML.Excel;
using Lordetro.Em2s.Application.Audit;
using Lordetro.Em2s.Application.Web.API.Audit;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Web.API.Tests;

public class AuditTests : IClassFixture<TestHost>
{
    private readonly TestHost host;

    public AuditTests(TestHost host) => this.host = host;

    /// <summary>
    /// Each call opens a new DI scope, so every resolved service gets its own scoped dependencies.
    /// </summary>
    private T Resolve<T>() => host.Services.CreateScope().ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// Opens the first worksheet of the workbook read from the exported stream.
    /// </summary>
    private static IXLWorksheet Sheet(Stream stream) => new XLWorkbook(stream).Worksheet(1);

    [Fact]
    public async Task Audit_log_export_holds_the_entries_matching_the_query()
    {
        var admin = host.ClientFor(TestHost.Admin);
        // Creating a message-area notification as admin is the action that writes the audit entry
        // checked below.
        var notification = new { severity = 1, startDate = "2020-01-01T00:00:00Z", endDate = "2100-01-01T00:00:00Z", message = "Audited" };
        (await admin.PostAsJsonAsync("api/em2s.platform/message-area-management", notification)).EnsureSuccessStatusCode();

        var file = await Resolve<IAuditLogControllerService>().ExportLogsAsync(new AuditLogQuery { CategoryKey = "MessageAreaLog" });
        // A start time one minute in the future matches no entry, so that export holds only its
        // header row.
        var none = await Resolve<IAuditLogControllerService>().ExportLogsAsync(new AuditLogQuery { StartTime = DateTime.UtcNow.AddMinutes(1) });

        var sheet = Sheet(file.FileStream);
        Assert.EndsWith(".xlsx", file.FileDownloadName);
        Assert.Equal(["Time", "User", "Category", "Action", "Details"], sheet.Row(1).CellsUsed().Select(c => c.GetString()));
        // Columns 2 to 5 of the first entry hold user, category, action and details. The time
        // column is skipped because its value changes on each run.
        Assert.Equal([TestHost.Admin, "Message area", "Warning message created", "Audited"], sheet.Row(2).Cells(2, 5).Select(c => c.GetString()));
        Assert.Equal(2, sheet.LastRowUsed().RowNumber());
        Assert.Equal(1, Sheet(none.FileStream).LastRowUsed().RowNumber());
    }

    [Fact]
    public async Task Sign_in_log_lists_the_attempts_of_the_period_good_and_bad()
    {
        var start = DateTime.UtcNow;
        var good = host.ClientFor(TestHost.Supervisor);
        // The user agent becomes the attempt's client id, which is why the supervisor's entry
        // shows "audit-tests/1.0".
        good.DefaultRequestHeaders.UserAgent.ParseAdd("audit-tests/1.0");
        await good.GetAsync("api/em2s.platform/Settings");
        // The client built with "wrong" yields the failed attempt. It sets no user agent, so its
        // client id is empty.
        await host.ClientFor(TestHost.Operator, "wrong").GetAsync("api/em2s.platform/Settings");
        var end = DateTime.UtcNow;

        var logs = await Resolve<IAuthLogControllerService>().GetLogsAsync(new AuthLogQueryDto { StartTime = start, EndTime = end });
        // This window ends one tick before the test began, so none of the attempts made above may
        // appear in it.
        var before = await Resolve<IAuthLogControllerService>().GetLogsAsync(new AuthLogQueryDto { StartTime = start.AddHours(-1), EndTime = start.AddTicks(-1) });

        // Both attempts are listed oldest first, with their status as text.
        Assert.Equal([(TestHost.Supervisor, "audit-tests/1.0", "Success"), (TestHost.Operator, "", "Failure")], logs.Select(l => (l.Login, l.ClientId, l.Status)));
        Assert.All(logs, l => Assert.InRange(l.TimeStamp, start, end));
        Assert.DoesNotContain(before, l => l.TimeStamp >= start);
    }

    [Fact]
    public async Task Sign_in_log_export_has_the_resource_headers_and_status_texts()
    {
        var start = DateTime.UtcNow;
        await host.ClientFor(TestHost.Admin, "wrong").GetAsync("api/em2s.platform/Settings");

        var file = await Resolve<IAuthLogControllerService>().ExportLogsAsExcelAsync(new AuthLogQueryDto { StartTime = start, EndTime = DateTime.UtcNow });

        var sheet = Sheet(file.FileStream);
        Assert.EndsWith(".xlsx", file.FileDownloadName);
        // The headers come from resources and are compared exactly, including the trailing space
        // of "Horodate ".
        Assert.Equal(["Connexion", "Nom d'application", "Horodate ", "Code d'erreur"], sheet.Row(1).CellsUsed().Select(c => c.GetString()));
        // Row 2 is the admin's failed attempt, the only one made since start in this test.
        Assert.Equal((TestHost.Admin, "Failure"), (sheet.Cell(2, 1).GetString(), sheet.Cell(2, 4).GetString()));
        Assert.Equal(2, sheet.LastRowUsed().RowNumber());
    }
}
