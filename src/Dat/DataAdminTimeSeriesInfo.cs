/*
 * Carries one time series row for the data administration listing: identity, names, data and
 * source types, and nullable first, locked, last and last-update dates.
 */
using System;

namespace Lordetro.Em2s.Application.Web.API.Dat
{
    public class DataAdminTimeSeriesInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ParentName { get; set; }
        public string RelevantParentName { get; set; }
        public string DataType { get; set; }
        public string SourceType { get; set; }
        public string Source { get; set; }
        public DateTime? FirstDate { get; set; }
        public DateTime? LockedDate { get; set; }
        public DateTime? LastDate { get; set; }
        public DateTime? LastUpdate { get; set; }
    }
}
