namespace MELVENIX.Sesam.Sif.FiniteElement.Helper;

/// <summary>
///  Shape functions for generation of stresses for the THIN
///  4-node quadrilateral element. TREATS THE ELEMENT AS A PURE LINEAR ELEMENT.
/// </summary>
public class ShapeFunctionsC0Quad : ShapeFunctions
{
    private const double FRAC14 = 0.25;

    private readonly double[] xiarr;

    private readonly double[] etarr;

    public ShapeFunctionsC0Quad()
    {
        /* Store the xy coordinates of the important points: */

        xiarr = new[] {-1.0, 1.0, 1.0, -1.0};
        // Bilinear corners, counterclockwise starting from (-1,-1).
        etarr = new[] {-1.0, -1.0, 1.0, 1.0};
    }

    #region Overrides of ShapeFunctions

    public override int NumberOfUnitPoints => 4;

    public override double[] UnitPointsX => xiarr;

    public override double[] UnitPointsY => etarr;

    #endregion

    /// <summary>
    /// Returns shape function derivatives to perform corner stress calculations.
    /// The input is xi and eta in a generic element, which is converted to unit coordinates
    /// in the function.
    /// </summary>
    /// <param name="xi"></param>
    /// <param name="et"></param>
    /// <returns></returns>
    public override List<IShapeFunctionData> Get(double xi, double et)
    {
        var sfdList = new List<IShapeFunctionData>(4);

        for (var i = 0; i < 4; i++)
        {
            // Bilinear: each corner weight is 1 at its own corner and 0 at the others; at the
            // centre every weight is 0.25.
            var ff = FRAC14 * (1 + xiarr[i] * xi) * (1 + etarr[i] * et); // shape func. factor contribution for xi and et
            var dxf = FRAC14 * xiarr[i] * (1 + etarr[i] * et);
            var dyf = FRAC14 * etarr[i] * (1 + xiarr[i] * xi);
            sfdList.Add(new ShapeFunctionData(i + 1, ff, dxf, dyf));
        }

        return sfdList;
    }
}
