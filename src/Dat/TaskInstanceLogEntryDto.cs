/*
 * Carries one task log message as plain text.
 */
namespace Lordetro.Em2s.Application.Web.API.Dat
{
    public class TaskInstanceLogEntryDto
    {
        public string Message { get; set; }
    }
}
