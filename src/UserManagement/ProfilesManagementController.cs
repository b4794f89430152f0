/*
 * Exposes HTTP endpoints to read, create, update and delete custom profiles, passing each call
 * straight to IProfileManagementService. The two read actions carry Grant("ManageUser"), and the
 * three write actions carry Grant(PlatformRoles.SuperAdmin). GetSettings pairs the permission list
 * with the caller's admin status, so a client knows whether to offer editing. UpdateProfile checks
 * the body against the route before the service is called. With [ApiController], a missing
 * [Required] body is rejected with 400 before an action runs.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.UserManagement;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.Web.API.UserManagement
{
    [ApiController]
    [Route(Constants.ApiRouteBase + "/profiles-management")]
    [ApiExplorerSettings(GroupName = ApiGroupNames.UserManagementV1)]
    public class ProfilesManagementController : ControllerBase
    {
        private readonly IProfileManagementService profileManagementService;

        private readonly IAuthorizationChecker authorizationChecker;

        /// <summary>
        /// Both dependencies come from dependency injection and are kept for the life of the
        /// controller instance.
        /// </summary>
        public ProfilesManagementController(IProfileManagementService profileManagementService, IAuthorizationChecker authorizationChecker)
        {
            this.profileManagementService = profileManagementService;
            this.authorizationChecker = authorizationChecker;
        }

        [HttpGet("settings")]
        [Grant("ManageUser")]
        public async Task<ProfilesManagementSettings> GetSettings()
        {
            // The permission list is awaited first, and the admin check runs after it in the
            // initializer, so the two calls run one after the other.
            var permissions = await profileManagementService.GetPermissionsAsync();
            return new ProfilesManagementSettings()
            {
                Permissions = permissions,
                CanEdit = await authorizationChecker.IsCurrentUserAdmin()
            };
        }

        [HttpGet(Constants.ApiRouteProfiles)]
        [Grant("ManageUser")]
        public async Task<IReadOnlyCollection<CustomProfile>> GetProfiles()
        {
            return await profileManagementService.GetAllAsync();
        }

        [HttpPost(Constants.ApiRouteProfiles)]
        [Grant(PlatformRoles.SuperAdmin)]
        public async Task<CustomProfile> CreateProfile([Required] CustomProfileCreationRequest customProfile)
        {
            return await profileManagementService.CreateAsync(customProfile);
        }

        [HttpPut(Constants.ApiRouteProfiles + "/{profileId}")]
        [Grant(PlatformRoles.SuperAdmin)]
        public async Task<ActionResult<CustomProfile>> UpdateProfile(string profileId, [Required] CustomProfileUpdateRequest profile)
        {
            // The id in the URL must equal the id in the body. For example, PUT .../profiles/a
            // with Id "b" returns a 400 validation problem keyed on Id, and UpdateAsync is never
            // called.
            if (profileId != profile.Id)
            {
                this.ModelState.AddModelError(nameof(CustomProfileUpdateRequest.Id), "Profile identifier not matching route identifier.");
                return this.ValidationProblem();
            }

            // The returned CustomProfile is wrapped into ActionResult<CustomProfile> by implicit
            // conversion, which gives a 200 with the profile as the body.
            return await profileManagementService.UpdateAsync(profile);
        }

        [HttpDelete(Constants.ApiRouteProfiles + "/{profileId}")]
        [Grant(PlatformRoles.SuperAdmin)]
        public async Task<bool> DeleteProfile(string profileId)
        {
            // The service's boolean result is returned as the body. A false result still gives
            // 200, because nothing here maps it to 404.
            return await profileManagementService.DeleteAsync(profileId);
        }
    }
}
