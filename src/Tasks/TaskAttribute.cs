/*
 * String keys for the attributes attached to a task, from name and launcher to the requested
 * entities, period bounds and series count.
 */
namespace Lordetro.Em2s.Application.Web.API.Tasks;

/// <summary>
/// Keys of the attributes attached to a task.
/// </summary>
internal static class TaskAttribute
{
    public const string TaskNameKey = "TaskName";
    /// <summary>
    /// Unlike the other keys, this string keeps the Key suffix of its constant name.
    /// </summary>
    public const string EntityIdsKey = "EntityIdsKey";
    public const string RequestDateKey = "RequestDate";
    public const string RequestEntityNodeKey = "RequestEntityNode";
    public const string PeriodStartTimeKey = "PeriodStartTime";
    public const string PeriodEndTimeKey = "PeriodEndTime";
    public const string TimeSeriesCountKey = "TimeSeriesCount";
    public const string DeleteAllDataSamplesKey = "DeleteAllDataSamples";
    /// <summary>
    /// This constant is named without the Key suffix, and its string matches its name.
    /// </summary>
    public const string Launcher = "Launcher";
}
