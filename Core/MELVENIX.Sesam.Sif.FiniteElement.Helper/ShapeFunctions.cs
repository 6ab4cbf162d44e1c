namespace MELVENIX.Sesam.Sif.FiniteElement.Helper;

/// <summary>
/// Abstract class for the implementation of shape function classes for different finite element types.
/// </summary>
public abstract class ShapeFunctions
{
    /// <summary>
    /// The number of unit points (or nodes) for given shape function.
    /// </summary>
    public abstract int NumberOfUnitPoints { get; }

    /// <summary>
    ///  X coordinates of unit points (or nodes) for given shape function.
    /// </summary>
    public abstract double[] UnitPointsX { get; }

    /// <summary>
    /// Y coordinates of unit points (or nodes) for given shape function.
    /// </summary>
    public abstract double[] UnitPointsY { get; }

    /// <summary>
    /// Base constructor used to construct derived instances of <see cref="ShapeFunctions"/>. This class can
    /// not be instantiated directly.
    /// </summary>
    protected ShapeFunctions()
    {
    }

    /// <summary>
    /// Returns one entry per unit point, in the same order as UnitPointsX and UnitPointsY.
    /// </summary>
    public abstract List<IShapeFunctionData> Get(double unitPointX, double unitPointY);
}
