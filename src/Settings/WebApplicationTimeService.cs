/*
 * Converts a UTC timestamp to wall-clock time in the web application's IANA time zone, which is
 * read from the application settings service on each call.
 */
using System;
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Web.API.Settings;
using TimeZoneConverter;

namespace Lordetro.Em2s.Application.Web.API.Settings
{
    public class WebApplicationTimeService
    {
        private readonly IApplicationSettingsService applicationSettingsService;

        public WebApplicationTimeService(IApplicationSettingsService applicationSettingsService)
        {
            this.applicationSettingsService = applicationSettingsService;
        }

        public DateTime ConvertToWebApplicationTime(DateTime time)
        {
            ValidationHelper.IsUtcDateTime(time, nameof(time));
            var webTimeZone = TZConvert.GetTimeZoneInfo(this.applicationSettingsService.GetTimeZone().IanaTimeZone);
            var webApplicationDate = TimeZoneInfo.ConvertTimeFromUtc(time, webTimeZone);
            // The converted wall-clock value is stamped with Utc kind; for example, 12:00 UTC in a
            // zone at UTC+2 comes back as 14:00 with Kind Utc.
            return DateTime.SpecifyKind(webApplicationDate, DateTimeKind.Utc);
        }
    }
}
