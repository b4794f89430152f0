// Stand-in for the missing platform: reads a required value from a dictionary of attributes.
namespace Lordetro.Em2s.Application.Extensions;

public static class DictionaryExtensions
{
    public static T GetRequiredAttribute<T>(this IDictionary<string, object> attributes, string key)
    {
        if (attributes == null || !attributes.TryGetValue(key, out var value) || value is null)
        {
            throw new KeyNotFoundException($"The attribute '{key}' is required.");
        }

        return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    }
}
