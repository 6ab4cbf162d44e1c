namespace MELVENIX.Sesam.Commons.IO.Hydro.WamitFiles;

/// <summary>
/// Reads raw coordinate values for a given panel count into one flat list.
/// </summary>
public interface ICoordinateReader
{
    /// <summary>
    /// Reads number of coordinate groups to return from a file stream. 
    /// A group must have coordinate data.
    /// </summary>
    List<double> ReadCoordinatesFromFile(StreamReader fileStreamReader, int numberOfExpectedPanels, int coordinatesPerPanel);
}
