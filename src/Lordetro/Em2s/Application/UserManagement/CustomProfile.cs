/*
 * Profile set once at initialization: an identifier, a display name, permission strings, and a
 * flag marking user-defined profiles.
 */
using System.Collections.Generic;

namespace Lordetro.Em2s.Application.UserManagement
{
    public class CustomProfile
    {
        public string Id { get; init; }
        public string DisplayName { get; init; }
        public IReadOnlyCollection<string> Permissions { get; init; }
        public bool UserDefined { get; init; }
    }
}
