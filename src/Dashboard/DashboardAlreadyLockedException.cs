/*
 * Signals that a dashboard is already locked; it adds no fields beyond the standard Exception.
 */
using System;

namespace Lordetro.Em2s.Application.Web.API.Dashboard
{
    public class DashboardAlreadyLockedException : Exception
    {
        public DashboardAlreadyLockedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Without a message, the base Exception supplies its own default text.
        /// </summary>
        public DashboardAlreadyLockedException()
        {
        }

        public DashboardAlreadyLockedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
