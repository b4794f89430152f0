/*
 * Init-only record carrying one authentication log entry: login, client, timestamp and status.
 */
namespace Lordetro.Em2s.Application.Web.API.Audit;

public record AuthLogDto
{
    public string? Login { get; init; } 

    public string? ClientId { get; init; } 
    
    public DateTime TimeStamp { get; init; } 

    public string? Status { get; init; } 
}
