/*
 * Immutable record pairing a task identifier with its next scheduled run date.
 */
using System;

namespace Lordetro.Em2s.Application.Web.API.Tasks
{
    internal record TaskScheduledDto
    {
        public Guid TaskId { get; init; }
        public DateTime NextScheduledDate { get; init; }
    }
}
