/*
 * Request body pairing a User to create with a password.
 */
using Lordetro.Em2s.Application.Authorization;

namespace Lordetro.Em2s.Application.Web.API.UserManagement
{
    public class UserCreationRequest
    {
        public User User { get; set; }
        public string Password { get; set; }
    }
}
