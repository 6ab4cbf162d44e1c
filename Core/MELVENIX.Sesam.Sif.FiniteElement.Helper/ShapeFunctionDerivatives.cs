namespace MELVENIX.Sesam.Sif.FiniteElement.Helper;

/// <summary>
/// This class will only be instantiated from within this assembly.
/// </summary>
internal sealed class ShapeFunctionDerivatives
{
    /// <summary>
    /// Returns six entries for nodes 1 to 6 in the order n = 1..6, with the same node layout as
    /// QuadraticBasis.
    /// </summary>
    public List<IShapeFunctionData> GetLinearStrainTriangleDerivatives(double rl1, double rl2)
    {
        /*
         *
         * Shape functions for transformation from basic triangle to 6-node distorted triangle.
         * Includes computation of the associated SURFACE Jacobian and the derivatives of the
         * shape functions with respect to cartesian coordinates.
         *
         * L1 and L2 should be position between 0 and the length of the relative side lengths associated with each node.
         *
         * Also computes the derivatives of the shape functions with respect to the RL1 and RL2 directions
         * (Required to perform gradient stress computation).
         */

        var shapeFunctionData = new List<IShapeFunctionData>(6);
        // The node number is 1-based and incremented before each later Add, so the order of the
        // Add calls fixes the numbering.
        var n = 1;
        double dxf1 = 4 * rl1 - 1;
        double dyf1 = 0;
        var ff1 = 2 * rl1 * rl1 - rl1;
        // The linear stress weights are each exactly 0.2 at the three midside-node points and sum
        // to 1 anywhere: for example, at (1,0) the six weights are 0.4, -0.2, -0.2, 0.6, -0.2,
        // 0.6.
        var ff1Lin = 0.6 * rl1 - 0.2;
        shapeFunctionData.Add(new ShapeFunctionData(n, ff1, ff1Lin, dxf1, dyf1));

        double dxf2 = 0;
        var dyf2 = 4 * rl2 - 1;

        var ff2 = 2 * rl2 * rl2 - rl2;
        var ff2Lin = 0.6 * rl2 - 0.2;
        shapeFunctionData.Add(new ShapeFunctionData(++n, ff2, ff2Lin, dxf2, dyf2));

        var dxf3 = 4.0 * rl1 + 4.0 * rl2 - 3.0;
        var dyf3 = dxf3;

        // Expanded form of L3(2L3 - 1) with L3 = 1 - rl1 - rl2.
        var ff3 = 2 * rl1 * rl1 + 2 * rl2 * rl2 + 4 * rl1 * rl2 - 3 * rl1 - 3 * rl2 + 1;
        var ff3Lin = -0.6 * rl1 - 0.6 * rl2 + 0.4;
        shapeFunctionData.Add(new ShapeFunctionData(++n, ff3, ff3Lin, dxf3, dyf3));

        double dxf4 = 4.0 * rl2;
        var dyf4 = 4 * rl1;

        var ff4 = 4 * rl1 * rl2;
        var ff4Lin = 0.8 * rl1 + 0.8 * rl2 - 0.2;
        shapeFunctionData.Add(new ShapeFunctionData(++n, ff4, ff4Lin, dxf4, dyf4));

        var dxf5 = -4 * rl2;
        double dyf5 = 4 - 4 * rl1 - 8 * rl2;

        var ff5 = 4.0 * rl2 - 4.0 * rl1 * rl2 - 4.0 * rl2 * rl2;
        var ff5Lin = -0.8 * rl1 + 0.6;
        shapeFunctionData.Add(new ShapeFunctionData(++n, ff5, ff5Lin, dxf5, dyf5));

        var dxf6 = 4 - 8 * rl1 - 4 * rl2;
        var dyf6 = -4.0 * rl1;

        var ff6 = 4.0 * rl1 - 4.0 * rl1 * rl1 - 4.0 * rl1 * rl2;
        var ff6Lin = -0.8 * rl2 + 0.6;
        shapeFunctionData.Add(new ShapeFunctionData(++n, ff6, ff6Lin, dxf6, dyf6));

        return shapeFunctionData;
    }
}
