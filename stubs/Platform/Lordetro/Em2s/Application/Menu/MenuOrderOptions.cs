// Stand-in for the missing platform: the order of the first-level menu items, read from configuration.
using Lordetro.Em2s.Application.Shell;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Em2s.Application.Menu;

public class MenuOrderOptions
{
    public string Id { get; set; }
}

public static class MenuOrderOptionsExtensions
{
    public const string SectionName = "Em2s:Menu:Order";

    /// <summary>Binds the list of menu ids under <see cref="SectionName"/>.</summary>
    public static MenusOptions ConfigureMenuOrderOptions(this MenusOptions options)
    {
        options.Services.Configure<List<MenuOrderOptions>>(options.Configuration.GetSection(SectionName));
        return options;
    }
}
