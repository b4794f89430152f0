/*
 * Returns the map content provider registered for a map type identifier.
 */
using Lordetro.Em2s.Application.Web.API.Abstractions.Map;

namespace Lordetro.Em2s.Application.Web.API.Map;

public interface IMapContentProviderManager
{
    IMapContentProvider GetProvider(string mapTypeId);
}
