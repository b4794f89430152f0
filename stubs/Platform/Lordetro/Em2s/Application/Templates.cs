// Stand-in for the missing platform: what template providers share (template folders and the request a template is chosen for).
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Primitives;

namespace Lordetro.Em2s.Application;

public interface ITemplateFileProvider
{
    IFileProvider FileProvider { get; }
}

/// <summary>The attributes that a template is chosen for.</summary>
public class TemplateDescriptorContextBase
{
    public TemplateDescriptorContextBase(IReadOnlyDictionary<string, string> attributes) => Attributes = attributes ?? new Dictionary<string, string>();

    public IReadOnlyDictionary<string, string> Attributes { get; }

    public override string ToString() => string.Join(", ", Attributes.Select(a => $"{a.Key}={a.Value}"));
}

public static class FileProvidersExtensions
{
    public static IChangeToken Watch(this IEnumerable<IFileProvider> fileProviders, string filter) =>
        new CompositeChangeToken(fileProviders.Select(p => p.Watch(filter)).ToList());

    public static IEnumerable<IFileInfo> GetDirectoryContents(this IEnumerable<IFileProvider> fileProviders, string subpath) =>
        fileProviders.SelectMany(p => p.GetDirectoryContents(subpath)).Where(f => !f.IsDirectory);
}
