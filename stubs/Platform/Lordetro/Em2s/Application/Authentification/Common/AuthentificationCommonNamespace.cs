// Stand-in for the missing platform: authentication namespace (the module imports it; nothing of it is used).
namespace Lordetro.Em2s.Application.Authentification.Common;

internal static class AuthentificationCommonNamespace
{
}
