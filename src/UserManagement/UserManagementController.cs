using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.UserManagement;
using Lordetro.Em2s.Identity.HttpClients;

namespace Lordetro.Em2s.Application.Web.API.UserManagement;

[ApiController]
[Route("api/em2s.platform/[controller]")]
[ApiExplorerSettings(GroupName = ApiGroupNames.UserManagementV1)]
public class UserManagementController : ControllerBase
{
    private readonly IUserManagementService userManagementService;

    public UserManagementController(IUserManagementService userManagementService)
    {
        this.userManagementService = userManagementService;
    }

    /// <summary>
    /// Adds a new user
    /// </summary>
    [HttpPost]
    [ProducesResponseType(204)]
    [ProducesResponseType(403)]
    [Grant("ManageUser")]
    public async Task<ActionResult> Add([Required] UserCreationRequest request)
    {
        // The per-user check runs on the user as sent in the request, before anything is written;
        // the Grant attribute alone only proves the caller may manage users at all.
        if (!await userManagementService.CanBeManagedByCurrentUser(request.User))
        {
            return Forbid();
        }

        await userManagementService.AddAsync(request.User, request.Password);

        return NoContent();
    }

    /// <summary>
    /// Changes the password of the current user
    /// </summary>
    [HttpPut("changePassword")]
    [ProducesResponseType(204)]
    public async Task ChangePassword([Required] UserChangePasswordRequest request)
    {
        // No Grant attribute: any signed-in user may change their own password, and the service
        // works on the current user, not on an id from the request.
        await userManagementService.ChangePasswordAsync(request.OldPassword, request.NewPassword);
    }

    /// <summary>
    /// Deletes the specified user
    /// </summary>
    [HttpDelete("{userId}")]
    [ProducesResponseType(204)]
    [ProducesResponseType(403)]
    [Grant("ManageUser")]
    public async Task<ActionResult> Delete(string userId)
    {
        // Loads the stored user so the permission check sees its real data rather than anything
        // supplied by the caller.
        User user = await userManagementService.GetUserAsync(userId);

        if (!await userManagementService.CanBeManagedByCurrentUser(user))
        {
            return Forbid();
        }

        // Reached only after the check passed; a Forbid result leaves the user untouched.
        await userManagementService.DeleteAsync(userId);

        return NoContent();
    }

    /// <summary>
    /// Retrieves the currently logged-in user
    /// </summary>
    [HttpGet("current")]
    [ProducesResponseType(200)]
    public async Task<User> GetCurrentUserAsync()
    {
        return await userManagementService.GetCurrentUserAsync();
    }

    /// <summary>
    /// Gets a user by their extername id
    /// </summary>
    /// <param name="userId">The external user id (login)</param>
    [HttpGet("user/{userId}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(204)]
    [ProducesResponseType(400)]
    [ProducesResponseType(403)]
    [Grant("ManageUser")]
    public async Task<ActionResult<User>> GetUser(string userId)
    {
        if (string.IsNullOrWhiteSpace(userId))
        {
            return BadRequest("userId cannot be null or whitespace");
        }
        // Only a 404 from the identity service becomes 204; any other ApiException still
        // propagates to the caller.
        try
        {
            var user = await userManagementService.GetUserAsync(userId);
            return Ok(user);
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return NoContent();
        }
    }

    /// <summary>
    /// DEPRECATED: Please use <see cref="GetUser"/> instead.
    /// </summary>
    [HttpGet("searchUser/{userId}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(204)]
    [Obsolete("Please use GetUser endpoint instead")]
    [Grant("ManageUser")]
    public async Task<User> SearchUser(string userId)
    {
        if (string.IsNullOrWhiteSpace(userId))
        {
            return null;
        }
        // Unlike GetUser, every ApiException and a blank id both yield null, so callers cannot
        // tell "not found" from a failure.
        try
        {
            var user = await userManagementService.GetUserAsync(userId);
            return user;
        }
        catch (ApiException)
        {
            return null;
        }
    }

    /// <summary>
    /// retrieves user informations from LDAP configured endpoint
    /// </summary>
    /// <param name="userId">user login in LDAP</param>
    [HttpGet("userFromLdap/{userId}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(204)]
    [ProducesResponseType(400)]
    [ProducesResponseType(403)]
    [Grant("ManageUser")]
    public async Task<ActionResult<User>> GetUserFromLdapAsync(string userId)
    {
        if (string.IsNullOrWhiteSpace(userId))
        {
            return BadRequest("userId cannot be null or whitespace");
        }
        // Only a 404 from the directory lookup becomes 204; any other ApiException still
        // propagates to the caller.
        try
        {
            var user = await userManagementService.GetUserFromLdapAsync(userId);
            return Ok(user);
        }
        catch (ApiException e) when (e.StatusCode == 404)
        {
            return NoContent();
        }
    }

    /// <summary>
    /// retrieves user informations from LDAP configured endpoint
    /// </summary>
    /// <param name="userId">user login in LDAP</param>
    [HttpGet("searchUserFromLdap/{userId}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(204)]
    [Obsolete("Please use GetUserFromLdapAsync endpoint instead")]
    [Grant("ManageUser")]
    public async Task<User> SearchUserFromLdapAsync(string userId)
    {
        if (string.IsNullOrWhiteSpace(userId))
        {
            return null;
        }

        try
        {
            var user = await userManagementService.GetUserFromLdapAsync(userId);
            return user;
        }
        catch (ApiException)
        {
            return null;
        }
    }

    /// <summary>
    /// Retrieves settings related to user management
    /// </summary>
    [HttpGet("settings")]
    [ProducesResponseType(200)]
    public async Task<UserManagementSettings> GetUserManagementSettings()
    {
        return await userManagementService.GetUserManagementSettings();
    }

    /// <summary>
    /// Gets all the users
    /// </summary>
    [HttpGet]
    [ProducesResponseType(200)]
    [Grant("ManageUser")]
    public async Task<IReadOnlyCollection<User>> GetUsers()
    {
        return await userManagementService.GetUsersAsync();
    }

    /// <summary>
    /// Resets the password of the specified user
    /// </summary>
    [HttpPut("resetPassword")]
    [ProducesResponseType(204)]
    [ProducesResponseType(403)]
    [Grant("ManageUser")]
    public async Task<ActionResult> ResetPassword([Required] UserResetPasswordRequest request)
    {
        // The target is looked up by user name so the same per-user check as Delete and Update
        // applies before the reset.
        User user = await userManagementService.GetUserAsync(request.UserName);

        if (!await userManagementService.CanBeManagedByCurrentUser(user))
        {
            return Forbid();
        }

        await userManagementService.ResetPasswordAsync(request.UserName, request.NewPassword);

        return NoContent();
    }

    /// <summary>
    /// Updates the specified user
    /// </summary>
    [HttpPut]
    [ProducesResponseType(204)]
    [ProducesResponseType(403)]
    [Grant("ManageUser")]
    public async Task<ActionResult> Update([Required] User user)
    {
        // The check judges both the stored user, loaded by user name, and the posted state being written.
        User storedUser = await userManagementService.GetUserAsync(user.UserName);

        if (!await userManagementService.CanBeManagedByCurrentUser(storedUser) || !await userManagementService.CanBeManagedByCurrentUser(user))
        {
            return Forbid();
        }

        await userManagementService.UpdateAsync(user);

        return NoContent();
    }
}

/// <summary>
/// Both fields are required; model validation rejects the request before ResetPassword runs if
/// either is missing.
/// </summary>
public class UserResetPasswordRequest
{
    [Required]
    public string UserName { get; set; }

    [Required]
    public string NewPassword { get; set; }
}
