/*
 * Init-only pair of a permission's identifier and its display name.
 */
namespace Lordetro.Em2s.Application.UserManagement
{
    public class CustomProfilePermission
    {
        public string Id { get; init; }
        public string DisplayName { get; init; }
    }
}
