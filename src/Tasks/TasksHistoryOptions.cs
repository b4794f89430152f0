/*
 * Settings record for how long task history is kept.
 */
using System;

namespace Lordetro.Em2s.Application.Web.API.Tasks
{
    internal record TasksHistoryOptions
    {
        public const string Key = "Em2s:TasksHistoryOptions";

        /// <summary>
        /// Defaults to ten days when no value is set.
        /// </summary>
        public TimeSpan RetentionDuration { get; init; } = TimeSpan.FromDays(10);
    }
}
