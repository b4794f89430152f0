/*
 * Serves scalar time-series data to a web API: interval reads per source, instant reads, a table
 * that lines several sources up on shared times, and a spreadsheet export of that table. Each
 * sample read turns the application context into a data source context, truncates the query's
 * milliseconds, fetches data per source and attaches merged comments to samples. The synchronized
 * read builds a sorted union of sample times and gives each source its own column. The download
 * reuses that read with every row and writes a workbook with three header rows, shading value
 * cells by validity status. A separate method filters hierarchy-linked data sources, and returns
 * none in stateless configuration.
 */
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Aspose.Cells;

using FendaVia.Em2s.TimeSeries;

using Lordetro.Em2s.Application.Web.API.NlsResources;
using Lordetro.Em2s.Application.Web.API.Infrastructure;
using Lordetro.Em2s.Application.Web.API.Settings;
using Lordetro.Em2s.Application.Web.API.Abstractions.TimeSeries;
using Lordetro.Em2s.Application.TimeSeries;

using DataSource = Lordetro.Em2s.Application.TimeSeries.DataSource;
using ScalarDataSource = Lordetro.Em2s.Application.TimeSeries.ScalarDataSource;

// ReSharper disable once CheckNamespace
namespace Lordetro.Em2s.Application.Web.API.TimeSeries
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Aspose.Cells;

    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Configuration;

    using FendaVia.Em2s;
    using Lordetro.Em2s.Application.TimeSeries;
    using Lordetro.Em2s.Application.Web.API.Settings;

    internal sealed class TimeSeriesService : ITimeSeriesService
    {
        /// <summary>
        /// HTML hex background colors for exported value cells, one per validity status; any other
        /// status, including none, gets a transparent fill.
        /// </summary>
        private const string AutoCorrectedBackgroundColor = "#a388d3";
        private const string InvalidBackgroundColor = "#ffc166";
        private const string ManuallyHiddenBackgroundColor = "#9fb1b9";
        private const string ManuallyInvalidatedBackgroundColor = "#f88e86";
        private const string ManuallyModifiedBackgroundColor = "#e1ea88";
        private const string ManuallyValidatedBackgroundColor = "#81c784";

        private readonly ITimeService timeService;
        private readonly IConfiguration configuration;
        private readonly IServiceProvider serviceProvider;
        private readonly ITimeSeriesDataContainerManager timeSeriesDataContainerManager;
        /// <summary>
        /// Converts each row's time into web application time before it is written to the export.
        /// </summary>
        private readonly WebApplicationTimeService webApplicationTimeService;
        /// <summary>
        /// Builds data source contexts, both from an application context for reads and from a node
        /// id plus hierarchy name for hierarchy lookups.
        /// </summary>
        private readonly DataSourceContextFactory dataSourceContextFactory;

        public TimeSeriesService(
            IConfiguration configuration,
            ITimeSeriesDataContainerManager timeSeriesDataContainerManager,
            IServiceProvider serviceProvider,
            ITimeService timeService,
            WebApplicationTimeService webApplicationTimeService,
            DataSourceContextFactory dataSourceContextFactory)
        {
            this.configuration = configuration;
            this.serviceProvider = serviceProvider;
            this.timeSeriesDataContainerManager = timeSeriesDataContainerManager;
            this.timeService = timeService;
            this.webApplicationTimeService = webApplicationTimeService;
            this.dataSourceContextFactory = dataSourceContextFactory;
        }

        /// <summary>
        /// Starts every source read at once and awaits them together, so result order matches
        /// query.DataSources before nulls are removed. Validity status is set on every sample here,
        /// because the range retrieval helper does not set it.
        /// </summary>
        public async Task<DoubleDataSamplesResult[]> GetScalarDoubleDataSamplesAsync(
            DataQuery<DataSourceIntervalQuery, ScalarDataSource> query,
            CancellationToken cancellationToken)
        {
            var dataSourceContext = query.ApplicationContext.ConvertToDataSourceContext(dataSourceContextFactory);
            // Truncation changes the shared query object, and that same instance is passed to
            // every source read.
            query.Query.TruncateMilliseconds();

            DoubleDataSamplesResult[] results = await Task
                .WhenAll(query.DataSources.Select(ds => this.RetrieveDataSamplesWithCommentsAsync(ds, dataSourceContext, query.Query, cancellationToken)))
                .ConfigureAwait(true);
            // With three sources where two return null, the result holds the one remaining source;
            // when all three return null an empty array is returned.
            if (results.All(r => r == null))
            {
                return Array.Empty<DoubleDataSamplesResult>();
            }

            var dataSamples = results
                .Where(r => r != null)
                .ToArray();

            dataSamples.ForEach(d => d.Data.ForEach(ds => ds.WithValidityStatus(sample => ValidityStatusHelper.GetValidityStatus(sample))));

            return dataSamples;
        }

        /// <summary>
        /// Reads sources one after another, awaiting each before starting the next. The result
        /// stays index-aligned with query.DataSources, so a source that returns nothing leaves a
        /// null entry instead of being removed.
        /// </summary>
        public async Task<DoubleDataSampleResult[]> GetScalarDoubleDataSampleAsync(DataQuery<DataSourceInstantQuery, ScalarDataSource> query)
        {
            var dataSourceContext = query.ApplicationContext.ConvertToDataSourceContext(dataSourceContextFactory);
            query.Query.TruncateMilliseconds();

            var result = new DoubleDataSampleResult[query.DataSources.Length];
            for (int index = 0; index < result.Length; index++)
            {
                result[index] = await this.RetrieveDataSampleWithCommentsAsync(query.DataSources[index], dataSourceContext, query.Query);
            }

            return result;
        }

        public async Task<PagingDoubleDataSampleResult> GetSynchronizedScalarDoubleDataSamplesAsync(
            DataQuery<DataSourceIntervalQuery, ScalarDataSource> query,
            int startRow,
            int count)
        {
            // Simplification is switched off on the caller's query object before any read, so the
            // aligned table is built with the flag disabled.
            query.Query.EnableDataSimplification = false;
            query.Query.TruncateMilliseconds();
            var dataSourceContext = query.ApplicationContext.ConvertToDataSourceContext(dataSourceContextFactory);
            // Awaited before any read starts; its result is not used here.
            await this.timeSeriesDataContainerManager.GetDefaultAsync().ConfigureAwait(true);

            DoubleDataSamplesResult[] results = await Task
                .WhenAll(query.DataSources.Select(ds => this.RetrieveDataSamplesWithCommentsAsync(ds, dataSourceContext, query.Query)))
                .ConfigureAwait(true);
            // Sources that return nothing are dropped, as in the non-synchronized read.
            results = results.Where(r => r != null).ToArray();

            // Sorted union of distinct sample times across sources. With source A at 10:00 and
            // 10:05 and source B at 10:05 and 10:10, the index is 10:00, 10:05, 10:10.
            var timeIndex = results
                .SelectMany(t => t.Data)
                .GroupBy(d => d.FormatedData.Time)
                .Select(g => g.Key)
                .OrderBy(g => g)
                .ToList();

            // Each time maps to an array with one slot per remaining source, and slots stay null
            // where a source has no sample. In the example above, row 10:00 is [A, null] and row
            // 10:05 is [A, B].
            var columnsCount = results.Length;
            var columns = timeIndex
                .Select(t => new { Time = t, Columns = new DisplayFormatedDataSample<double>[columnsCount] })
                .ToDictionary(t => t.Time, t => t.Columns);

            var columnIndex = 0;
            foreach (DoubleDataSamplesResult t in results)
            {
                foreach (DisplayFormatedDataSample<double> d in t.Data)
                {
                    // Column index follows the filtered results order. If a source returns two
                    // samples with the same time, the later one overwrites the earlier in its
                    // slot.
                    columns[d.FormatedData.Time][columnIndex] = d.WithValidityStatus(sample => ValidityStatusHelper.GetValidityStatus(sample));
                }

                columnIndex++;
            }

            // Skips startRow rows and takes up to count. For example, startRow 20 and count 10
            // over 25 times yields 5 rows, while TotalElements still reports 25.
            PagingDoubleDataSampleRow[] rows = columns
                .Skip(startRow)
                .Take(count)
                .Select(g => new PagingDoubleDataSampleRow(g.Key, g.Value))
                .ToArray();

            return new PagingDoubleDataSampleResult
            {
                TimeSeries = results.Select(r => r.TimeSeriesInformation).ToArray(),
                TotalElements = columns.Count,
                Rows = rows
            };
        }

        /// <summary>
        /// Builds the export from the full synchronized table, using int.MaxValue as the page size,
        /// then saves it in the requested format to an in-memory stream returned as a download.
        /// </summary>
        public async Task<FileStreamResult> DownloadScalarDoubleDataSamplesAsync(
            DataQuery<DataSourceIntervalQuery, ScalarDataSource> query,
            string fileName,
            ExportFormat fileType,
            bool showInvalid)
        {
            PagingDoubleDataSampleResult data =
                await this.GetSynchronizedScalarDoubleDataSamplesAsync(query, 0, int.MaxValue);

            Workbook workbook = CreateWorkbook(data, showInvalid);
            // The supplied name is made valid for file names and loses its extension; without one,
            // the localized default is used. "Flows.csv" becomes "Flows_" plus the current local
            // time in yyyyMMdd_HHmmss form, followed by the extension chosen below.
            string fileNameBase =
                (!string.IsNullOrEmpty(fileName)
                    ? Path.GetFileNameWithoutExtension(fileName.GetValidStringForFileName())
                    : ResourcesUI.ExportFileName)
                + "_" + this.timeService.GetCurrentLocalTime().ToString("yyyyMMdd_HHmmss");

            var stream = new MemoryStream();
            string extension;
            switch (fileType)
            {
                case ExportFormat.CSV:
                    // The separator follows the current UI culture's list separator, for example
                    // "," under en-US and ";" under many European cultures.
                    var csvOptions = new TxtSaveOptions(SaveFormat.CSV)
                    {
                        SeparatorString = CultureInfo.CurrentUICulture.TextInfo.ListSeparator
                    };
                    workbook.Save(stream, csvOptions);
                    extension = "csv";
                    break;
                // The XLS choice is written in the xlsx format and named with that extension.
                case ExportFormat.XLS:
                    workbook.Save(stream, SaveFormat.Xlsx);
                    extension = "xlsx";
                    break;
                case ExportFormat.ODS:
                    workbook.Save(stream, SaveFormat.Ods);
                    extension = "ods";
                    break;
                // Any other format throws before a result is built.
                default:
                    throw new InvalidOperationException();
            }

            // Rewinds the stream so the response body is read from the start; the stream is handed
            // to the FileStreamResult.
            stream.Seek(0, SeekOrigin.Begin);
            const string ContentType = "application/octet-stream";
            return new FileStreamResult(stream, ContentType)
            {
                FileDownloadName = fileNameBase + "." + extension,
            };
        }

        /// <summary>
        /// Returns linked sources that are not scalar (groups), or scalar sources that cannot be
        /// located in the named hierarchy from the given node. Sources not linked to a hierarchy
        /// are never returned. The task is already complete when returned.
        /// </summary>
        public Task<DataSource[]> GetDataSourcesNotUnderHierarchyNodeAsync(
            DataSource[] sources,
            string hierarchyName,
            Guid nodeId)
        {
            if (configuration.IsStateless())
            {
                // No data sources linked to hierachy in stateless mode
                return Task.FromResult(Array.Empty<DataSource>());
            }
            else
            {
                IDataSourceInHierarchyContext dataSourceContext = dataSourceContextFactory.Create(
                    dataSourceId: nodeId,
                    hierarchyName: hierarchyName);

                var result = new List<DataSource>();
                foreach (DataSource source in sources)
                {
                    if (source.IsLinkedToHierarchy)
                    {
                        if (source is not ScalarDataSource scalar)
                        {
                            // It's a group
                            result.Add(source);
                        }
                        else if (scalar.LocateInHierarchy(dataSourceContext) == null)
                        {
                            // Hierarchy is not the current one
                            result.Add(source);
                        }
                    }
                }

                return Task.FromResult(result.ToArray());
            }
        }

        /// <summary>
        /// A null status or any status not listed maps to null, which SetDoubleValue turns into a
        /// transparent fill.
        /// </summary>
        private static string GetRGBFromValidityStatus(DataSampleValidityStatus? validity)
        {
            return validity switch
            {
                DataSampleValidityStatus.Invalid => InvalidBackgroundColor,
                DataSampleValidityStatus.ManuallyInvalidated => ManuallyInvalidatedBackgroundColor,
                DataSampleValidityStatus.ManuallyValidated => ManuallyValidatedBackgroundColor,
                DataSampleValidityStatus.ManuallyModified => ManuallyModifiedBackgroundColor,
                DataSampleValidityStatus.ManuallyHidden => ManuallyHiddenBackgroundColor,
                DataSampleValidityStatus.AutomaticallyModified => AutoCorrectedBackgroundColor,
                _ => null,
            };
        }

        /// <summary>
        /// Applies the numeric format index and a solid fill to the style passed in. The style only
        /// takes effect when the caller later calls SetStyle on the cell.
        /// </summary>
        private static void SetDoubleValue(Cell cell, Style cellStyle, double doubleResult, DataSampleValidityStatus? validity)
        {
            string backgroundColor = GetRGBFromValidityStatus(validity);
            cell.PutValue(doubleResult);
            cellStyle.Number = 2;
            cellStyle.ForegroundColor = backgroundColor == null
                ? Color.Transparent
                : ColorTranslator.FromHtml(backgroundColor);
            cellStyle.Pattern = BackgroundType.Solid;
        }

        /// <summary>
        /// Null becomes an empty cell and DateTime gets the date format. Any other value whose text
        /// parses as a double in the current culture is written as a number and colored by
        /// validity. Because of that parse, a header name such as "12" is also stored as a number
        /// with a transparent solid fill; text that does not parse is written unchanged.
        /// </summary>
        private static void SetWorksheetValue(Worksheet sheet, int row, int column, object value, DataSampleValidityStatus? validity = default)
        {
            Cell cell = sheet.Cells[row, column];
            Style cellStyle = cell.GetStyle();
            if (value == null)
            {
                cell.PutValue(string.Empty);
            }
            else if (value is DateTime dateResult)
            {
                cell.PutValue(dateResult);
                cellStyle.Number = 22;
            }
            else
            {
                if (double.TryParse(value.ToString(), out var doubleResult))
                {
                    SetDoubleValue(cell, cellStyle, doubleResult, validity);
                }
                else if (value is double doubleValue)
                {
                    SetDoubleValue(cell, cellStyle, doubleValue, validity);
                }
                else
                {
                    cell.PutValue(value);
                }
            }

            cell.SetStyle(cellStyle);
        }

        /// <summary>
        /// Layout: row 0 holds series names, row 1 paths and row 2 unit symbols or "-", starting at
        /// column 1. From row 3 down, column 0 holds the converted time and column i+1 holds series
        /// i.
        /// </summary>
        private Workbook CreateWorkbook(PagingDoubleDataSampleResult data, bool showInvalid)
        {
            const int firstRow = 3;
            var book = new Workbook();
            // Workbook formatting follows the current UI culture, the same culture used for the
            // CSV separator and the number parsing.
            book.Settings.CultureInfo = CultureInfo.CurrentUICulture;
            Worksheet sheet = book.Worksheets[0];
            for (int i = 0; i < data.TimeSeries.Length; i++)
            {
                SetWorksheetValue(sheet, 0, i + 1, data.TimeSeries[i].Name);
                SetWorksheetValue(sheet, 1, i + 1, data.TimeSeries[i].Path);

                SetWorksheetValue(
                    sheet,
                    2,
                    i + 1,
                    data.TimeSeries[i].DisplayUnit?.DisplaySymbol ?? "-");
            }

            int indexRow = firstRow;
            foreach (PagingDoubleDataSampleRow row in data.Rows)
            {
                var indexColumn = 0;
                var time = this.webApplicationTimeService.ConvertToWebApplicationTime(row.Time);
                SetWorksheetValue(sheet, indexRow, indexColumn++, time);

                foreach (var sample in row.Columns)
                {
                    // A null slot, meaning the source had no sample at this time, or missing data
                    // gives a blank cell.
                    if (sample?.FormatedData?.IsNotMissing() == true)
                    {
                        // Invalid values are blanked unless showInvalid is set, so a blanked cell
                        // also gets no status color.
                        if (sample.FormatedData.IsValid || showInvalid)
                        {
                            SetWorksheetValue(sheet, indexRow, indexColumn, sample.FormatedData.Value, sample.ValidityStatus);
                        }
                        else
                        {
                            SetWorksheetValue(sheet, indexRow, indexColumn, string.Empty);
                        }
                    }
                    else
                    {
                        SetWorksheetValue(sheet, indexRow, indexColumn, string.Empty);
                    }

                    indexColumn++;
                }

                indexRow++;
            }

            return book;
        }

        /// <summary>
        /// Returns null when the source yields no data, and callers drop such entries. Validity
        /// status is not set here, because the callers set it.
        /// </summary>
        private async Task<DoubleDataSamplesResult> RetrieveDataSamplesWithCommentsAsync(
            ScalarDataSource dataSource,
            IDataSourceContext dataSourceContext,
            DataSourceIntervalQuery query,
            CancellationToken cancellationToken = default)
        {
            DoubleDataSamplesRange data = await dataSource.GetDataAsync(dataSourceContext, query, cancellationToken);
            if (data is null)
            {
                return null;    // Source is gone ?
                                // Or not actually a scalar one
            }

            // No comments ?
            DoubleDataSamplesResult result = DoubleDataSamplesResult.FromRange(data);
            DataSamplesComments comments = data.Comments;
            // Null comments, null times or an empty time list all count as no comments, and the
            // plain range result is returned.
            if ((comments?.Times?.Count ?? 0) == 0)
            {
                return result;
            }

            var simplified = comments.MergeAndSimplify();

            // Applying comments
            foreach (DisplayFormatedDataSample<double> d in result.Data)
            {
                // Comments are used up from the front of the simplified list. Each remaining
                // comment goes to the first sample whose time is at or after its own, and is then
                // removed. A sample takes all such comments, joined by "; ", and each comment lands
                // on at most one sample.
                while (simplified.Count >= 1 && simplified[0].Time <= d.FormatedData.Time)
                {
                    // With comments at 10:02 ("a") and 10:04 ("b") and samples at 10:00 and 10:05,
                    // the 10:00 sample gets nothing and the 10:05 sample gets "a; b". Any comment
                    // later than the last sample is never applied.
                    d.WithComment(DisplayDataSampleComments.From(d.Comment == null ? simplified[0].Message : d.Comment.Message + "; " + simplified[0].Message));
                    simplified.RemoveAt(0);
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike the range helper, this sets validity status itself, because its caller does not.
        /// The sample may be null, in which case comments are ignored.
        /// </summary>
        private async Task<DoubleDataSampleResult> RetrieveDataSampleWithCommentsAsync(
            ScalarDataSource dataSource,
            IDataSourceContext dataSourceContext,
            DataSourceInstantQuery query)
        {
            DoubleDataSampleInstant data = await dataSource.GetDataAsync(dataSourceContext, query);
            if (data is null)
            {
                return null;    // Source is gone ?
                                // Or not actually a scalar one
            }

            DoubleDataSampleResult result = DoubleDataSampleResult.FromInstant(data);
            result.Data?.WithValidityStatus(sample => ValidityStatusHelper.GetValidityStatus(sample));
            DataSamplesComments comments = data.Comments;
            if ((comments?.Times?.Count ?? 0) == 0)
            {
                return result;
            }

            // Extract only relevant comments
            var simplified = comments.MergeAndSimplify();

            // Apply the first relevant comment onto the sample, if any
            if (result.Data is not null)
            {
                // Applies at most one comment: the first in the simplified list, and only if it is
                // not after the sample. With comments at 09:58 and 09:59 and the sample at 10:00,
                // only the 09:58 message is attached.
                if (simplified.Count >= 1 && simplified[0].Time <= result.Data.FormatedData.Time)
                {
                    result.Data.WithComment(DisplayDataSampleComments.From(simplified[0].Message));
                    simplified.RemoveAt(0);
                }
            }

            return result;
        }
    }
}
