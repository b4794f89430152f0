// Stand-in for the missing platform: argument checks that throw on failure.
namespace FendaVia.Em2s;

public static class ValidationHelper
{
    public static T IsNotNull<T>(this T value, string name = null)
    {
        if (value == null)
        {
            throw new ArgumentNullException(name);
        }

        return value;
    }

    public static void IsNotNull(object value, string name)
    {
        if (value == null)
        {
            throw new ArgumentNullException(name);
        }
    }

    public static string IsNotNullOrWhiteSpace(this string value, string name = null)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            throw new ArgumentException("The value cannot be null, empty or white space.", name);
        }

        return value;
    }

    public static Guid IsValidId(this Guid value, string name = null)
    {
        if (value == Guid.Empty)
        {
            throw new ArgumentException("The id cannot be empty.", name);
        }

        return value;
    }

    public static Guid? IsValidId(this Guid? value, string name = null)
    {
        if (value.HasValue)
        {
            value.Value.IsValidId(name);
        }

        return value;
    }

    public static DateTime IsUtcDateTime(this DateTime value, string name = null)
    {
        if (value.Kind != DateTimeKind.Utc)
        {
            throw new ArgumentException("The date must be UTC.", name);
        }

        return value;
    }

    public static DateTime? IsUtcDateTime(DateTime? value, string name = null)
    {
        if (value.HasValue)
        {
            value.Value.IsUtcDateTime(name);
        }

        return value;
    }

    public static DateTime? HasNoMillisecond(DateTime? value, string name = null)
    {
        if (value.HasValue && value.Value.Ticks % TimeSpan.TicksPerSecond != 0)
        {
            throw new ArgumentException("The date cannot have a fraction of a second.", name);
        }

        return value;
    }

    public static TimeSpan? HasNoMillisecond(TimeSpan? value, string name = null)
    {
        if (value.HasValue && value.Value.Ticks % TimeSpan.TicksPerSecond != 0)
        {
            throw new ArgumentException("The duration cannot have a fraction of a second.", name);
        }

        return value;
    }

    public static DateTime IsGreaterOrEqualThan(this DateTime value, DateTime other, string name = null)
    {
        if (value < other)
        {
            throw new ArgumentOutOfRangeException(name, value, $"The value must be greater than or equal to {other:O}.");
        }

        return value;
    }
}
