/*
 * Time settings for a data query: a chosen instant, a flag to use now instead, and a snapshot
 * flag.
 */
using System;
using System.Text.Json.Serialization;
using Lordetro.Em2s.Application.TimeSeries;
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Web.API
{
    public class DataQueryApplicationTime
    {
        public DateTime Time { get; set; }

        public bool UseMostRecentValues { get; set; }

        public bool IsSnapshotTime { get; set; }
    }
}
