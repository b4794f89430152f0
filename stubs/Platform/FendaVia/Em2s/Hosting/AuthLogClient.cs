// Stand-in for the missing platform: the identity server's sign-in log, read from the user store.
using Lordetro.Em2s.Identity.HttpClients;

namespace FendaVia.Em2s.Hosting;

public class AuthLogClient : IAuthLogClient
{
    private readonly UserStore userStore;

    public AuthLogClient(UserStore userStore) => this.userStore = userStore;

    public Task<IReadOnlyCollection<AuthLog>> GetAuthLogsAsync(DateTime startTime, DateTime endTime, CancellationToken cancellationToken = default) =>
        Task.FromResult<IReadOnlyCollection<AuthLog>>(userStore.SignInAttempts
            .Where(a => a.TimeStamp >= startTime && a.TimeStamp <= endTime)
            .Select(a => new AuthLog(a.Login, a.ClientId, a.TimeStamp, a.Succeeded))
            .ToList());
}
