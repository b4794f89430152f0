// Stand-in for the missing platform: the entity store, built from the seed data's entity tree.
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.Entities;
using Lordetro.Em2s.Application.TimeSeries;

namespace FendaVia.Em2s.Hosting;

/// <summary>A compute method: the sum of the inputs' values at each time, times a factor.</summary>
[LocalizableDisplayName("Linear combination")]
public class LinearComputeMethod
{
    public List<Guid> Inputs { get; init; } = [];

    public double Factor { get; init; } = 1;
}

/// <summary>A comment given to a sample in the seed data.</summary>
public sealed record SeedSampleComment(Guid TimeSeriesId, DateTime Time, string Message);

public class EntityStore : IEntityStore
{
    private readonly Dictionary<Guid, EntityBase> entities = [];
    private readonly List<EntityBase> roots = [];

    public EntityStore(SeedData seed)
    {
        var quantities = seed.Quantities.ToDictionary(q => q.Name, q =>
        {
            var unit = new Unit { Id = q.Id, Name = q.Unit?.Name, Symbol = q.Unit?.Symbol, DefaultUnit = true };
            return new Quantity { Id = q.Id, Name = q.Name, Symbol = q.Symbol, Unit = unit, DisplayConfiguration = new QuantityDisplayConfiguration { DisplayUnit = unit, DecimalPlaces = q.DecimalPlaces } };
        });

        foreach (var seedEntity in seed.Entities)
        {
            roots.Add(Create(seedEntity, null, quantities));
        }

        foreach (var (seedEntity, entity) in Flatten(seed.Entities).Select(s => (s, entities[s.Id])))
        {
            if (entity is ScalarTimeSeries series && seedEntity.Connector is Guid connectorId)
            {
                series.Source = new TimeSeriesDataConnectorSource<double> { DataConnector = (DataConnector)entities[connectorId] };
            }
        }
    }

    public IEnumerable<EntityBase> Entities => entities.Values;

    public IReadOnlyList<EntityBase> Roots => roots;

    public List<SeedSampleComment> SeedComments { get; } = [];

    public EntityBase GetEntity(Guid id) => entities.GetValueOrDefault(id);

    public IEnumerable<T> GetAll<T>() => entities.Values.OfType<T>();

    private static IEnumerable<SeedEntity> Flatten(IEnumerable<SeedEntity> seedEntities) => seedEntities.SelectMany(e => new[] { e }.Concat(Flatten(e.Children)));

    private EntityBase Create(SeedEntity seed, EntityBase parent, IReadOnlyDictionary<string, Quantity> quantities)
    {
        EntityBase entity = seed.Type switch
        {
            nameof(Site) => new Site(),
            nameof(Equipment) => new Equipment { Location = seed.Location },
            nameof(DataConnector) => new DataConnector(),
            nameof(ScalarTimeSeries) => CreateTimeSeries(seed, quantities),
            _ => throw new InvalidDataException($"Unknown entity type '{seed.Type}' in the seed data.")
        };
        entity.Id = seed.Id;
        entity.Name = seed.Name;
        entity.Parent = parent;
        if (entity is DataConnector)
        {
            entity.SetAttachedProperty(new DataEntrySettings { AllowManualDataEntry = seed.AllowManualDataEntry });
        }

        parent?.Children.Add(entity);
        entities.Add(entity.Id, entity);
        foreach (var child in seed.Children)
        {
            Create(child, entity, quantities);
        }

        return entity;
    }

    private ScalarTimeSeries CreateTimeSeries(SeedEntity seed, IReadOnlyDictionary<string, Quantity> quantities)
    {
        var series = new ScalarTimeSeries
        {
            Mnemonic = seed.Mnemonic,
            Quantity = seed.Quantity == null ? null : quantities[seed.Quantity],
            Source = seed.UserInput ? new UserInputTimeSeriesSource() : null,
            ComputeMethod = seed.Compute == null ? null : new LinearComputeMethod { Inputs = seed.Compute.Inputs, Factor = seed.Compute.Factor }
        };
        if (seed.Tags.Count > 0)
        {
            series.SetAttachedProperty(new ScalarTimeSeriesTags { Tags = seed.Tags });
        }

        if (seed.Samples != null)
        {
            var samples = seed.Samples.Values.Select((value, index) => new DataSample<double>
            {
                Time = seed.Samples.Start + seed.Samples.Step * index,
                Value = value ?? 0,
                IsMissing = value == null,
                IsValid = !seed.Samples.Invalid.Contains(index),
                Status = DataSampleStatus.Raw
            }).ToList();
            series.SaveDataSamplesAsync(samples).GetAwaiter().GetResult();
            SeedComments.AddRange(seed.Samples.Comments.Select(c => new SeedSampleComment(seed.Id, seed.Samples.Start + seed.Samples.Step * c.Key, c.Value)));
        }

        return series;
    }
}
