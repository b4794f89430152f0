/*
 * Maps a search source name to a service instance: the name selects a named options entry, and
 * that entry's SourceType is resolved from the dependency injection container.
 */
using System;
using Microsoft.Extensions.Options;
using Lordetro.Em2s.Application.Search;

namespace Lordetro.Em2s.Application.Web.API.Search
{
    internal class SearchSourceProvider : ISearchSourceProvider
    {
        private readonly IOptionsMonitor<SearchSourceProviderOptions> options;
        private readonly IServiceProvider serviceProvider;

        public SearchSourceProvider(
            IOptionsMonitor<SearchSourceProviderOptions> options,
            IServiceProvider serviceProvider)
        {
            this.options = options;
            this.serviceProvider = serviceProvider;
        }

        public ISearchSource Get(string searchSource)
        {
            // IOptionsMonitor.Get reads the named options instance for this source name, so each
            // source is configured under its own name.
            var sourceOptions = options.Get(searchSource);
            if (sourceOptions?.SourceType is null)
            {
                throw new InvalidOperationException($"Search Source not found. [SearchSource: {searchSource}]");
            }

            // Resolution uses the configured type itself; a registered service that does not
            // implement ISearchSource throws the same way as a missing one.
            if (serviceProvider.GetService(sourceOptions.SourceType) is not ISearchSource result)
            {
                throw new InvalidOperationException($"Search Source instance not found. [SearchSource: {searchSource}] [InstanceType: {sourceOptions.SourceType}].");
            }
            return result;
        }
    }
}
