// Stand-in for the missing platform: a text that resolves in the current UI culture.
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FendaVia.Em2s;

[JsonConverter(typeof(LocalizableStringJsonConverter))]
public sealed class LocalizableString
{
    private readonly Func<string> resolve;

    private LocalizableString(Func<string> resolve) => this.resolve = resolve;

    public string Value => resolve();

    public static LocalizableString FromString(string value) => new(() => value);

    public static LocalizableString FromResource(Type resourceType, string name)
    {
        var resourceManager = (ResourceManager)resourceType.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)!.GetValue(null);
        return new(() => resourceManager!.GetString(name, CultureInfo.CurrentUICulture) ?? name);
    }

    public static LocalizableString FromResource(Expression<Func<string>> resource)
    {
        var member = (MemberExpression)resource.Body;
        return FromResource(member.Member.DeclaringType!, member.Member.Name);
    }

    public static LocalizableString FromTranslations(LocalizableStringTranslations translations) => new(translations.Resolve);

    public static implicit operator string(LocalizableString value) => value?.Value;

    public override string ToString() => Value;
}

public sealed class LocalizableStringTranslations
{
    private readonly string defaultValue;
    private readonly Dictionary<CultureInfo, string> translations;

    public LocalizableStringTranslations(string defaultValue, Dictionary<CultureInfo, string> translations)
    {
        this.defaultValue = defaultValue;
        this.translations = translations ?? [];
    }

    internal string Resolve()
    {
        for (var culture = CultureInfo.CurrentUICulture; !Equals(culture, CultureInfo.InvariantCulture); culture = culture.Parent)
        {
            if (translations.TryGetValue(culture, out var text))
            {
                return text;
            }
        }

        return defaultValue;
    }
}

public sealed class LocalizableStringJsonConverter : JsonConverter<LocalizableString>
{
    public override LocalizableString Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => LocalizableString.FromString(reader.GetString());

    public override void Write(Utf8JsonWriter writer, LocalizableString value, JsonSerializerOptions options) => writer.WriteStringValue(value.Value);
}
