namespace Allegro.Mathlib;

using Allegro.MathInterface;

/// <summary>
/// The solution convergence criterion determines if an equation solver has reached its desired
/// solution.
/// </summary>
public delegate SolutionStatus SolutionConvergenceCriterion( double[] x, double[] fvalues );

/// <summary>
/// The SolutionStatus determines if a solution is progressing, completed, or just discontinued.
/// </summary>
public enum SolutionStatus
{
    /// <summary>
    /// Progressing means iterate again; Completed and Aborted both end the iteration.
    /// </summary>
    Progressing,
    Completed,
    Aborted
}

/// <summary>
/// The equation set solver is a solver, that is, it can compute
/// the roots of an equation; in this case, however, the function
/// that we try to find the root of can be represented through a set
/// of equations which may be implicitly defined.
/// The solver solves the set using Newton's method, implying that
/// a starting vector x0 is used to kick off the computation, and
/// subsequently a jacobi matrix is computed as a matrix of derivatives.
///
/// The burden of computing the derivatives on the system level stays
/// with the system level.  This allows for easy analysis of the derivatives
/// at the system level, too.
/// </summary>
public interface IEquationSetSolver
{
    /// <summary>
    /// Indicates what the absolute tolerance is for the FindRoot routines.
    /// </summary>
    double ToleranceF
    {
        get; set;
    }

    /// <summary>
    /// Indicates that absolute tolerance in X that we require.
    /// </summary>
    double ToleranceX
    {
        get; set;
    }

    /// <summary>
    /// Tolerances specified on a per-equation basis in the vector. If this value
    /// is non-null, it supercedes the ToleranceF setting.
    /// </summary>
    double[] FTolerances
    {
        get; set;
    }

    /// <summary>
    /// Tolerances specified on a per-unknown basis in the vector. If this value
    /// is non-null, it supercedes the ToleranceX setting.
    /// </summary>
    double[] XTolerances
    {
        get; set;
    }

    /// <summary>
    /// Get the convergence criterion for judging if a solution has been found or not.
    /// </summary>
    SolutionConvergenceCriterion
    ConvergenceCriterion
    {
        get; set;
    }

    /// <summary>
    /// Find the root of an equation set.
    /// </summary>
    /// <param name="f">the mapping function that projects a list of independant variables onto
    /// another set of equations.</param>
    /// <param name="x0">the initial estimate for the solution of the unknowns.</param>
    /// <param name="steps">the steps to take when computing the derivative.</param>
    /// <param name="root">after FindRoot is called, it contains the root of the system.</param>
    /// <returns>true if the root is found, false otherwise.</returns>
    bool FindRoot(VectorMap f, double[] x0, double[] steps, ref double[] root);

    /// <summary>
    /// Find the root of an equation set.
    /// </summary>
    /// <param name="f">the mapping function that projects a list of independant variables onto
    /// another set of equations.</param>
    /// <param name="jacobi">the jacobian matrix of the mapping function f, it consists of n rows
    /// and n columns, were n is the number of equations being solved for and hence the number
    /// of unknown variables. The value jacobi[i, j] is the partial derivative
    /// of the ith component of f with respect to the jth component
    /// of x.</param>
    /// <param name="x0">the initial estimate for the solution of the unknowns.</param>
    /// <param name="root">after FindRoot is called, it contains the root of the system.</param>
    /// <returns>true if the root is found, false otherwise.</returns>
    bool FindRoot(VectorMap f, VectorMatrixMap jacobi, double[] x0, ref double[] root);
}

/// <summary>
/// Progress callback run once per iteration, with errors measured in f and x.
/// </summary>
public delegate void EquationSolverCallback( IEquationSetSolver solver,
    int iterationNumber, double[] root, double[] fval,
    double fError, double xError );
