namespace MELVENIX.Sesam.Sif.FiniteElement.Helper;

/// <summary>
/// Contains the shape function evaluated in an unit point. Returned by different class implementation of <see cref="ShapeFunctions"/>.
/// </summary>
public class ShapeFunctionData : IShapeFunctionData
{
    /// <summary>
    /// Constructor to create a new instance. For element type 92 and 94.
    /// </summary>
    /// <param name="nf">The node number of this shape function (1-based).</param>
    /// <param name="ff">Shape function evaluated in a given unit point [xi_x,xi_y].</param>
    /// <param name="dxf">First derivative with respect to xi_x evaluated in a given unit point [xi_x,xi_y].</param>
    /// <param name="dyf">First derivative with respect to xi_y evaluated in a given unit point [xi_x,xi_y].</param>
    public ShapeFunctionData(int nf, double ff, double dxf, double dyf)
    {
        // This overload has no linear stress value, so f_lin is left at 0.
        n = nf;
        f = ff;
        f_lin = 0;
        dx = dxf;
        dy = dyf;
    }

    /// <summary>
    /// Constructor to create a new instance. For element type 26, 44, 46 and 96.
    /// </summary>
    /// <param name="nf">The node number of this shape function (1-based).</param>
    /// <param name="ff">Shape function evaluated in a given unit point [xi_x,xi_y] (linear strain).</param>
    /// <param name="ff_lin">Shape function evaluated in a given unit point [xi_x,xi_y] (linear stress).</param>
    /// <param name="dxf">First derivative with respect to xi_x evaluated in a given unit point [xi_x,xi_y].</param>
    /// <param name="dyf">First derivative with respect to xi_y evaluated in a given unit point [xi_x,xi_y].</param>
    public ShapeFunctionData(int nf, double ff, double ff_lin, double dxf, double dyf)
    {
        n = nf;
        f = ff;
        f_lin = ff_lin;
        dx = dxf;
        dy = dyf;
    }

    /// <summary>
    /// The node number of this shape function (1-based).
    /// </summary>
    public int n { get; }

    /// <summary>
    /// Shape function evaluated in a given unit point [xi_x,xi_y].
    /// </summary>
    public double f { get; }

    /// <summary>
    /// Shape function evaluated in a given unit point [xi_x,xi_y] (linear stress).
    /// </summary>
    public double f_lin { get; }

    /// <summary>
    ///  First derivative with respect to xi_x evaluated in a given unit point [xi_x,xi_y].
    /// </summary>
    public double dx { get; }

    /// <summary>
    ///  First derivative with respect to xi_y evaluated in a given unit point [xi_x,xi_y].
    /// </summary>
    public double dy { get; }
}
