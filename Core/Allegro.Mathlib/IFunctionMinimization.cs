/*
 * Contracts for minimization: scalar functions with or without a derivative function, and vector
 * functions using an IDifferentiation. The scalar forms return a double and pass a location out
 * through xmin.
 */
namespace Allegro.Mathlib;

using Allegro.MathInterface;

public interface IFunctionMinimization
{
    double Tolerance
    {
        get; set;
    }

    double FindMinimum( Function f, double a, double b, double x0, out double xmin );
}

public interface IFunctionMinimizationWithDifferentiation
{
    double Tolerance
    {
        get; set;
    }

    double FindMinimum( Function f, Function df, double a, double b, double x0, out double xmin );
}

public interface IVectorFunctionOptimizationWithDifferentiation
{
    double FindMinimum( VectorFunction f, IDifferentiation diff, double[] position );
}
