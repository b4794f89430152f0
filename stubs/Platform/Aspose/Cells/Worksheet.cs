// Stand-in for the missing platform: Aspose.Cells subset used by the module, a sheet of cells.
namespace Aspose.Cells;

public class Worksheet
{
    public Cells Cells { get; } = new();
}

public class Cells
{
    private readonly Dictionary<(int Row, int Column), Cell> cells = new();

    // Row and column are zero-based; a cell is made the first time it is asked for.
    public Cell this[int row, int column]
    {
        get
        {
            ArgumentOutOfRangeException.ThrowIfNegative(row);
            ArgumentOutOfRangeException.ThrowIfNegative(column);
            if (!cells.TryGetValue((row, column), out Cell cell))
            {
                cell = new Cell();
                cells[(row, column)] = cell;
            }

            return cell;
        }
    }

    internal int MaxRow => cells.Count == 0 ? -1 : cells.Keys.Max(key => key.Row);

    internal int MaxColumn => cells.Count == 0 ? -1 : cells.Keys.Max(key => key.Column);

    internal Cell Find(int row, int column) => cells.GetValueOrDefault((row, column));

    internal IEnumerable<(int Row, int Column, Cell Cell)> All =>
        cells.Select(pair => (pair.Key.Row, pair.Key.Column, pair.Value));
}
