namespace GALDALOR.Sesam.Commons.Workbench.UI;

/// <summary>A rectangle of data grid cells between two corners given by row and column index.</summary>
internal readonly record struct DataGridCellRange(int FromRow, int FromColumn, int ToRow, int ToColumn)
{
    public static DataGridCellRange FromIndices(int fromRow, int fromColumn, int toRow, int toColumn) => new(fromRow, fromColumn, toRow, toColumn);

    /// <summary>The same rectangle with the top-left corner first.</summary>
    public DataGridCellRange Normalize() =>
        new(Math.Min(FromRow, ToRow), Math.Min(FromColumn, ToColumn), Math.Max(FromRow, ToRow), Math.Max(FromColumn, ToColumn));
}
