// Stand-in for the missing platform: the error the identity server's client throws.
namespace Lordetro.Em2s.Identity.HttpClients;

public class ApiException : Exception
{
    public ApiException(int statusCode, string message) : base(message) => StatusCode = statusCode;

    public int StatusCode { get; }
}
