using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lordetro.Em2s.Application.Web.API;

/// <summary>
/// A user's settings: named values, kept as the client sent them.
/// </summary>
public class UserSettings
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement> Values { get; set; } = [];
}
