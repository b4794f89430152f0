/*
 * Reports whether the request was authorized, and the task instance states it produced.
 */
using System.Collections.Generic;

namespace Lordetro.Em2s.Application.Web.API.Dat;

public class TimeSeriesDataAdministrationResult
{
    public bool IsAuthorized { get; set; }

    public IEnumerable<TaskInstanceStateDto>? TaskInstanceStates { get; set; }
}
