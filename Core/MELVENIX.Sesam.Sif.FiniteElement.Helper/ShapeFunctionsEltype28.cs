/*
 * Evaluates the eight serendipity shape functions of a quadrilateral on [-1, 1] x [-1, 1] together
 * with their xi and eta derivatives. It returns one ShapeFunctionData per point, with 1-based node
 * numbers. The points go around the boundary from (-1, -1), alternating corner and mid-side, so
 * even indices are corners and odd indices are mid-side points.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement.Helper;

/// <summary>
/// Shape functions for generation of stresses for the THIN quadrilaterals
/// element (type 28, 48 is DIF 28).
/// </summary>
public class ShapeFunctionsEltype28 : ShapeFunctions
{
    private const double FRAC14 = 0.25;

    private readonly double[] xiarr;
    private readonly double[] etarr;

    /// <summary>
    /// Constructor for the instantiation of a new instance.
    /// </summary>
    public ShapeFunctionsEltype28()
    {
        /* Store the xy coordinates of the important points: */

        xiarr = new[] {-1.0, 0.0, 1.0, 1.0, 1.0, 0.0, -1.0, -1.0};
        etarr = new[] {-1.0, -1.0, -1.0, 0.0, 1.0, 1.0, 1.0, 0.0};
    }

    #region Overrides of ShapeFunctions

    public override int NumberOfUnitPoints => 8;

    public override double[] UnitPointsX => xiarr;

    public override double[] UnitPointsY => etarr;

    #endregion

    /// <summary>
    /// Returns shape function derivatives to perform corner stress calclations.
    /// </summary>
    /// <param name="xi"></param>
    /// <param name="et"></param>
    /// <returns></returns>
    public override List<IShapeFunctionData> Get(double xi, double et)
    {
        var sfdList = new List<IShapeFunctionData>(8);

        for (var i = 0; i < 8; i++)
        {
            double dxf, dyf, ff1;
            var nf = i + 1;
            switch (i)
            {
                case 0:
                case 2:
                case 4:
                case 6:
                {
                    // The corner function is 0.25 (1 + xi_i xi)(1 + eta_i eta)(xi_i xi + eta_i eta
                    // - 1). Example: for point 0 at (-1, -1), ff1 = 0.25 * 2 * 2 * 1 = 1.
                    dxf = xiarr[i] * (2.0 * (xiarr[i] * xi) + etarr[i] * et) * (FRAC14 * (1 + etarr[i] * et));
                    dyf = etarr[i] * (FRAC14 * (1.0 + xiarr[i] * xi)) * (2.0 * (etarr[i] * et) + xiarr[i] * xi);

                    ff1 = FRAC14 * (1.0 + xiarr[i] * xi) * (1 + etarr[i] * et) * (xiarr[i] * xi + etarr[i] * et - 1);

                    sfdList.Add(new ShapeFunctionData(nf, ff1, dxf, dyf));
                    break;
                }
                case 1:
                case 5:
                {
                    // These are the mid-side points on the edges eta = ±1, where xiarr is 0, so
                    // the function is quadratic in xi and linear in eta. At point 1, (0, -1), ff1
                    // = 2 * 0.5 = 1.
                    dxf = -xi * (1 + etarr[i] * et);
                    dyf = etarr[i] * (0.5 * (1.0 - xi * xi));
                    ff1 = (1 + etarr[i] * et) * (0.5 * (1.0 - xi * xi));
                    sfdList.Add(new ShapeFunctionData(nf, ff1, dxf, dyf));
                    break;
                }
                case 3:
                case 7:
                {
                    // These are the mid-side points on the edges xi = ±1, where etarr is 0, so the
                    // function is quadratic in eta and linear in xi.
                    dxf = xiarr[i] * ((1.0 - et * et) * 0.5);
                    dyf = -(1 + xiarr[i] * xi) * et;
                    ff1 = (1 + xiarr[i] * xi) * ((1.0 - et * et) * 0.5);
                    sfdList.Add(new ShapeFunctionData(nf, ff1, dxf, dyf));
                    break;
                }
            }
        }

        return sfdList;
    }
}
