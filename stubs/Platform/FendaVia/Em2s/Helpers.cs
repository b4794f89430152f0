// Stand-in for the missing platform: small helpers for tasks, strings, times and collections.
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

namespace FendaVia.Em2s;

public static class AsyncHelper
{
    public static void RunSynchronously(Func<Task> action) => Task.Run(action).GetAwaiter().GetResult();

    public static T RunSynchronously<T>(Func<Task<T>> action) => Task.Run(action).GetAwaiter().GetResult();
}

public static class StringHelper
{
    public static string FormatCurrentCulture(this string format, params object[] args) => string.Format(CultureInfo.CurrentCulture, format, args);

    public static string FormatCurrentUICulture(this string format, params object[] args) => string.Format(CultureInfo.CurrentUICulture, format, args);

    public static string FormatInvariantCulture(string format, params object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

    public static string ToString(DateTime? value) => value?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
}

public static class DateTimeHelper
{
    public static DateTime UtcNowInSeconds => RoundToSeconds(DateTime.UtcNow);

    public static DateTime RoundToSeconds(DateTime value) => new(value.Ticks - value.Ticks % TimeSpan.TicksPerSecond, value.Kind);
}

public static class TimeSpanHelper
{
    public static TimeSpan MaxValueInSeconds { get; } = TimeSpan.FromSeconds(Math.Floor(TimeSpan.MaxValue.TotalSeconds) - 1);
}

public static class EnumerableExtensions
{
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T item in source)
        {
            action(item);
        }
    }

    public static IEnumerable<T> RecursiveSelect<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> children)
    {
        foreach (T item in source)
        {
            yield return item;
            foreach (T child in (children(item) ?? []).RecursiveSelect(children))
            {
                yield return child;
            }
        }
    }

    public static IReadOnlyList<T> ToReadOnlyCollection<T>(this List<T> source) => source.AsReadOnly();
}

public static class ReflectionHelper
{
    public static IEnumerable<PropertyInfo> GetProperties(Type type) => type.GetProperties(BindingFlags.Public | BindingFlags.Instance);

    public static bool IsDataMember(this PropertyInfo property) => property.GetCustomAttribute<DataMemberAttribute>() != null;
}

public static class EntityReflectionHelpers
{
    public static IEnumerable<PropertyInfo> GetProperties(Type type) => ReflectionHelper.GetProperties(type);
}
