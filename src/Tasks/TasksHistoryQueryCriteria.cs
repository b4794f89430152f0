/*
 * Optional time window for querying task history, where either bound may be left null.
 */
using System;
using Lordetro.Em2s.Application.Web.API.Serialization;
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Application.Web.API.Tasks
{
    public record TasksHistoryQueryCriteria
    {
        /// <summary>
        /// Read and written through UtcNullableDateTimeConverter instead of the default
        /// System.Text.Json date handling; EndTime uses the same converter.
        /// </summary>
        [JsonConverter(typeof(UtcNullableDateTimeConverter))]
        public DateTime? StartTime { get; init; }

        [JsonConverter(typeof(UtcNullableDateTimeConverter))]
        public DateTime? EndTime { get; init; }
    }
}
