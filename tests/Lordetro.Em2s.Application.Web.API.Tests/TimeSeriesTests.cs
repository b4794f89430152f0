/*
 * Calls the time-series service directly through scopes signed in as a seeded user, and makes one
 * hierarchy call over HTTP. Each query reads the seed samples over ten hours from a fixed UTC
 * start, with most-recent values on. The assertions pin per-source information, validity and
 * merged comments, instant lookups, skip-and-take synchronized rows, file exports and the
 * spreadsheet generator. Exported and generated times appear in the web app's time zone, one hour
 * ahead of UTC in December and two in June, so a 00:00 UTC sample is written as 01:00.
 */
using System.Globalization;
using System.IO.Compression;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using ClosedXML.Excel;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.TimeSeries;
using Lordetro.Em2s.Application.Web.API.DataExporter;
using Lordetro.Em2s.Application.Web.API.TimeSeries;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Web.API.Tests;

/// <summary>Queries over the seed samples (hourly from <see cref="Start"/>).</summary>
internal static class TimeSeriesTestData
{
    /// <summary>
    /// Every seed-sample time below is an offset from this UTC instant; the exports show it as
    /// 01:00 local time.
    /// </summary>
    public static readonly DateTime Start = new(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Builds the shared interval query: ten hours from Start, with most-recent values enabled in
    /// the application time context. Calling it with no sources just to borrow its
    /// ApplicationContext, as the instant queries do, gives an empty DataSources.
    /// </summary>
    public static DataQuery<DataSourceIntervalQuery, ScalarDataSource> Query(params ScalarDataSource[] sources) => new()
    {
        ApplicationContext = new DataQueryApplicationContext { TimeContext = new DataQueryApplicationTime { UseMostRecentValues = true } },
        Query = new DataSourceIntervalQuery { StartTime = Start, EndTime = Start.AddHours(10) },
        DataSources = sources
    };

    public static ScalarTimeSeriesDataSource Source(Guid timeSeriesId) => new(timeSeriesId);
}

public class TimeSeriesTests : IClassFixture<TestHost>
{
    private static readonly DateTime Start = TimeSeriesTestData.Start;
    private readonly TestHost host;

    public TimeSeriesTests(TestHost host) => this.host = host;

    /// <summary>
    /// Reads an XLS-format export straight from its stream; the caller disposes the workbook.
    /// </summary>
    private static XLWorkbook OpenXlsx(FileStreamResult file) => new(file.FileStream);

    [Fact]
    public async Task Samples_of_several_sources_come_with_information_validity_and_comments_at_an_interval_an_instant_or_synchronized()
    {
        using var scope = host.Services.CreateScope();
        // The service is resolved only after SignedIn has set the scope's HttpContext user to the
        // supervisor.
        var service = scope.SignedIn(TestHost.Supervisor).GetRequiredService<ITimeSeriesService>();
        var comments = host.Services.GetRequiredService<IDataSamplesCommentManager>();
        // These two comments, at 01:20 and 01:40 UTC on Pump B Flow, both come back on the same
        // sample, joined as "Seal; Leak".
        await comments.AddAsync(null, host.Series(TestHost.PumpBFlow), new DataSamplesCommentCreation("Default", "Seal", [Start.AddMinutes(80)]));
        await comments.AddAsync(null, host.Series(TestHost.PumpBFlow), new DataSamplesCommentCreation("Default", "Leak", [Start.AddMinutes(100)]));

        var results = await service.GetScalarDoubleDataSamplesAsync(TimeSeriesTestData.Query(TimeSeriesTestData.Source(TestHost.PumpAFlow), TimeSeriesTestData.Source(TestHost.PumpBFlow)), default);
        // An instant query at 01:30 UTC returns Pump A's preceding 01:00 sample, carrying that
        // sample's comment.
        var instant = await service.GetScalarDoubleDataSampleAsync(new()
        {
            ApplicationContext = TimeSeriesTestData.Query().ApplicationContext,
            Query = new DataSourceInstantQuery { Time = Start.AddMinutes(90) },
            DataSources = [TimeSeriesTestData.Source(TestHost.PumpAFlow)]
        });
        // Skip 1, take 4 over the six rows formed by both sources' times: rows 01:00 to 04:00 UTC
        // come back, while TotalElements still counts all six.
        var page = await service.GetSynchronizedScalarDoubleDataSamplesAsync(TimeSeriesTestData.Query(TimeSeriesTestData.Source(TestHost.PumpAFlow), TimeSeriesTestData.Source(TestHost.PumpBFlow)), 1, 4);

        Assert.Equal(["Pump A Flow", "Pump B Flow"], results.Select(r => r.TimeSeriesInformation.Name));
        Assert.Equal("North Plant/Pump A/Pump A Flow", results[0].TimeSeriesInformation.Path);
        Assert.Equal("m3/h", results[0].TimeSeriesInformation.DisplayUnit.DisplaySymbol);
        // Pump A has six samples in the window, one per hour from 00:00 UTC; the values are read
        // from FormatedData.
        Assert.Equal([12.5, 13.0, 14.2, 13.8, 12.9, 12.1], results[0].Data.Select(d => d.FormatedData.Value));
        Assert.Equal(DataSampleValidityStatus.Invalid, results[0].Data[2].ValidityStatus);
        Assert.Equal(DataSampleValidityStatus.NoCheck, results[0].Data[0].ValidityStatus);
        Assert.Equal("Filter cleaned", results[0].Data[1].Comment.Message);
        Assert.Equal(4, results[1].Data.Length);
        // One tuple checks both comments merged on the third sample and no comment on the fourth.
        Assert.Equal(("Seal; Leak", null), (results[1].Data[2].Comment?.Message, results[1].Data[3].Comment));
        Assert.Equal(Start.AddHours(1), instant[0].Data.FormatedData.Time);
        Assert.Equal("Filter cleaned", instant[0].Data.Comment.Message);
        Assert.Equal(6, page.TotalElements);
        Assert.Equal([Start.AddHours(1), Start.AddHours(2), Start.AddHours(3), Start.AddHours(4)], page.Rows.Select(r => r.Time));
        Assert.Equal(9.5, page.Rows[2].Columns[1].FormatedData.Value);
        // Pump B has no sample at 04:00 UTC, so its column in that synchronized row is null rather
        // than an empty sample.
        Assert.Null(page.Rows[3].Columns[1]);
    }

    [Fact]
    public async Task A_source_that_is_gone_leaves_an_empty_slot_at_an_instant_and_is_left_out_of_the_synchronized_rows()
    {
        using var scope = host.Services.CreateScope();
        var service = scope.SignedIn(TestHost.Supervisor).GetRequiredService<ITimeSeriesService>();
        // A fresh random id that matches no seeded series.
        var gone = TimeSeriesTestData.Source(Guid.NewGuid());

        var instant = await service.GetScalarDoubleDataSampleAsync(new()
        {
            ApplicationContext = TimeSeriesTestData.Query().ApplicationContext,
            Query = new DataSourceInstantQuery { Time = Start.AddHours(2) },
            DataSources = [gone, TimeSeriesTestData.Source(TestHost.PumpBFlow)]
        });
        var page = await service.GetSynchronizedScalarDoubleDataSamplesAsync(TimeSeriesTestData.Query(TimeSeriesTestData.Source(TestHost.PumpAFlow), gone), 0, 10);

        // The unknown source keeps its position as a null entry, so result indexes still line up
        // with DataSources.
        Assert.Null(instant[0]);
        Assert.Equal(9.0, instant[1].Data.FormatedData.Value);
        // The unknown source is dropped from TimeSeries in the synchronized output, and the rows
        // are Pump A's six times.
        Assert.Equal(["Pump A Flow"], page.TimeSeries.Select(t => t.Name));
        Assert.Equal(6, page.Rows.Length);
    }

    [Fact]
    public async Task Samples_export_to_csv_xlsx_and_ods_in_the_web_app_time_zone_and_an_unknown_format_is_refused()
    {
        // Invariant culture makes the CSV read 12.50 and 12/01/2026 rather than locale-specific
        // decimals and dates.
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
        using var scope = host.Services.CreateScope();
        var service = scope.SignedIn(TestHost.Supervisor).GetRequiredService<ITimeSeriesService>();
        // The same two-source query is exported each time. The requested name ends in .xlsx, yet
        // each file takes the extension of the chosen format, with a timestamp appended.
        Task<FileStreamResult> Export(ExportFormat format) => service.DownloadScalarDoubleDataSamplesAsync(
            TimeSeriesTestData.Query(TimeSeriesTestData.Source(TestHost.PumpAFlow), TimeSeriesTestData.Source(TestHost.PumpBFlow)), "Flows.xlsx", format, false);

        var csv = await Export(ExportFormat.CSV);
        var xlsx = await Export(ExportFormat.XLS);
        var ods = await Export(ExportFormat.ODS);

        Assert.Matches(@"^Flows_\d{8}_\d{6}\.csv$", csv.FileDownloadName);
        Assert.EndsWith(".xlsx", xlsx.FileDownloadName);
        Assert.EndsWith(".ods", ods.FileDownloadName);
        var lines = new StreamReader(csv.FileStream).ReadToEnd().Split("\r\n");
        Assert.Equal(",Pump A Flow,Pump B Flow", lines[0]);
        Assert.Equal(",North Plant/Pump A/Pump A Flow,North Plant/Pump B/Pump B Flow", lines[1]);
        Assert.Equal(",m3/h,m3/h", lines[2]);
        Assert.Equal("12/01/2026 01:00,12.50,8.00", lines[3]);
        // Pump A's sample at 02:00 UTC is invalid, and with the last argument false its field is
        // left blank.
        Assert.Equal("12/01/2026 03:00,,9.00", lines[5]);
        // Pump B has no sample at 05:00 UTC, so the line ends with an empty field.
        Assert.Equal("12/01/2026 06:00,12.10,", lines[8]);
        using (var book = OpenXlsx(xlsx))
        {
            var sheet = book.Worksheet(1);
            Assert.Equal("Pump B Flow", sheet.Cell("C1").GetString());
            // A4 is the first data row, under the three header rows, and B6 is the invalid 02:00
            // UTC sample, blank here.
            Assert.Equal(new DateTime(2026, 12, 1, 1, 0, 0), sheet.Cell("A4").GetDateTime());
            Assert.Equal(12.5, sheet.Cell("B4").GetDouble());
            Assert.True(sheet.Cell("B6").IsEmpty());
        }

        // An ODS file is a zip archive whose cells are in content.xml, where dates are written in
        // office:date-value in local time.
        using var zip = new ZipArchive(ods.FileStream);
        var content = new StreamReader(zip.GetEntry("content.xml")!.Open()).ReadToEnd();
        Assert.Contains("<text:p>North Plant/Pump B/Pump B Flow</text:p>", content);
        Assert.Contains("office:date-value=\"2026-12-01T01:00:00\"", content);
        // Casting 7 to ExportFormat gives a value the exporter refuses with
        // InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => Export((ExportFormat)7));
    }

    [Fact]
    public async Task Invalid_samples_are_exported_with_their_colour_when_asked_and_the_file_name_is_made_safe_or_defaulted()
    {
        using var scope = host.Services.CreateScope();
        var service = scope.SignedIn(TestHost.Supervisor).GetRequiredService<ITimeSeriesService>();

        // An empty name falls back to Export, and the last argument true keeps invalid samples in
        // the file.
        var shown = await service.DownloadScalarDoubleDataSamplesAsync(TimeSeriesTestData.Query(TimeSeriesTestData.Source(TestHost.PumpAFlow)), "", ExportFormat.XLS, true);
        var named = await service.DownloadScalarDoubleDataSamplesAsync(TimeSeriesTestData.Query(TimeSeriesTestData.Source(TestHost.PumpAFlow)), "a/b {1}.csv", ExportFormat.CSV, false);

        Assert.Matches(@"^Export_\d{8}_\d{6}\.xlsx$", shown.FileDownloadName);
        // The slash becomes an underscore while spaces and braces stay, and the timestamp goes
        // before the extension.
        Assert.Matches(@"^a_b \{1\}_\d{8}_\d{6}\.csv$", named.FileDownloadName);
        using var book = OpenXlsx(shown);
        // B6 holds Pump A's invalid 02:00 UTC sample, now written with a fill colour; B5 holds a
        // valid sample and has no fill pattern.
        var invalid = book.Worksheet(1).Cell("B6");
        Assert.Equal(14.2, invalid.GetDouble());
        Assert.Equal(XLColor.FromHtml("#FFFFC166"), invalid.Style.Fill.BackgroundColor);
        Assert.Equal(XLFillPatternValues.None, book.Worksheet(1).Cell("B5").Style.Fill.PatternType);
    }

    [Fact]
    public async Task Sources_outside_a_node_are_those_not_located_under_it_and_none_when_stateless()
    {
        DataSource[] sources = [TimeSeriesTestData.Source(TestHost.PumpAFlow), TimeSeriesTestData.Source(TestHost.PumpBFlow), TimeSeriesTestData.Source(TestHost.ValveCPosition)];
        // WithWebHostBuilder makes a separate host with the Stateless feature flag on. Both hosts
        // and their scopes are disposed at the end, and neither scope is signed in.
        using var stateless = host.WithWebHostBuilder(b => b.UseSetting("FeatureManagement:Stateless", "true"));
        using var scope = host.Services.CreateScope();
        using var statelessScope = stateless.Services.CreateScope();

        var outside = await scope.ServiceProvider.GetRequiredService<ITimeSeriesService>().GetDataSourcesNotUnderHierarchyNodeAsync(sources, "Workspace", TestHost.PumpA);
        var none = await statelessScope.ServiceProvider.GetRequiredService<ITimeSeriesService>().GetDataSourcesNotUnderHierarchyNodeAsync(sources, "Workspace", TestHost.PumpA);

        // Pump A Flow sits under Pump A (its path is North Plant/Pump A/Pump A Flow), so only the
        // other two remain, in input order.
        Assert.Equal([TestHost.PumpBFlow, TestHost.ValveCPosition], outside.Cast<ScalarDataSource>().Select(s => s.TimeSeriesId));
        // With the flag on, the same call returns no sources at all.
        Assert.Empty(none);
    }

    private sealed record Row(string Name, DateTime Time);

    [Fact]
    public void A_spreadsheet_has_its_headers_in_the_first_row_and_dates_in_the_web_app_time_zone()
    {
        using var scope = host.Services.CreateScope();
        // The third column repeats the header Name, and the file shows that header cell blank.
        var generator = scope.ServiceProvider.GetRequiredService<IExcelFileGeneratorFactory>().Create<Row>()
            .AddColumn("Name", r => r.Name).AddColumn("Time", r => r.Time).AddColumn("Name", r => "repeated");
        using var stream = new MemoryStream();

        generator.Generate(stream, [new Row("Pump A", Start), new Row("Pump B", Start.AddMonths(6))]);

        // The workbook is read back from the start of the stream that Generate wrote into.
        stream.Position = 0;
        using var book = new XLWorkbook(stream);
        var sheet = book.Worksheet(1);
        Assert.Equal(["Name", "Time", ""], new[] { "A1", "B1", "C1" }.Select(c => sheet.Cell(c).GetString()));
        Assert.Equal("Pump B", sheet.Cell("A3").GetString());
        // Start at 00:00 UTC is shown as 01:00, and the June date as 02:00, matching the zone's
        // winter and summer offsets.
        Assert.Equal(new DateTime(2026, 12, 1, 1, 0, 0), sheet.Cell("B2").GetDateTime());
        Assert.Equal(new DateTime(2027, 6, 1, 2, 0, 0), sheet.Cell("B3").GetDateTime());
        // Date cells carry built-in number format id 22.
        Assert.Equal(22, sheet.Cell("B2").Style.NumberFormat.NumberFormatId);
    }

    [Fact]
    public async Task Workspace_time_series_carry_the_analytic_view_tag_for_users_allowed_to_view_their_data_and_no_licensed_tag()
    {
        // Posts to the hierarchy endpoint as the given user and reads the child nodes of Pump A in
        // the Workspace hierarchy.
        async Task<JsonArray> Children(string user) => await (await host.ClientFor(user).PostAsJsonAsync("api/em2s.platform/Hierarchy/getChildren",
            new { hierarchyName = "Workspace", parentNodeId = TestHost.PumpA })).Content.ReadFromJsonAsync<JsonArray>();

        var supervisor = await Children(TestHost.Supervisor);
        var viewer = await Children(TestHost.Operator);

        // The supervisor sees two series under Pump A, each tagged for the analytic view.
        Assert.Equal(2, supervisor.Count);
        var tags = supervisor.SelectMany(n => n["tags"].AsArray().Select(t => (string)t)).ToList();
        Assert.Equal(2, tags.Count(t => t == "em2s.workspace.time-series.analytic-view"));
        // No tag starting with the manual-entry or validation prefixes appears on either node.
        Assert.DoesNotContain(tags, t => t.StartsWith("em2s.workspace.time-series.manual-data-entry") || t.StartsWith("em2s.workspace.time-series.data-edition-validation"));
        // Assert.All also passes if the operator gets no children back.
        Assert.All(viewer, n => Assert.DoesNotContain("em2s.workspace.time-series.analytic-view", n["tags"].AsArray().Select(t => (string)t)));
    }
}
