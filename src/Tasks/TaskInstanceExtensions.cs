using System.Collections;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;

namespace Lordetro.Em2s.Application.Web.API.Tasks;

internal static class TaskInstanceExtensions
{
    /// <summary>
    /// Written between the parts of a collection value and used again by the authorization filter
    /// to split entity ids back apart, so both sides must keep this same value.
    /// </summary>
    public const string EntityIdsSeparator = " ,";

    /// <summary>
    /// Fills the instance with values extracted from the metadata. Non value specific properties
    /// <see cref="TaskInstanceDto.Name"/> and <see cref="TaskInstanceDto.Launcher"/> will be set
    /// to <paramref name="taskName"/> and &quot;System&quot; respectively if there are no metadata. However,
    /// if metadata are present, they'll be set from these metadata or to fallback values when missing.
    /// Finally, all remaining metadata will feed the <see cref="TaskInstanceDto.TaskAttributes"/> dictionary
    /// </summary>
    /// <param name="taskInstance">The instance to populate.</param>
    /// <param name="taskName">The name of the task.</param>
    /// <param name="metadataAttributes">The metadata of the task.</param>
    public static TaskInstanceDto FillMetadataProperties(this TaskInstanceDto taskInstance, string taskName,
        Dictionary<string, TaskMetaDataAttribute> metadataAttributes)
    {
        var launcher = "System";
        // With no metadata, TaskAttributes is left untouched rather than set to an empty
        // dictionary.
        if (metadataAttributes is null || metadataAttributes.Count == 0)
        {
            taskInstance.Name = taskName;
            taskInstance.Launcher = launcher;
            return taskInstance;
        }

        taskInstance.TaskAttributes = new Dictionary<string, TaskAttributeDto>();
        foreach (var (key, taskMetaDataAttribute) in metadataAttributes)
        {
            switch (key)
            {
                case nameof(TaskInstanceDto.RequestDate):
                    taskInstance.RequestDate = taskMetaDataAttribute?.Value as DateTime?;
                    break;
                case TaskAttribute.TaskNameKey:
                    // A missing or non-string value keeps the name passed in, so a stored name is
                    // only replaced by a real string.
                    taskName = taskMetaDataAttribute?.Value as string ?? taskName;
                    break;
                case nameof(TaskInstanceDto.Launcher):
                    launcher = taskMetaDataAttribute?.Value as string ?? launcher;
                    break;
                default:
                    // Collections are flattened to one string, e.g. two ids become "id1 ,id2", so
                    // the filter can read them from a single attribute.
                    if (taskMetaDataAttribute?.Value is ICollection collection)
                    {
                        var stringValue = string.Join(EntityIdsSeparator, (from object? val in collection select val?.ToString()).ToList());
                        taskInstance.TaskAttributes[key] = new TaskAttributeDto { Label = (string)taskMetaDataAttribute.Label, Value = stringValue };
                    }
                    else
                    {
                        taskInstance.TaskAttributes[key] = new TaskAttributeDto { Label = (string)taskMetaDataAttribute?.Label, Value = taskMetaDataAttribute?.Value?.ToString() };
                    }

                    break;
            }
        }

        // Set after the loop because the "TaskName" and "Launcher" entries may change them,
        // whatever their order in the dictionary.
        taskInstance.Name = taskName;
        taskInstance.Launcher = launcher;
        return taskInstance;
    }
}
