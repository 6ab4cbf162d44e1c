/*
 * Contract for finding a root of a scalar function within tolerance eps.
 */
namespace Allegro.Mathlib;

using System;

public interface IRootFinder
{
    double FindRoot(Func<double, double> f, double x1, double x2, double eps);
}
