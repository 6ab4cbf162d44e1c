/*
 * Contract for root finding that uses the derivative, supplied either as a separate function or
 * paired with the value in FDf.
 */
namespace Allegro.Mathlib;

using System;

/// <summary>
/// Holds a function value F and its derivative Df at one point.
/// </summary>
public struct FDf
{
    public FDf( double f, double df )
    {
        F = f;
        Df = df;
    }

    public double F;

    public double Df;
}

public interface IDiffRootFinder
{
    double FindRoot(Func<double, FDf> fDf, double x1, double x2, double eps);

    double FindRoot(Func<double, double> f, Func<double, double> df, double x1, double x2, double eps);
}
