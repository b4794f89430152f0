/*
 * Response of the settings endpoint: the available profile permissions plus whether the caller may
 * edit them.
 */
using Lordetro.Em2s.Application.UserManagement;

namespace Lordetro.Em2s.Application.Web.API.UserManagement
{
    public class ProfilesManagementSettings
    {
        public IReadOnlyCollection<CustomProfilePermission> Permissions { get; init; }
        public bool CanEdit { get; init; }
    }
}
