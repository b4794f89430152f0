using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Lordetro.Em2s.Application;
using System.Collections.Concurrent;

namespace Lordetro.Em2s.Application.Web.API;

/// <summary>
/// Base class to provides methods to manipulate template descriptors defined in yaml files.
/// </summary>
/// <typeparam name="TTemplate">The template type</typeparam>
/// <typeparam name="TTemplateFileProvider">The template file provider type.</typeparam>
public abstract class YamlTemplateProviderBase<TTemplate, TTemplateFileProvider> : IDisposable
    where TTemplateFileProvider : class, ITemplateFileProvider
{
    /// <summary>
    /// Kept so that Dispose can stop watching for file changes.
    /// </summary>
    private readonly IDisposable? changeTokenRegistration;
    private readonly IEnumerable<IFileProvider> fileProviders;
    /// <summary>
    /// The change callback clears this flag and the next PrepareCache reloads; the cache itself is
    /// never cleared.
    /// </summary>
    private bool isCacheValid;
    /// <summary>
    /// Raised by the change callback, so a load that a change overlapped leaves the cache invalid.
    /// </summary>
    private int cacheVersion;
    private List<TTemplate?> templatesCache = default!;

    /// <summary>
    /// The class logger.
    /// </summary>
    protected readonly ILogger Logger;

    /// <summary>
    /// Initialize a new instance of the <see cref="YamlTemplateProviderBase{TTemplate, TTemplateFileProvider}"/> class.
    /// </summary>
    /// <param name="templateFileProviders">A collection of a <see cref="ITemplateFileProvider"/>.</param>
    /// <param name="logger">A logger instance.</param>
    protected YamlTemplateProviderBase(IEnumerable<TTemplateFileProvider> templateFileProviders, ILogger logger)
    {
        // This is deferred, so the selection runs again each time the providers are enumerated.
        fileProviders = templateFileProviders.Select(p => p.FileProvider);
        Logger = logger;

        // ChangeToken.OnChange registers again after each change, so every later change marks the
        // cache invalid too.
        changeTokenRegistration = ChangeToken.OnChange(() => fileProviders.Watch("*.*"), () =>
                                                       {
                                                           Logger.LogInformation("Yaml {TemplateType} cache have been invalidated.", typeof(TTemplate));
                                                           isCacheValid = false;
                                                           Interlocked.Increment(ref cacheVersion);
                                                       });
    }

    ///<inheritdoc/>
    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    ///<inheritdoc/>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            changeTokenRegistration?.Dispose();
        }
    }

    /// <summary>
    /// Indicates if the yaml file extension is supported.
    /// </summary>
    /// <param name="fileInfo">The file to check.</param>
    /// <returns>A <see cref="bool"/> that indicates if the yaml file extension is supported.</returns>
    private static bool IsYamlFileExtension(IFileInfo fileInfo)
    {
        // The check is case-sensitive, so a file named .YML is skipped.
        return fileInfo.Name.EndsWith(".yml") || fileInfo.Name.EndsWith(".yaml");
    }

    /// <summary>
    /// Convert predefined template file to a <see cref="TTemplate"/>.
    /// </summary>
    /// <param name="fileInfo">The template file to load.</param>
    /// <returns>A task representing an asynchronous of <see cref="TTemplate"/>. The value of the TResult parameter contains the <see cref="TTemplate"/>.</returns>
    protected abstract Task<TTemplate?> ToTemplateAsync(IFileInfo fileInfo);

    /// <summary>
    /// Prepares in memory cache.
    /// </summary>
    /// <returns>A <see cref="Task"/> representing an asynchronous of operation.</returns>
    protected async Task PrepareCache()
    {
        // There is no lock, so concurrent callers on an invalid cache may each load the files, and
        // the last one to finish wins.
        if (isCacheValid)
        {
            return;
        }

        var loadedVersion = Volatile.Read(ref cacheVersion);
        // Only the root of each provider is listed; subfolders are not searched.
        var yamlTemplateFiles = fileProviders.GetDirectoryContents("/").Where(IsYamlFileExtension);

        this.Logger.LogInformation("Loading yaml {TemplateType} cache...", typeof(TTemplate));

        var templates = new List<TTemplate?>();
        foreach (var yamlFile in yamlTemplateFiles)
        {
            this.Logger.LogDebug("Loading {TemplateType} file... [TemplateFile: {TemplateFile}]", typeof(TTemplate), yamlFile.Name);

            var template = await ToTemplateAsync(yamlFile);
            // Files that convert to null are left out of the cache.
            if (template != null)
            {
                templates.Add(template);

                this.Logger.LogDebug("{TemplateType} file loaded. [TemplateFile: {TemplateFile}]", typeof(TTemplate), yamlFile.Name);
            }
        }

        if (templates.Count == 0)
        {
            this.Logger.LogWarning("No {TemplateType} found.", typeof(TTemplate));
        }
        else
        {
            this.Logger.LogInformation("{TemplateCount} {TemplateType} found.", templates.Count, typeof(TTemplate));
        }

        // The new list is assigned before the flag is set, so a reader never sees the flag set
        // with the old list; a change during the load keeps the flag cleared.
        this.templatesCache = templates;
        isCacheValid = loadedVersion == Volatile.Read(ref cacheVersion);
    }


    /// <summary>
    /// Computes template score in function of the provided descriptor parameters.
    /// </summary>
    /// <param name="template">The context template to test.</param>
    /// <param name="context">The context parameters to apply on the template.</param>
    /// <returns>A <see cref="int"/> value representing the template score.</returns>
    protected abstract int ComputeTemplateScore(TTemplate? template, TemplateDescriptorContextBase context);

    /// <summary>
    /// Tries to retrieve a matched <see cref="TTemplate"/> in cache based on the <see cref="TemplateDescriptorContextBase.Attributes"/>.
    /// </summary>
    /// <param name="context">The context parameters used to found a matched template.</param>
    /// <returns>The matched <see cref="TTemplate"/>, null if not found.</returns>
    protected TTemplate? GetYamlTemplateFromCache(TemplateDescriptorContextBase context)
    {
        // Starts at 0, so a template has to score above zero to be chosen. On a tie, the earlier
        // template wins.
        var bestScore = 0;
        var bestTemplate = default(TTemplate);

        foreach (var template in templatesCache)
        {
            if (template == null)
            {
                continue;
            }

            var score = ComputeTemplateScore(template, context);

            if (score > bestScore)
            {
                bestScore = score;
                bestTemplate = template;
            }

            // A score equal to the attribute count is taken as a full match and ends the search.
            // For example, 3 attributes and a score of 3 stops the loop.
            if (score == context.Attributes.Count)
            {
                break;
            }
        }

        if (bestTemplate == null)
        {
            Logger.LogWarning("{TemplateType} for attributes {attributes} not found.", typeof(TTemplate), $"{context}");
            return default;
        }

        Logger.LogDebug("{TemplateType} for attributes {attributes} found with score {TemplateScore}.", typeof(TTemplate), $"{context}", bestScore);
        return bestTemplate;
    }
}
