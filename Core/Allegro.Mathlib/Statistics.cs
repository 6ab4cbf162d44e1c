namespace Allegro.Mathlib;

using MathNet.Numerics;

/// <summary>
/// Error function and its inverse, as the distributions use them.
/// </summary>
public static class Statistics
{
    public static double Erf( double x )
    {
        return SpecialFunctions.Erf( x );
    }

    public static double InvErf( double z )
    {
        return SpecialFunctions.ErfInv( z );
    }
}
