namespace MELVENIX.Sesam.Sif.FiniteElement.Helper;

/// <summary>
///  From IFEM 
///  column 0 for Gauss points, column 1 for right node stress and 2 for left stress (IFEM Nb(3,nen)*v_el)
///  calculates the internal force resultants (axial force, shear force, torsional and bending moments) at
///  the three points of the beam element (-1, 0, +1).
/// </summary>
public static class ShapeFunctionsIFEMBeamOrder0
{
    /// <summary>
    /// The values vanish at xi = ±1 because of the factor (1 - xi^2), and they scale linearly with
    /// the element length Le.
    /// </summary>
    public static double N1(double xi, double Le)
    {
        return PreCoeff(xi, Le) * (2 * xi - 3);
    }

    public static double Nr(double xi, double Le)
    {
        return PreCoeff(xi, Le) * (-4 * xi);
    }

    public static double N2(double xi, double Le)
    {
        return PreCoeff(xi, Le) * (2 * xi + 3);
    }

    private static double PreCoeff(double xi, double Le)
    {
        // At xi = 0 this gives Le/24; for example, Le = 2.4 gives 0.1.
        return (1 - Math.Pow(xi, 2)) * (Le / 24);
    }

    private static double L11(double xi)
    {
        return 0.5 * (1 - xi);
    }

    private static double L21(double xi)
    {
        return 0.5 * (1 + xi);
    }

    private static double L12(double xi)
    {
        return 0.5 * xi * (xi - 1);
    }

    private static double Lr2(double xi)
    {
        return 1 - Math.Pow(xi, 2);
    }
    
    private static double L22(double xi)
    {
        return 0.5 * xi * (xi + 1);
    }

}
