/*
 * Signals that a requested dashboard could not be found, using only the standard Exception message
 * and inner-exception constructors.
 */
using System;

namespace Lordetro.Em2s.Application.Web.API.Dashboard
{
    public class DashboardNotFoundException : Exception
    {
        public DashboardNotFoundException(string message) : base(message)
        {
        }

        public DashboardNotFoundException() { }
        public DashboardNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
