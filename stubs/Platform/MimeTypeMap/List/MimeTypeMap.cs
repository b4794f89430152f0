// Stand-in for the missing platform: the MimeTypeMap.List package, handing on to ASP.NET Core's content type map.
using Microsoft.AspNetCore.StaticFiles;

namespace MimeTypeMap.List;

public static class MimeTypeMap
{
    private static readonly FileExtensionContentTypeProvider Provider = new();

    // The extension may be given with or without its leading dot; an unknown one gives no type.
    public static IEnumerable<string> GetMimeType(string extension)
    {
        if (string.IsNullOrEmpty(extension))
        {
            return [];
        }

        string key = extension.StartsWith('.') ? extension : "." + extension;
        return Provider.Mappings.TryGetValue(key, out string contentType) ? [contentType] : [];
    }
}
