namespace MELVENIX.Sesam.Commons.IO.Hydro.WamitFiles;

/// <summary>
/// Groups a flat coordinate list into panel elements.
/// </summary>
public interface ICoordinateProcessor
{
    /// <summary>
    /// Arranges the coordinates in the appropriate order to be greeted by the Geo reader.
    /// </summary>
    /// <param name="coordinates">List of coordinates. Expected to be a multiple of the number of coordinates expected per panel.</param>
    /// <param name="coordinatesPerPanel">Number of coordinates expected in the result</param>
    List<Element> ArrangeCoordinates(IList<double> coordinates, int coordinatesPerPanel);
}
