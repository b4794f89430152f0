// Stand-in for the missing platform: the model metadata of the entity classes that the platform knows.
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s.Hosting;

public class ModelMetadata : IModelMetadata
{
    private readonly Dictionary<Type, TypeMetadataBase> types = [];

    public ModelMetadata()
    {
        foreach (var type in new[] { typeof(EntityBase), typeof(Site), typeof(Equipment), typeof(DataConnector), typeof(TimeSeriesBase), typeof(ScalarTimeSeries) })
        {
            GetTypeMetadata(type);
        }
    }

    public IEnumerable<TypeMetadataBase> Types => types.Values.Where(t => typeof(EntityBase).IsAssignableFrom(t.ClrType)).ToList();

    public TypeMetadataBase GetTypeMetadata(Type type)
    {
        lock (types)
        {
            if (!types.TryGetValue(type, out var metadata))
            {
                metadata = new TypeMetadata(type, GetTypeMetadata);
                types[type] = metadata;
            }

            return metadata;
        }
    }

    public TypeMetadataBase GetTypeMetadata(string dataContractName) =>
        Types.FirstOrDefault(t => t is TypeMetadata typeMetadata && (typeMetadata.DataContractFullName == dataContractName || t.ClrType.Name == dataContractName));
}
