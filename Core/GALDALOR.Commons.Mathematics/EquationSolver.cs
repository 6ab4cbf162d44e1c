using System;
using Allegro.Mathlib;
using Allegro.MathInterface;
using System.Collections.Generic;
using System.Linq;

namespace GALDALOR.Commons.Mathematics
{
    /// <summary>
    /// A class that keeps track of root brackets (bounds which are supposed to
    /// contain a zero-crossing).
    /// </summary>
    public class RootBracket
    {
        /// <summary>
        /// Point immediately before a zero crossing. 
        /// </summary>
        public double LowX;
        /// <summary>
        /// The function value for LowX.
        /// </summary>
        public double FLow;

        /// <summary>
        /// Point immediately after a zero crossing.
        /// </summary>
        public double HighX;
        /// <summary>
        /// The function value for HighX.
        /// </summary>
        public double FHigh;
    }

    /// <summary>
    /// Class with single variable root finding methods.
    /// </summary>
    public partial class EquationSolver
    {
        /// <summary>
        /// Never assigned here, so NumberOfIterations stays 0 unless another part of the class sets
        /// it.
        /// </summary>
        private int              _NumIterations;
        /// <summary>
        /// Starts at 0 and is shared by ToleranceF and the default step count in BracketRoots and
        /// FindNearestBracket, which divide by it.
        /// </summary>
        private double           _Tolerance;
        private double[]         _Tolerances;

        /// <summary>
        /// Construct an EquationSolver.
        /// </summary>
        /// <param name="callback">A callback that is called from the solver, if an error occurs.</param>
        public EquationSolver(EquationSolverNotification callback)
        {
            ErrorCallbackMethod = callback;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public EquationSolver()
        {
        }

        /// <summary>
        /// Number of steps in the bracketing step used by the nonlinear equation solver. If this
        /// is not set explicitly, then it is computed to get a root detection that is at least as fine
        /// as the root tolerance used to search for the zero crossing in the range [a,b]. 
        /// </summary>
        /// <remarks>
        /// If this is not set explicitly, then it is computed as
        /// 1+(b-a)/eps / 50.
        /// </remarks>
        public int NumberOfBracketingSteps { get; set; }

        #region Root finding methods.
        /// <summary>
        /// Finds a root of a function starting from x0 within a given domain specified
        /// as [a,b] with a specified interval size h for the divided difference
        /// estimate of the function defined by the delegate f and a tolerance eps 
        /// that adjusts the precision of the result.
        /// </summary>
        /// <param name="f">A function of a variable returning a real value.</param>
        /// <param name="a">Root finding lower bound.</param>
        /// <param name="b">Root finding upper bound.</param>
        /// <param name="h">Delta x used in estimating derivatives using divided differences. This should
        /// not be a too small or large value. If you don't have a view of what this should be you may try using
        /// something like 1.0e-3.</param>
        /// <param name="eps">Root tolerance.</param>
        /// <returns>Returns a root of the function f.</returns>
        public double FindRoot(Func<double, double> f, double a, double b, double h, double eps)
        {
            // The start guess is the midpoint, for example a = 2 and b = 6 give x0 = 4.
            double x0 = a + (b - a) / 2;
            double root;
            TryFindRoot(f, x0, a, b, h, eps, out root);
            return root;
        }
        /// <summary>
        /// Finds a root of a function starting from x0 within a given domain specified
        /// as [a,b] with a specified interval size h for the divided difference
        /// estimate of the function defined by the delegate f and a tolerance eps 
        /// that adjusts the precision of the result.
        /// </summary>
        /// <param name="f">A function of a variable returning a real value.</param>
        /// <param name="x0">Initial value of untested root.</param>
        /// <param name="a">Root finding lower bound.</param>
        /// <param name="b">Root finding upper bound.</param>
        /// <param name="h">Delta x used in estimating derivatives using divided differences. This should
        /// not be a too small or large value. If you don't have a view of what this should be you may try using
        /// something like 1.0e-3.</param>
        /// <param name="eps">Root tolerance.</param>
        /// <returns>Returns a root of the function f or NaN of no root can be found.</returns>
        public double FindRoot(Func<double, double> f, double x0, double a, double b, double h, double eps)
        {
            double root;
            TryFindRoot(f, x0, a, b, h, eps, out root);
            return root;
        }
        /// <summary>
        /// Finds a root of a function starting from x0 within a given domain specified
        /// as [a,b] with a specified interval size h for the divided difference
        /// estimate of the function defined by the delegate f and a tolerance eps 
        /// that adjusts the precision of the result.
        /// </summary>
        /// <param name="f">A function of a variable returning a real value.</param>
        /// <param name="x0">Initial value of untested root.</param>
        /// <param name="a">Root finding lower bound.</param>
        /// <param name="b">Root finding upper bound.</param>
        /// <param name="h">Delta x used in estimating derivatives using divided differences. This should
        /// not be a too small or large value. If you don't have a view of what this should be you may try using
        /// something like 1.0e-3.</param>
        /// <param name="eps">Root tolerance.</param>
        /// <param name="root">Root that can be found using the specified starting values of a, b and x0.</param>
        /// <returns>Returns false if no root can be found, otherwise true.</returns>
        public bool TryFindRoot(Func<double, double> f, double x0, double a, double b, double h, double eps, out double root)
        {
            // Swapping the bounds means later code can assume a <= b.
            if (a > b)
            {
                double t = a;
                a = b;
                b = t;
            }

            // First sweep the interval for possible roots before we try a "time-boxed" root solver.

            var bracket = FindNearestBracket(f, a, b, x0);

            // With no sign change found anywhere in [a,b], the solver is never started and root is
            // NaN.
            if (bracket == null)
            {
                root = double.NaN;
                return false;
            }

            // Update bounds towards better start values.
            a = bracket.LowX;
            b = bracket.HighX;

            // By default we set the absolute x tolerance to the relative root tolerance.
            double[] _Tolerances = new double[] { eps };

            // The derivative comes from divided differences with step h, so h sets the accuracy of
            // the Newton step.
            var j = new FDJacobian(f, h);
            var q = new HybridNonlinearEquationsSolver(j);
            q.SetTolerancesX(_Tolerances);
            q.SetMaxIterations(16);
            // The solver starts at the bracket's lower end, not at x0; x0 only picks which bracket
            // is used.
            var x = new double[] { a };
            var ri = q.ComputeZero(x);
            if (ri == 0)
            {
                root = x[0];
            }
            else
            {
                // Each failure halves h and starts over with the narrowed bracket, until h is
                // too small to change a.
                if (a + h / 2 == a)
                {
                    root = double.NaN;
                    return false;
                }
                return TryFindRoot(f, x0, a, b, h / 2, eps, out root);
            }
            return true;
        }

        /// <summary>
        /// Finds a root of a function starting from x0 within a given domain specified
        /// as [a,b] with a specified interval size h for the divided difference
        /// estimate of the function defined by the delegate f and a tolerance eps 
        /// that adjusts the precision of the result.
        /// </summary>
        /// <param name="fDf">A function of a variable returning a real value.</param>
        /// <param name="a">Root finding lower bound.</param>
        /// <param name="b">Root finding upper bound.</param>
        /// <param name="h">Delta x used in estimating derivatives using divided differences. This should
        /// not be a too small or large value. If you don't have a view of what this should be you may try using
        /// something like 1.0e-3.</param>
        /// <param name="eps">Root tolerance.</param>
        /// <returns>The root, or NaN if no root can be found.</returns>
        public double FindRoot(Func<double, FunctionAndDerivativeValues> fDf, double a, double b, double h, double eps)
        {
            double x0 = a + (b - a) / 2;
            return FindRoot(fDf, x0, a, b, h, eps);
        }
        /// <summary>
        /// Finds a root of a function starting from x0 within a given domain specified
        /// as [a,b] with a specified interval size h for the divided difference
        /// estimate of the function defined by the delegate f and a tolerance eps 
        /// that adjusts the precision of the result.
        /// </summary>
        /// <param name="fDf">A function of a variable returning a real value.</param>
        /// <param name="x0">The initial start value for the root.</param>
        /// <param name="a">Root finding lower bound.</param>
        /// <param name="b">Root finding upper bound.</param>
        /// <param name="h">Delta x used in estimating derivatives using divided differences. This should
        /// not be a too small or large value. If you don't have a view of what this should be you may try using
        /// something like 1.0e-3.</param>
        /// <param name="eps">Root tolerance.</param>
        /// <returns>The root.</returns>
        public double FindRoot(Func<double, FunctionAndDerivativeValues> fDf, double x0, double a, double b, double h, double eps)
        {
            if (a > b)
            {
                double t = a;
                a = b;
                b = t;
            }

            // First sweep the interval for possible roots before we try a "time-boxed" root solver.

            var bracket = FindNearestBracket(x => fDf(x).F, a, b, x0);

            // NaN tells the caller there was no bracket, since this overload has no bool result.
            if (bracket == null)
                return double.NaN;

            // Update bounds towards better start values.
            a = bracket.LowX;
            b = bracket.HighX;

            // By default we set the absolute x tolerance to the relative root tolerance.

            _Tolerances = new double[] { eps };

            FunctionAndDerivativeValuesDelegate f = (double x) =>
            {
                // fDf is called twice for each point, once for the value and once for the
                // derivative.
                return new FDf(fDf(x).F, fDf(x).Df);
            };
            var apf = new AnalyticalPrimitiveFunctionDfImpl(f);
            var q = new HybridNonlinearEquationsSolver(apf);

            q.SetTolerancesX(_Tolerances);
            q.SetMaxIterations(16); // Note: Numerical Recipes uses max 50 iterations.

            var x = new double[] { a };
            var ri = q.ComputeZero(x);
            if (ri != 0) // computing the interval root is required.
            {
                // The retry goes through the midpoint overload, so the original x0 is dropped and
                // the new start is the bracket midpoint.
                if (a + h / 2 == a)
                    return double.NaN;
                return FindRoot(fDf, a, b, h / 2, eps);
            }
            return x[0];
        }

        /// <summary>
        /// Given a function f and a distance increment h, this function steps along a specified range and returns all the
        /// distinct zero crossings that can be found as an array. All zero crossings are determined with a resolution of
        /// eps. Key parameters: a the lower bound of the root search domain; b the upper bound of the root search domain;
        /// h is the distance increment used to step across the range [a,b] in order to detect roots; eps is the root
        /// resolution. A root finding step is continued until the function value at the root is detected to be
        /// small enough for the root to be accepted.
        /// </summary>
        /// <param name="f">A function of a single variable returning a real value.</param>
        /// <param name="a">Lower range.</param>
        /// <param name="b">Upper range.</param>
        /// <param name="h">Root find increment.</param>
        /// <param name="eps">Root resolution.</param>
        /// <returns>Any roots found.</returns>
        public double[] FindRoots(Func<double, double> f, double a, double b, double h, double eps)
        {
            // h only matters for the derivative step inside FindRoot; the sweep uses its own step
            // count.
            if (h <= 0)
                throw new ArgumentException("The root increment h must be non-zero positive.", nameof(h));

            var roots = new List<double>();

            var brackets = BracketRoots(f, a, b);
            foreach (var bracket in brackets)
            {
                // Each root is searched inside its own bracket, so roots from different brackets
                // stay apart.
                roots.Add(FindRoot(f, bracket.LowX, bracket.HighX, h, eps));
            }

            return roots.ToArray();
        }
        #endregion

        /// <summary>
        /// Searches for all roots within the range [a,b], starting with and
        /// enumerating limited sweeps increasing by factor of 2 for each sweep.
        /// </summary>
        /// <param name="f">A function of a single variable returning a real value.</param>
        /// <param name="a">Lower range.</param>
        /// <param name="b">Upper range.</param>
        /// <returns>An enumeration of root brackets.</returns>
        public IEnumerable<RootBracket> BracketRoots(Func<double, double> f, double a, double b)
        {
            double bracketSize = b - a;
            // The start count is 1 + (b-a)/_Tolerance/50; for b-a = 1 and tolerance 1e-4 that is
            // 201 steps. With _Tolerance at its default 0 the count starts at 1.
            double numberOfSteps = _Tolerance > 0 ? 1 + (b - a) / _Tolerance / 50.0 : 1; // Tolerances less than 1e-14 should be rare.

            int counter = 0;
            List<RootBracket> bracketsPrevious = null;
            while (true)
            {
                var brackets = GetBrackets(f, a, b, numberOfSteps).ToList();

                if (bracketsPrevious != null)
                {
                    foreach (RootBracket bp in bracketsPrevious)
                    {
                        bool rootNotFound = true;
                        foreach (RootBracket b2 in brackets)
                        {
                            // An older bracket counts as covered if a new one contains it or holds
                            // its upper end.
                            if (b2.LowX <= bp.LowX && bp.HighX <= b2.HighX || b2.LowX <= bp.HighX && bp.HighX <= b2.HighX)
                            {
                                rootNotFound = false;
                                break;
                            }
                        }
                        if (rootNotFound)
                        {
                            // An older bracket only comes back when the finer sweep has no bracket
                            // over it, which is how sign changes seen only on a coarse grid are
                            // kept.
                            yield return bp;
                        }
                    }
                }

                bracketsPrevious = brackets;
                ++counter;

                // We refine the sweep 10 times before returning the remaining brackets.
                if (0 < counter && counter < 10)
                {
                    bracketSize /= 2.0;
                    numberOfSteps *= 2;
                    continue;
                }

                // After the last sweep all of its brackets are returned, so a root may be returned
                // both here and from an earlier pass.
                foreach (RootBracket bp in bracketsPrevious)
                {
                    yield return bp;
                }

                break;
                // Note that this can the algorithm can miss roots.
            }
        }

        /// <summary>
        /// Find the bracket closest to an x.
        /// </summary>
        /// <param name="f">A function of a single variable returning a real value.</param>
        /// <param name="a">Lower range.</param>
        /// <param name="b">Upper range.</param>
        /// <param name="x">The value the returned bracket should be closest to.</param>
        /// <returns>The closest root bracket to a value x.</returns>
        public RootBracket FindNearestBracket(Func<double, double> f, double a, double b, double x)
        {
            double bracketSize = b - a;
            // An explicit NumberOfBracketingSteps wins; otherwise the count comes from the same
            // tolerance rule as in BracketRoots.
            double numberOfSteps = NumberOfBracketingSteps > 0 ? NumberOfBracketingSteps : (_Tolerance > 0 ? 1 + (b - a) / _Tolerance / 50.0 : 1); // Tolerances less than 1e-14 should be rare.

            List<RootBracket> brackets = null;

            int counter = 0;
            while (true)
            {
                brackets = GetBrackets(f, a, b, numberOfSteps).ToList();
                ++counter;

                if (brackets.Count > 0)
                    break;
                // Refinement stops once the count reaches 1000, so a start count of 100 is doubled
                // to 1600 at most before giving up.
                if (numberOfSteps < 1000)
                {
                    bracketSize /= 2.0;
                    numberOfSteps *= 2;
                    continue;
                }
                break;
            }
            if (null == brackets || brackets.Count == 0)
                return null;

            // Distance is taken to the nearer end of each bracket; on a tie MinBy keeps the first
            // bracket, the one with lower x.
            return brackets.MinBy(bracket => { var d = System.Math.Min(System.Math.Abs(bracket.LowX - x), System.Math.Abs(bracket.HighX - x)); return d; });
        }

        /// <summary>
        /// Find all the brackets for a given function f for all roots within [a,b].
        /// </summary>
        /// <param name="f">A function of a single variable returning a real value.</param>
        /// <param name="a">Lower range.</param>
        /// <param name="b">Upper range.</param>
        /// <param name="x">Number of bracketing steps.</param>
        /// <returns> An enumeration of root brackets.</returns>
        public IEnumerable<RootBracket> GetBrackets(Func<double, double> f, double a, double b, double x)
        {
            double h = b - a;
            List<RootBracket> brackets = new List<RootBracket>();
            // An empty or reversed range gives no brackets rather than an error.
            if (h <= 0)
                return brackets;

            var bracket = new RootBracket();
            bracket.LowX = a;
            bracket.FLow = f(a);
            // The loop runs floor(x) times, so a count that is not whole leaves the top end of
            // [a,b] unchecked.
            for (int i = 1; i <= x; ++i)
            {
                bracket.HighX = a + i * h / x;
                bracket.FHigh = f(bracket.HighX);
                // A zero at either end counts as a crossing, so an exact root on a grid point is
                // reported by both brackets next to it.
                if ((bracket.FHigh >= 0 && bracket.FLow <= 0) || (bracket.FHigh <= 0 && bracket.FLow >= 0))
                {
                    // A copy is stored because the working bracket is reused and moved along.
                    brackets.Add(new RootBracket() { FLow = bracket.FLow, FHigh = bracket.FHigh, LowX = bracket.LowX, HighX = bracket.HighX });
                }
                bracket.LowX = bracket.HighX;
                bracket.FLow = bracket.FHigh;
            }
            return brackets;
        }

        /// <summary>
        /// Solve the non-linear system of equations defined by the function f using a Newton method
        /// and starting from x0, and where steps contain sensible step-values
        /// for each dimension x_i and xTolerances contains the result tolerance for
        /// each dimension and fTolerances the residual tolerance for each dimension.
        /// The root is returned in x. If the function returns false, root may contain
        /// a numerically valid result, but it is likely that it is inaccurate.
        /// </summary>
        /// <param name="f">A vector function f returning a double[] f that we seek
        /// a root R of, i.e. a vector R such that f(R) equals 0.</param>
        /// <param name="x0">A start point for the Newton root solver.</param>
        /// <param name="steps">Steps to take in each dimension of the vector </param>
        /// <param name="xTolerances">Tolerances to use in vector </param>
        /// <param name="fTolerances">Tolerances to use for</param>
        /// <param name="root">Root containing a point x that is considered a root of f.</param>
        /// <returns>True if convergence, otherwise false.</returns>
        public bool Solve(VectorFunc f, double[] x0, double[] steps, double[] xTolerances, double[] fTolerances, out double[] root)
        {
            var c = new HybridNonlinearEquationsSolver(new NewtonJacobian(f, steps));
            c.SetTolerancesX(xTolerances);
            c.SetTolerancesF(fTolerances);
            c.SetMaxIterations(150);
            // root points to the caller's x0 array, so the solver writes the answer into x0 too.
            root = x0;

            int retVal = c.ComputeZero(root, (xx, fx, f_error, x_error) =>
            {
                // Errors are only reported when a callback was given at construction.
                if (ErrorCallbackMethod != null)
                {
                    ErrorCallbackMethod(xx, fx, f_error, x_error);
                }
            });
            return (retVal == 0);
        }

        /// <summary>
        /// Returns the number of iterations that the Numerical recipes Newton solver made. However, this is not to
        /// be mistaken with the number of function evaluations made, which probably was dNumberOfIterations ^ Dimension(f)
        /// if there are multiple values. This is due to the current lack of an optimized Jacobian calculation.
        /// </summary>
        public int NumberOfIterations { get { return _NumIterations; } }

        /// <summary>
        /// Gets/Sets the f-value resolution to use when detecting roots.
        /// If this value is "0" then there is no f-value tests for convergence.
        /// Default for the tolerance is the floating point type machine resolution.
        /// </summary>
        public double ToleranceF
        {
            get
            {
                return _Tolerance;
            }
            set
            {
                _Tolerance = value;
            }
        }

        /// <summary>
        /// Gets/Sets the f-value resolution to use for each subfunction when detecting roots.
        /// If this value is "0" then there is no f-value test for convergence.
        /// Default for the tolerance is the floating point type machine resolution.
        /// These tolerances can be used when using a multi-dimensional (vector) Newton solver.
        /// </summary>
        public double[] TolerancesF
        {
            get
            {
                return _Tolerances;
            }
            set
            {
                _Tolerances = value;
            }
        }
    }
}
