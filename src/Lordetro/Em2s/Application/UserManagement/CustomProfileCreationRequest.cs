/*
 * Input for creating a custom profile. DataAnnotations require a display name and permissions, and
 * no Id is supplied.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Application.UserManagement
{
    public class CustomProfileCreationRequest
    {
        [Required]
        public string DisplayName { get; init; }
        [Required]
        public IReadOnlyCollection<string> Permissions { get; init; }
    }
}
