namespace MELVENIX.Sesam.RecTool.Sif;

/// <summary>
/// Interface that allows queries for node numbers based both on external as well as internal SIF identifications.
/// The internal node numbers refer to the external node number through the assigned FEMGEOM.
/// </summary>
public interface INodeNumberLocator
{
    /// <summary>
    /// Returns the transformation matrix from FEMGEM to global system
    /// </summary>
    double[,] GetTransformationMatrix();

    /// <summary>
    /// Returns the given coordinate in the internal FEM system
    /// </summary>
    (double x, double y, double z) GetCoordinateInFEMSystem(double x, double y, double z);

    /// <summary>
    /// Gets the node number(internal) for the given coordinate.
    /// </summary>
    /// <param name="x">Coordinate x</param>
    /// <param name="y">Coordinate y</param>
    /// <param name="z">Coordinate z</param>
    int GetNodeNumberInternal(double x, double y, double z);

    /// <summary>
    /// Gets the node numbers(internal) for the given coordinates.
    /// </summary>
    List<int> GetNodeNumbersInternal(IEnumerable<double[]> coordinates);

    /// <summary>
    /// Gets the external node numbers for the given internal node numbers.
    /// </summary>
    IEnumerable<int> GetExtIds(IEnumerable<int> intNodeNumbers);


    /// <summary>
    /// Gets the coordinates for the given node number(external)
    /// </summary>
    (double x, double y, double z) GetCoordinateInFEMSystem(int extNodeNumber);
}
