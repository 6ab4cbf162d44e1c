namespace MELVENIX.Sesam.Sif.FiniteElement.Helper;

/// <summary>
/// Shape functions used in the risser-algorithm.
/// </summary>
public static class ShapeFunctionsC1Beam
{
    /// <summary>
    /// Contribution of element shape function to axial strain.
    /// </summary>
    /// <param name="xi">Unit coordinate in [-1,1].</param>
    /// <returns>The value of axial strain contribution for given unit coordinate.</returns>
    public static double N1xxP2(double xi)
    {
        return xi * xi;
    }

    /// <summary>
    /// The second derivative of the shape function.
    /// </summary>
    /// <param name="xi">Unit coordinate in [-1,1].</param>
    /// <returns>The second derivative of the shape function evaluated in the given unit coordinate.</returns>
    public static double N1N2xx(double xi)
    {
        return xi * (3.0 * xi - 1.0);
    }

    /// <summary>
    /// Axial strain shape function.
    /// </summary>
    /// <param name="xi">Unit coordinate in [-1,1].</param>
    /// <returns>The value of the shape function evaluated in the given unit coordinate.</returns>
    public static double Na1(double xi)
    {
        // Na1 and Na2 sum to 1 for every xi.
        return (1.0 - xi) / 2.0;
    }

    /// <summary>
    /// Axial strain shape function.
    /// </summary>
    /// <param name="xi">Unit coordinate in [-1,1].</param>
    /// <returns>The value of the shape function evaluated in the given unit coordinate.</returns>
    public static double Na2(double xi)
    {
        return (1.0 + xi) / 2.0;
    }

    /// <summary>
    /// Beding and shear shape function.
    /// </summary>
    /// <param name="xi">Unit coordinate in [-1,1].</param>
    /// <returns>The value of the shape function evaluated in the given unit coordinate.</returns>
    public static double Nb1(double xi)
    {
        // Equals 1 at xi = -1 and 0 at xi = +1, with zero slope at both ends; Nb1 + Nb2 = 1.
        return 0.25 * Math.Pow(1.0 - xi, 2.0) * (2.0 + xi);
    }

    /// <summary>
    /// The first derivative of the beding and shear shape function.
    /// </summary>
    /// <param name="xi">Unit coordinate in [-1,1].</param>
    /// <returns>The value of the shape function derivative evaluated in the given unit coordinate.</returns>
    public static double BNb1(double xi)
    {
        return 0.75 * (xi * xi - 1);
    }

    /// <summary>
    /// Beding and shear shape function.
    /// </summary>
    /// <param name="xi">Unit coordinate in [-1,1].</param>
    /// <returns>The value of the shape function evaluated in the given unit coordinate.</returns>
    public static double Nb2(double xi)
    {
        return 0.25 * Math.Pow(1.0 + xi, 2.0) * (2.0 - xi);
    }

    /// <summary>
    /// The first derivative of the beding and shear shape function.
    /// </summary>
    /// <param name="xi">Unit coordinate in [-1,1].</param>
    /// <returns>The value of the shape function derivative evaluated in the given unit coordinate.</returns>
    public static double BNb2(double xi)
    {
        return 0.75 * (1 - xi * xi);
    }

    /// <summary>
    /// Beding and shear shape function.
    /// </summary>
    /// <param name="xi">Unit coordinate in [-1,1].</param>
    /// <returns>The value of the shape function evaluated in the given unit coordinate.</returns>
    public static double Nr1(double xi)
    {
        // Equals zero at both ends, with slope 0.5 at xi = -1; Nr2 is its counterpart at the other
        // end.
        return 0.125 * Math.Pow(1.0 - xi, 2.0) * (1.0 + xi);
    }

    /// <summary>
    /// Beding and shear shape function.
    /// </summary>
    /// <param name="xi">Unit coordinate in [-1,1].</param>
    /// <returns>The value of the shape function evaluated in the given unit coordinate.</returns>
    public static double Nr2(double xi)
    {
        return 0.125 * Math.Pow(1.0 + xi, 2.0) * (xi - 1.0);
    }

    /// <summary>
    /// The first derivative of the beding and shear shape function.
    /// </summary>
    /// <param name="xi">Unit coordinate in [-1,1].</param>
    /// <returns>The value of the shape function derivative evaluated in the given unit coordinate.</returns>
    public static double BNr1(double xi)
    {
        return 0.25 * ((3.0 * Math.Pow(xi, 2.0)) - (2.0 * xi) - 1.0);
    }

    /// <summary>
    /// The first derivative of the beding and shear shape function.
    /// </summary>
    /// <param name="xi">Unit coordinate in [-1,1].</param>
    /// <returns>The value of the shape function derivative evaluated in the given unit coordinate.</returns>
    public static double BNr2(double xi)
    {
        return 0.25 * ((3.0 * Math.Pow(xi, 2.0)) + (2.0 * xi) - 1.0);
    }
}
