/*
 * Input for updating a custom profile. Unlike the creation request, it also requires the Id of the
 * profile to change.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Application.UserManagement
{
    public class CustomProfileUpdateRequest
    {
        [Required]
        public string Id { get; init; }
        [Required]
        public string DisplayName { get; init; }
        [Required]
        public IReadOnlyCollection<string> Permissions { get; init; }
    }
}
