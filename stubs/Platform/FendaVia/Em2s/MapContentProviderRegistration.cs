// Stand-in for the missing platform: ties a map source type to the provider of its content.
namespace FendaVia.Em2s;

public class MapContentProviderRegistration
{
    public string MapSourceId { get; init; }

    public Type MapSourceType { get; init; }

    public Type MapContentProviderType { get; init; }
}
