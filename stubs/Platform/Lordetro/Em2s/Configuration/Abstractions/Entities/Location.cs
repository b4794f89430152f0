// Stand-in for the missing platform: the location of located entities.
namespace Lordetro.Em2s.Configuration.Abstractions.Entities;

public class Location
{
    public double Latitude { get; set; }

    public double Longitude { get; set; }
}

public interface ILocalizableEntity
{
    Location Location { get; }
}
