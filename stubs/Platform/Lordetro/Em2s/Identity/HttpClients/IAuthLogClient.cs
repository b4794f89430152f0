// Stand-in for the missing platform: the identity server's client for its sign-in log.
namespace Lordetro.Em2s.Identity.HttpClients;

/// <summary>A sign-in attempt as the identity server logged it.</summary>
public sealed record AuthLog(string Login, string ClientId, DateTime TimeStamp, bool Succeeded);

public interface IAuthLogClient
{
    /// <summary>The attempts made from the start to the end time, bounds included, oldest first.</summary>
    Task<IReadOnlyCollection<AuthLog>> GetAuthLogsAsync(DateTime startTime, DateTime endTime, CancellationToken cancellationToken = default);
}
