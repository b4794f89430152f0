/*
 * Password-change request body; data-annotation validation requires both the old and the new
 * password.
 */
using System.ComponentModel.DataAnnotations;

namespace Lordetro.Em2s.Application.Web.API.UserManagement
{
    public class UserChangePasswordRequest
    {
        [Required]
        public string OldPassword { get; set; }

        [Required]
        public string NewPassword { get; set; }
    }
}
