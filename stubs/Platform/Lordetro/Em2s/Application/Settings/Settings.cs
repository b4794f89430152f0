// Stand-in for the missing platform: the categories that user settings are shown in.

namespace Lordetro.Em2s.Application.Settings;

public class UserSettingCategory
{
    public string Id { get; init; }

    public string Label { get; init; }

    public IReadOnlyList<string> Settings { get; init; } = [];
}
