namespace Lordetro.Em2s.Application.Web.API.Tasks
{
    /// <summary>
    /// Represents a key/value pair of a Task instance attribute.
    /// </summary>
    public class TaskAttributeDto
    {
        /// <summary>
        /// gets or sets the label of the task attribute.
        /// </summary>
        public string Label { get; set; }
        
        /// <summary>
        /// Gets or sets the value of the task attribute.
        /// </summary>
        public object Value { get; set; }
    }
}
