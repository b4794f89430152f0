// Stand-in for the missing platform: the rich text widget template.
namespace Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets.RichText;

public class RichTextWidgetTemplate : WidgetTemplateBase
{
    public string Content { get; set; }
}
