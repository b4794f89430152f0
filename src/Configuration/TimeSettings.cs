/*
 * Time navigation options: a time zone name, forecast and snapshot switches that default to off,
 * optional refresh, step and range durations, and color strings for the real-time, historical,
 * forecast and playback states.
 */
using System;

namespace Lordetro.Em2s.Application.Web.API.Configuration
{
    public class TimeNavigationVisualSettings
    {
        public string? RealTimeColor { get; set; }
        public string? HistoricalColor { get; set; }
        public string? ForecastColor { get; set; }
        public string? PlaybackColor { get; set; }
    }

    public class TimeSettings
    {
        public string? TimeZone { get; set; }
        public bool EnableForecastMode { get; set; } = false;
        public bool EnableSnapshotMode { get; set; } = false;

        /// <summary>
        /// Every duration is nullable, and null means the value was not configured.
        /// </summary>
        public TimeSpan? PlayerRefreshRate { get; set; }
        public TimeSpan? SmallStepIncrement { get; set; }
        public TimeSpan? LargeStepIncrement { get; set; }
        public TimeSpan? DefaultTimeRange { get; set; }
        public TimeSpan? DefaultForecastTimeRange { get; set; }
        public TimeSpan? DefaultHindcastTimeRange { get; set; }
    }
}
