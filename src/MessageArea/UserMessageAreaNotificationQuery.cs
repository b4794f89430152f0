/*
 * Holds one optional time value that can be set only at initialization.
 */
namespace Lordetro.Em2s.Application.Web.API.MessageArea;

public class UserMessageAreaNotificationQuery
{
	public DateTime? Time { get; init; }
}
