namespace MELVENIX.Sesam.Sif.FiniteElement.Helper;

/// <summary>
///  Shape functions for generation of stresses for the THICK element. (96, 26 (QUAD8/95 and TRIA6))
///  PURE QUADRATIC POINT SEQUENCE
/// </summary>
public class ShapeFunctionsEltype26 : ShapeFunctions
{
    /// <summary>
    /// The relative length along side 1 of each node (defines shape function).
    /// </summary>
    private readonly double[] RL1;

    /// <summary>
    /// The relative length along side 2 of each node (defines shape function).
    /// </summary>
    private readonly double[] RL2;

    /// <summary>
    /// Constructor for the instantiation of a new instance.
    /// </summary>
    public ShapeFunctionsEltype26()
    {
        /* Assign the shape function forming parameters of the member variables.
         * RL1 and RL2 should be position between 0 and the length of the relative
         * side lengths associated with each node. */

        RL1 = new[] { 1, 0, 0, 0.5, 0.0, 0.5 };
        RL2 = new[] { 0, 1, 0, 0.5, 0.5, 0.0 };
    }

    #region Overrides of ShapeFunctions

    public override int NumberOfUnitPoints => 6;

    public override double[] UnitPointsX => RL1;

    public override double[] UnitPointsY => RL2;

    #endregion

    /// <summary>
    /// Returns shape function derivatives to perform corner stress calclations.
    /// </summary>
    /// <param name="rl1"></param>
    /// <param name="rl2"></param>
    /// <returns></returns>
    public override List<IShapeFunctionData> Get(double rl1, double rl2)
    {
        var sfd = new ShapeFunctionDerivatives();

        return sfd.GetLinearStrainTriangleDerivatives(rl1, rl2);
    }
}
