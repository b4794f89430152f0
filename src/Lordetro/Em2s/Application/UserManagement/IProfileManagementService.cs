/*
 * Manages custom profiles: listing, creating, updating and deleting them, and listing the
 * permissions a profile can hold.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lordetro.Em2s.Application.UserManagement;
public interface IProfileManagementService
{
    Task<IReadOnlyCollection<CustomProfile>> GetAllAsync();

    /// <summary>
    /// Create and update return a nullable profile, so callers must handle a null result.
    /// </summary>
    Task<CustomProfile?> CreateAsync(CustomProfileCreationRequest customProfile);

    Task<CustomProfile?> UpdateAsync(CustomProfileUpdateRequest profile);

    Task<bool> DeleteAsync(string profileId);

    Task<IReadOnlyCollection<CustomProfilePermission>> GetPermissionsAsync();
}
