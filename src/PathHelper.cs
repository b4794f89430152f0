using System.Linq;

namespace Lordetro.Em2s.Application.Web.API;

/// <summary>
/// A collection of helper methods to manage paths.
/// </summary>
public static class PathHelper
{
    /// <summary>
    /// Get a valid string that can be used as a file name from a string description.
    /// </summary>
    /// <param name="name">The description from wich construct a valid file name.</param>
    /// <returns>A valid file name.</returns>
    public static string GetValidStringForFileName(this string name)
    {
        // Each character the platform deems invalid in a file name becomes '_'; for example, "a/b"
        // becomes "a_b" on Linux, and on Windows ':' is replaced as well. A null name throws.
        var newName = name;
        foreach (var c in System.IO.Path.GetInvalidFileNameChars())
        {
            newName = newName.Replace(c, '_');
        }

        return newName;
    }
}
