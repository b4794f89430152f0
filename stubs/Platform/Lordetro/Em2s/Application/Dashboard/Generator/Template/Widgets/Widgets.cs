// Stand-in for the missing platform: widget templates, widget generation contexts and the widget layout options.
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Application.TimeSeries;

namespace Lordetro.Em2s.Application.Dashboard.Generator.Template.Widgets;

public abstract class WidgetTemplateBase : RepeatableTemplateBase
{
    public string Name { get; set; }

    public int Width { get; set; } = 4;

    public int Height { get; set; } = 4;
}

public class WidgetGenerationContext : GenerationContextBase
{
    public int Width { get; private set; }

    public int Height { get; private set; }

    public int Row { get; private set; }

    public int Column { get; private set; }

    public void SetSize(int width, int height)
    {
        Width = width;
        Height = height;
    }

    public void SetPosition(int row, int column)
    {
        Row = row;
        Column = column;
    }
}

public abstract class WidgetDataSourceGenerationContextBase : GenerationContextBase
{
}

public class WidgetScalarDataSource
{
    public ScalarTimeSeriesDataSource DataSource { get; set; }

    public TimeSeriesBase TimeSeries { get; set; }
}

public abstract class WidgetGenerationContextEnricherOptionsBase
{
}

public class WidgetRowGenerationContextEnricherOptions : WidgetGenerationContextEnricherOptionsBase
{
    public int RowIndex { get; init; }

    public int ColumnCount { get; init; } = 12;

    public int RowSpan { get; init; } = 4;

    public int GetWidgetHeight(int templateHeight) => templateHeight > 0 ? templateHeight : RowSpan;
}

public class WidgetColumnGenerationContextEnricherOptions : WidgetGenerationContextEnricherOptionsBase
{
    public int ColumnCount { get; init; } = 12;

    public int ColumnIndex { get; init; }

    public int ColumnWidth { get; init; }

    public bool IsWithValidOptions() => ColumnIndex >= 0 && ColumnWidth > 0 && ColumnIndex + ColumnWidth <= ColumnCount;

    public int GetWidgetWidth(int templateWidth) => ColumnWidth;
}
