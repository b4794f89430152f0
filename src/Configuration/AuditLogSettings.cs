/*
 * Audit log settings, enabled unless explicitly set false.
 */
using System;

namespace Lordetro.Em2s.Application.Web.API.Configuration
{
    public class AuditLogSettings
    {
        /// <summary>
        /// Null when no period is configured.
        /// </summary>
        public TimeSpan? RefreshPeriod {get; set;}
        public bool Enabled {get; set;} = true;
    }
}
