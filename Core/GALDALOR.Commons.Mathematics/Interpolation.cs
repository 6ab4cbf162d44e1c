using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.CompilerServices;
using Allegro.Mathlib;
using System.Linq;

namespace GALDALOR.Commons.Mathematics
{
    /// <summary>
    /// Interpolation method enumeration.
    /// </summary>
    public enum InterpolationMethod : int
    {
        /// <summary>
        /// Linear interpolation method.
        /// </summary>
        Linear = 0,
        /// <summary>
        /// Polynomial interpolation method.
        /// </summary>
        Polynomial = 1,
        /// <summary>
        /// Cubic interpolation method.
        /// </summary>
        Cubic = 2,
        /// <summary>
        /// Bicubic spline interpolation method.
        /// </summary>
        BicubicSpline = 3,
        /// <summary>
        /// Cubic spline interpolation method.
        /// </summary>
        CubicSpline = 4
    }

    /// <summary>
    /// A point on the format {double x, double y}.
    /// </summary>
    public struct Point
    {
        /// <summary>
        /// Construct a point based on x and y.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
        /// <summary>
        /// "X" value component of a "Point".
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// "Y" value component of a "Point".
        /// </summary>
        public double Y { get; set; }
    }

    /// <summary>
    /// An Interpolation class. The class takes arrays of x and y values and sets up the 
    /// linear interpolation or cubic spline interpolation. The class can be used for calculating a
    /// number of different things, like max, min, integrals, and splines as
    /// simple lines in the plane on arrays of points, i.e. Points[][] = {x,y},
    /// which means any array containing points of x and y. An interpolation is
    /// a function of a single variable on the form y = y(x). 
    /// </summary>
    public class Interpolation
    {
        // Only one solver can be in use at any one time f.i but in a multi-
        // threaded scenario each thread needs its own clone of the prototypical
        // solver and hence share static compiled code for performance but not
        // logically referred to objects. (There is no need for a thread safe
        // solver except you may share the prototypical instance, or clone it outside
        // the scope of a thread possibly leading to corruption in existing references.)
        private Spline _spline;
        private InterpolationMethod _method;
        private FunctionOptimization _functionOptimizer;

        private double[] _xValues = null;

        private double[] _yValues = null;

        private int _tabCount;

        /// <summary>
        /// Gets or sets the interpolation method.
        /// </summary>
        /// <value>The interpolation method.</value>
        public InterpolationMethod Method
        {
            get
            {
                return _method;
            }
            set
            {
                _method = value;
            }
        }

        /// <summary>
        /// Initialize an Interpolation based on a set of points.
        /// </summary>
        /// <param name="xValues">Delimited OrdinateValues in increasing variable domain order.</param>
        /// <param name="yValues">Delimited increasing OrdinateValues in the function that defines the interpolation p, i.e. p(x)=(xValues, yValues).</param>
        /// <param name="method">An interpolation method.</param>
        /// <remarks>This constructor doesn't sort the vector in x. It is up to the caller to provide a proper order in [x[0],x[1],...x[n-1]].</remarks>
        public Interpolation(IEnumerable<double> xValues, IEnumerable<double> yValues, InterpolationMethod method)
        {
            _Initialize(xValues.ToArray(), yValues.ToArray(), false, method);
        }
        /// <summary>
        /// Initialize an Interpolation based on a set of points.
        /// </summary>
        /// <param name="xValues">Delimited OrdinateValues in increasing variable domain order.</param>
        /// <param name="yValues">Delimited increasing OrdinateValues in the function that defines the interpolation p, i.e. p(x)=(xValues, yValues).</param>
        /// <param name="validateOrdering">Indicate whether to sort the point vector in (x,y) in increasing x before the interpolation takes place.</param>
        /// <param name="method">An interpolation method.</param>
        public Interpolation(IEnumerable<double> xValues, IEnumerable<double> yValues, bool validateOrdering = true, InterpolationMethod method = InterpolationMethod.CubicSpline)
        {
            _Initialize(xValues.ToArray(), yValues.ToArray(), validateOrdering, method);
        }

        /// <summary>
        /// Initialize an Interpolation based on an array of points.
        /// </summary>
        public Interpolation(List<Point> points)
        {
            var xPoints = points.Select(p => p.X).ToArray();
            var yPoints = points.Select(p => p.Y).ToArray();

            _Initialize(xPoints, yPoints, false, InterpolationMethod.CubicSpline);
        }
        /// <summary>
        /// Initialize an Interpolation based on a set of points.
        /// </summary>
        public Interpolation(IEnumerable<Point> points, bool validateOrdering = true, InterpolationMethod method = InterpolationMethod.CubicSpline)
        {
            var xValues = points.Select(p => p.X).ToArray();
            var yValues = points.Select(p => p.Y).ToArray();

            _Initialize(xValues, yValues, validateOrdering, method);
        }
        /// <summary>
        /// Initialize an Interpolation based on a set of points.
        /// </summary>
        public Interpolation(List<Point> points, bool validateOrdering, InterpolationMethod method = InterpolationMethod.CubicSpline)
        {
            var xValues = points.Select(p => p.X).ToArray();
            var yValues = points.Select(p => p.Y).ToArray();

            if (validateOrdering)
            {
                // Sort x-values in increasing order - assuming a function y=f(x). 
                var sortedPoints = (from p in points select new Point(p.X, p.Y)).OrderBy(p => p.X);
                xValues = (from p in sortedPoints select p.X).ToArray();
                yValues = (from p in sortedPoints select p.Y).ToArray();
            }

            _Initialize(xValues, yValues, validateOrdering, method);
        }

        /// <summary>
        /// Creates an Interpolation from a collection of values that can be converted
        /// to a collection of points.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="values">IEnumerable of a type for which the xValueSelector and yValueSelector functions
        /// provide x and y values respectively. The x values do not need to be sorted. This will be
        /// done in the Interpolation class constructor.</param>
        /// <param name="xValueSelector">A function that returns an "x" value for an instance of T.</param>
        /// <param name="yValueSelector">A function that returns an "y" value for an instance of T.</param>
        /// <param name="method">An interpolation method.</param>
        /// <param name="validateOrdering">Initial validation and ordering of x-y values.</param>
        /// <returns>An Interpolation.</returns>
        public static Interpolation Create<T>(IEnumerable<T> values, System.Func<T, double> xValueSelector, System.Func<T, double> yValueSelector, InterpolationMethod method, bool validateOrdering = true)
        {
            var xSorted = new List<double>();
            var ySorted = new List<double>();

            var finalPoints = values.Select(value => new Point(xValueSelector(value), yValueSelector(value))).ToArray();
            var ordered = finalPoints.OrderBy(p => p.X);

            ordered.ToList().ForEach(p => { xSorted.Add(p.X); ySorted.Add(p.Y); });

            return new Interpolation(xSorted, ySorted, validateOrdering, method);
        }

        private void _Initialize(double[] xValues, double[] yValues, bool validateOrdering, InterpolationMethod m)
        {
            // Copies are taken so later changes to the caller's arrays do not reach the spline.
            _xValues = xValues.ToArray();
            _yValues = yValues.ToArray();
            _method = m;

            if (validateOrdering)
            {
                // Sort x-values to get global min in positive or negative direction
                // - assuming a lower frequency function.
                var points = new List<Point>();
                points.AddRange(_xValues.Zip(_yValues, (x, y) => new Point(x, y)));

                // This makes sure that we don't have any equal x-values that 
                // would cause a divide-by-zero in the interpolation.
                _xValues = points.Distinct().OrderBy(p => p.X).Select(p => p.X).ToArray();
                _yValues = points.Distinct().OrderBy(p => p.X).Select(p => p.Y).ToArray();
            }
            _tabCount = _xValues.Length;
            // The spline is built only once, here, so a later change to Method still uses the same
            // tabulated data.
            _spline = new Spline(_xValues, _yValues);

            NumberOfRootBrackets = 0;
        }

        /// <summary>
        /// The value at position x.
        /// </summary>
        /// <param name="x">The x value to interpolate at.</param>
        /// <returns>The y value corresponding to the input x value.</returns>
        public double GetValueAt(double x)
        {
            switch (_method)
            {
                case InterpolationMethod.Linear:
                    {
                        double dDerivative;
                        return _spline.Linear(x, out dDerivative);
                    }
                case InterpolationMethod.Polynomial:
                    {
                        double dDerivative;
                        // The first x value cast to int goes in as the first argument; a
                        // fractional x is cut to a whole number.
                        double dValue = _spline.Interpolate((int)_xValues[0], _tabCount, _xValues, _yValues, x, out dDerivative);
                        return dValue;
                    }
                case InterpolationMethod.Cubic:
                    {
                        double dValue = -1;
                        if (_xValues.Length != 4 || _yValues.Length != 4)
                            throw new System.ArgumentException("Cubic interpolation requires exactly 4 x and 4 y values.");
                        // i starts at -2 so that i + 2 and i + 3 index the adjacent pairs (0,1),
                        // (1,2) and (2,3).
                        for (int i = -2; i < _xValues.Length - 3; i++)
                        {
                            // x within 1.5e-16 of a node gives the tabulated y directly.
                            if (_xValues[i + 2] + 1.5e-16 >= x && _xValues[i + 2] - 1.5e-16 <= x)
                            {
                                return _yValues[i + 2];
                            }
                            if (x >= _xValues[i + 2] && x <= _xValues[i + 3])
                            {
                                dValue = _spline.Cubic(x, _xValues[i + 2], _yValues[i + 2], _xValues[i + 3], _yValues[i + 3]);
                                return dValue;
                            }
                        } // for
                        // -1 comes back for any x outside both pairs.
                        return dValue;
                    }
                case InterpolationMethod.BicubicSpline:
                    {
                        double dValue = -1;
                        if (_xValues.Length != 4 || _yValues.Length != 4)
                            throw new System.ArgumentException("Bicubic spline interpolation requires exactly 4 x and 4 y values.");
                        for (int i = 0; i < _xValues.Length; i += 2)
                        {
                            // The cubic of the pair (0,1) or (2,3) whose interval holds x; -1 comes
                            // back for x between or outside the pairs.
                            if (x >= _xValues[i + 0] && x <= _xValues[i + 1])
                                return _spline.Cubic(x, _xValues[i + 0], _yValues[i + 0], _xValues[i + 1], _yValues[i + 1]);
                        } // for
                        return dValue;
                    }
                case InterpolationMethod.CubicSpline:
                    {
                        double dDerivative;
                        double dValue = _spline.Interpolate((int)_xValues[0], _tabCount, _xValues, _yValues, x, out dDerivative);
                        return dValue;
                    }
            }
            return double.NaN;
        }
        /// <summary>
        /// Get the slope at point x.
        /// </summary>
        /// <param name="x">The x value to calculate the derivative of the interpolation at.</param>
        /// <returns>The value of the derivative at point x.</returns>
        public double GetDerivative(double x)
        {
            switch (_method)
            {
                case InterpolationMethod.Linear:
                    {
                        double dDerivative;
                        _spline.Linear(x, out dDerivative);
                        return dDerivative;
                    }
                case InterpolationMethod.Polynomial:
                    {
                        double dDerivative;
                        _spline.Interpolate((int)_xValues[0], _tabCount, _xValues, _yValues, x, out dDerivative);
                        return dDerivative;
                    }
                case InterpolationMethod.Cubic:
                    {
                        if (_xValues.Length != 4 || _yValues.Length != 4)
                            throw new System.ArgumentException("Cubic interpolation requires exactly 4 x and 4 y values.");
                        for (int i = -2; i < _xValues.Length - 3; i++)
                        {
                            if (_xValues[i + 2] + 1.5e-16 >= x && _xValues[i + 2] - 1.5e-16 <= x)
                            {
                                // Each cubic is flat at its ends, so the slope at a node is 0.
                                return 0;
                            }
                            if (x >= _xValues[i + 2] && x <= _xValues[i + 3])
                            {
                                double h = _xValues[i + 3] - _xValues[i + 2], t = (x - _xValues[i + 2]) / h;
                                return 6 * t * (1 - t) * (_yValues[i + 3] - _yValues[i + 2]) / h;
                            }
                        } // for
                        return double.NaN;
                    }
                case InterpolationMethod.BicubicSpline:
                    {
                        if (_xValues.Length != 4 || _yValues.Length != 4)
                            throw new System.ArgumentException("Bicubic spline interpolation requires exactly 4 x and 4 y values.");
                        double y = double.NaN;
                        for (int i = 0; i < _xValues.Length; i += 2)
                        {
                            // The slope of the pair's cubic whose interval holds x; NaN elsewhere.
                            double h = _xValues[i + 1] - _xValues[i + 0], t = (x - _xValues[i + 0]) / h;
                            if (t >= 0 && t <= 1)
                                return 6 * t * (1 - t) * (_yValues[i + 1] - _yValues[i + 0]) / h;
                        } // for
                        return y;
                    }
                case InterpolationMethod.CubicSpline:
                    {
                        double dDerivative;
                        _spline.Interpolate((int)_xValues[0], _tabCount, _xValues, _yValues, x, out dDerivative);
                        return dDerivative;
                    }
            }
            return double.NaN;
        }
        /// <summary>
        /// Integrate an interpolation with the given method between points x_0 and x_1.
        /// </summary>
        /// <param name="x0">Start point.</param>
        /// <param name="x1">End point.</param>
        /// <returns>Approximate integration value of the interpolation input values.</returns>
        public double Integrate(double x0, double x1)
        {
            // double.MaxValue stands for "no result", as with Polynomial, which never sets it.
            double dRetVal = double.MaxValue;
            switch (_method)
            {
                case InterpolationMethod.Linear:
                    {
                        dRetVal = _spline.LinearIntegrate(x0, x1);
                        break;
                    }
                case InterpolationMethod.Polynomial:
                    {
                        break;
                    }
                case InterpolationMethod.Cubic:
                    {
                        if (_xValues.Length != 4 || _yValues.Length != 4)
                            throw new System.ArgumentException("Cubic interpolation requires exactly 4 x and 4 y values.");
                        dRetVal = _spline.CubicIntegrate(x0, x1);
                        break;
                    }
                case InterpolationMethod.BicubicSpline:
                    {
                        if (_xValues.Length != 4 || _yValues.Length != 4)
                            throw new System.ArgumentException("Cubic interpolation requires exactly 4 x and 4 y values.");
                        dRetVal = _spline.BicubicSplineIntegrate(x0, x1);
                        break;
                    }
                case InterpolationMethod.CubicSpline:
                    {
                        dRetVal = _spline.CubicSplineIntegrate(x0, x1);
                        break;
                    }
                default:
                    break;
            }
            return dRetVal;
        }

        /// <summary>
        /// Find the minimum within x0 and x1 of the interpolation.
        /// </summary>
        /// <param name="x0">The lower boundary.</param>
        /// <param name="x1">The upper boundary.</param>
        /// <returns>The x and y offset of the minimum found.</returns>
        public Point FindMinimum(double x0, double x1)
        {
            // Each call builds a new optimizer; the field keeps only the last one.
            _functionOptimizer = new FunctionOptimization(x => GetValueAt(x));
            return _functionOptimizer.Minimum(x0, x1);
        }
        /// <summary>
        /// Find the maximum within x0 and x1 of the interpolation.
        /// </summary>
        /// <param name="x0">The lower boundary.</param>
        /// <param name="x1">The upper boundary.</param>
        /// <returns>The x and y offset of the maximum found.</returns>
        public Point FindMaximum(double x0, double x1)
        {
            // The maximum is the minimum of -f; the y value is negated back on return.
            _functionOptimizer = new FunctionOptimization(x => -GetValueAt(x));
            Point p = _functionOptimizer.Minimum(x0, x1);
            return new Point(p.X, -p.Y);
        }
        /// <summary>
        /// Find the minimum within x0 and x1 of the interpolation.
        /// </summary>
        /// <returns>The x and y offset of the minimum found.</returns>
        /// <remarks>This method basically sets the minimum interval from this last
        /// x-value to the first one in the list of x-values in the interpolation. This
        /// overload is only recommended if you have a very high fidelity in this
        /// set of points.</remarks>
        public Point FindMinimum()
        {
            // Relies on ascending x values, so the first and last entries are the ends of the
            // data.
            return FindMinimum(_xValues[0], _xValues[_xValues.Length - 1]);
        }
        /// <summary>
        /// Find the maximum within x0 and x1 of the interpolation.
        /// </summary>
        /// <returns>The x and y offset of the maximum found.</returns>
        /// <remarks>This method basically sets the maximum interval from this last
        /// x-value to the first one in the list of x-values in the interpolation. This
        /// overload is only recommended if you have a very high fidelity in this
        /// set of points.</remarks>
        public Point FindMaximum()
        {
            return FindMaximum(_xValues[0], _xValues[_xValues.Length - 1]);
        }

        /// <summary>
        /// Find the global minimum of the interpolation within between x0 and x1.
        /// </summary>
        /// <param name="x0">The lower boundary.</param>
        /// <param name="x1">The upper boundary.</param>
        /// <returns>The x and y offset of the global minimum found.</returns>
        public Point FindGlobalMinimum(double x0, double x1)
        {
            _functionOptimizer = new FunctionOptimization(x => GetValueAt(x));
            return _functionOptimizer.GlobalMinimum(x0, x1);
        }
        /// <summary>
        /// Find the global maximum of the interpolation within between x0 and x1.
        /// </summary>
        /// <param name="x0">The lower boundary.</param>
        /// <param name="x1">The upper boundary.</param>
        /// <returns>The x and y offset of the global maximum found.</returns>
        public Point FindGlobalMaximum(double x0, double x1)
        {
            _functionOptimizer = new FunctionOptimization(x => -GetValueAt(x));
            Point p = _functionOptimizer.GlobalMinimum(x0, x1);
            return new Point(p.X, -p.Y);
        }

        /// <summary>
        /// Find the intersection between the interpolation function and a second
        /// function "f". Return an array of x-values for the crossings.
        /// </summary>
        /// <param name="f">A function f(x) returning a double y-value for the input value x.</param>
        /// <returns>Intersection point(s).</returns>
        public double[] FindIntersections(Func<double, double> f)
        {
            return FindIntersections(f, _xValues[0], _xValues[_xValues.Length - 1]);
        }
        /// <summary>
        /// Find the intersection between the interpolation function and
        /// a function "f" within a given interval. Return an array
        /// of x-values for the crossings.
        /// </summary>
        /// <param name="f">A function f(x) returning a double y-value for the input value x.</param>
        /// <param name="a">Lower bound (inclusive).</param>
        /// <param name="b">Upper bound (inclusive).</param>
        /// <returns>Intersection point(s).</returns>
        public double[] FindIntersections(Func<double, double> f, double a, double b)
        {
            var rootSolver = new EquationSolver();
            // A fixed derivative step of 1e-4 and root tolerance of 1e-12; the sweep uses the
            // solver's own tolerance, which is 0 for a new EquationSolver.
            var roots = rootSolver.FindRoots(x => GetValueAt(x) - f(x), a, b, 1e-4, 1e-12);
            return roots;
        }
        /// <summary>
        /// Gets or sets the number of root brackets that are taken into account
        /// when finding roots in the FindIntersections method.
        /// </summary>
        public int NumberOfRootBrackets { get; set; }
    }

    /// <summary>
    /// A linear interpolation operation class over the double type.
    /// </summary>
    public class DoubleOperations : IInterpolationOperations<double>
    {
        /// <summary>
        /// Linear interpolation of the input double values a and b.
        /// </summary>
        /// <param name="a">Start double value.</param>
        /// <param name="b">End double value.</param>
        /// <param name="t">The value at which we want to interpolate (at) "t" between a and b.</param>
        /// <returns>The interpolated value.</returns>
        public double LinearInterpolation(double a, double b, double t)
        {
            return a + (b - a) * t;
        }
    }
    /// <summary>
    /// Complex linear interpolation class.
    /// </summary>
    public class ComplexOperations : IInterpolationOperations<Complex>
    {
        /// <summary>
        /// Complex linear interpolation operation.
        /// </summary>
        /// <param name="a">Start Complex value.</param>
        /// <param name="b">End Complex value.</param>
        /// <param name="t">The value at which we want to interpolate (at) "t" between a and b.</param>
        /// <returns>The interpolated value.</returns>
        public Complex LinearInterpolation(Complex a, Complex b, double t)
        {
            return a + (b - a) * t;
        }
    }

    /// <summary>
    /// Linear interpolation of many series that share one x grid. The interval lookup is cached, so
    /// one instance must not be used from several threads at once.
    /// </summary>
    public class MultiSeriesInterpolation<TY>
    {
        private readonly IInterpolationOperations<TY> _operations;

        private readonly double[] _xValues;
        private readonly TY[][] _yValuesSeries;
        private readonly int _seriesCount;

        private double _cachedX = double.NaN;
        private int _cachedKlo;
        private int _cachedKhi;
        private double _cachedT;

        private int _lastKlo = -1;
        private int _lastKhi = -1;

        public MultiSeriesInterpolation(double[] xValues, TY[][] yValuesSeries, IInterpolationOperations<TY> operations, bool validateOrdering = true)
        {
            _operations = operations;

            if (validateOrdering)
            {
                var indices = Enumerable.Range(0, xValues.Length).ToArray();
                // Array.Sort reorders the caller's xValues in place, and indices records where
                // each x came from so the y series can follow.
                Array.Sort(xValues, indices);

                _xValues = xValues;
                _yValuesSeries = new TY[yValuesSeries.Length][];

                for (int i = 0; i < yValuesSeries.Length; i++)
                {
                    // Each sorted series is a new array, so the caller's y arrays are left
                    // unchanged. Without sorting, the caller's arrays are shared.
                    _yValuesSeries[i] = new TY[yValuesSeries[i].Length];
                    for (int j = 0; j < indices.Length; j++)
                    {
                        _yValuesSeries[i][j] = yValuesSeries[i][indices[j]];
                    }
                }
            }
            else
            {
                _xValues = xValues;
                _yValuesSeries = yValuesSeries;
            }

            _seriesCount = _yValuesSeries.Length;
        }

        public int SeriesCount => _seriesCount;
        public int PointCount => _xValues.Length;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void FindInterpolationInterval(double x, out int klo, out int khi, out double t)
        {
            // An exact repeat of the last point set through SetInterpolationPoint skips the
            // search.
            if (_cachedX == x)
            {
                klo = _cachedKlo;
                khi = _cachedKhi;
                t = _cachedT;
                return;
            }

            // This is only true after SetInterpolationPoint, and it reuses the cached pair when x
            // lies in the same interval.
            if (!double.IsNaN(_cachedX) &&
                _cachedKhi != -1 &&
                _xValues[_cachedKlo] <= x &&
                x <= _xValues[_cachedKhi] &&
                _cachedKlo == _cachedKhi - 1)
            {
                klo = _cachedKlo;
                khi = _cachedKhi;
            }
            // Exploit correlation: search near previous location first
            else if (_lastKlo >= 0 && _lastKhi >= 0 &&
                     _xValues[_lastKlo] <= x && x <= _xValues[_lastKhi])
            {
                klo = _lastKlo;
                khi = _lastKhi;
            }
            // Check if new point is in next interval
            else if (_lastKlo >= 0 && _lastKhi >= 0 &&
                     _lastKhi < _xValues.Length - 1 &&
                     _xValues[_lastKhi] <= x && x <= _xValues[_lastKhi + 1])
            {
                // Moves one interval to the right, so x values that rise slowly cost no search.
                klo = _lastKhi;
                khi = _lastKhi + 1;
            }
            // Check if new point is in previous interval
            else if (_lastKlo > 0 && _lastKhi >= 0 &&
                     _xValues[_lastKlo - 1] <= x && x <= _xValues[_lastKlo])
            {
                // _lastKlo > 0 keeps _lastKlo - 1 from going below 0.
                klo = _lastKlo - 1;
                khi = _lastKlo;
            }
            else
            {
                // Fall back to standard bisection
                klo = 0;
                khi = _xValues.Length - 1;

                // Bisection keeps xValues[klo] <= x < xValues[khi]. A point outside the grid ends
                // at the first or last interval, so t goes past 0 to 1 and extrapolates.
                while (khi - klo > 1)
                {
                    int k = (khi + klo) >> 1;
                    if (_xValues[k] > x)
                    {
                        khi = k;
                    }
                    else
                    {
                        klo = k;
                    }
                }
            }

            _lastKlo = klo;
            _lastKhi = khi;

            // With x = 2.5 between 2 and 4, t = 0.25. Equal neighbouring x values divide by zero.
            t = (x - _xValues[klo]) / (_xValues[khi] - _xValues[klo]);
        }

        /// <summary>
        /// Set a common interpolation point for all series (xVal is changed)
        /// </summary>
        public void SetInterpolationPoint(double x)
        {
            if (_cachedX != x)
            {
                FindInterpolationInterval(x, out _cachedKlo, out _cachedKhi, out _cachedT);
                _cachedX = x;
            }
        }

        /// <summary>
        /// Get interpolated value from a specific series
        /// </summary>
        public TY GetValue(int seriesIndex)
        {
            // Uses the interval from the last SetInterpolationPoint; with none set, indices 0 and
            // 0 and t = 0 are used.
            return _operations.LinearInterpolation(
                _yValuesSeries[seriesIndex][_cachedKlo],
                _yValuesSeries[seriesIndex][_cachedKhi],
                _cachedT);
        }

        /// <summary>
        /// Get interpolated values from ALL series at multiple x values. Use this method when you need multiple series values at the same x
        /// </summary>
        public void GetValuesAt(double x, TY[] values)
        {
            FindInterpolationInterval(x, out int klo, out int khi, out double t);

            for (int i = 0; i < _seriesCount; i++)
            {
                values[i] = _operations.LinearInterpolation(
                    _yValuesSeries[i][klo],
                    _yValuesSeries[i][khi],
                    t
                );
            }
        }

        /// <summary>
        /// Get interpolated value from specific series at x
        /// </summary>
        public TY GetValueAt(double x, int seriesIndex)
        {
            FindInterpolationInterval(x, out int klo, out int khi, out double t);

            return _operations.LinearInterpolation(
                _yValuesSeries[seriesIndex][klo],
                _yValuesSeries[seriesIndex][khi],
                t);
        }

        /// <summary>
        /// Access to original series data
        /// </summary>
        public TY[] GetSeries(int seriesIndex) => _yValuesSeries[seriesIndex];

        public double[] XValues => _xValues;
    }

    /// <summary>
    /// Helper class for creating MultiSeriesInterpolation instances
    /// </summary>
    public static class MultiSeriesInterpolation
    {
        /// <summary>
        /// Create for double series
        /// </summary>
        public static MultiSeriesInterpolation<double> CreateDouble(double[] xValues, params double[][] yValuesSeries)
        {
            return new MultiSeriesInterpolation<double>(xValues, yValuesSeries, new DoubleOperations());
        }

        /// <summary>
        /// Create for complex series
        /// </summary>
        public static MultiSeriesInterpolation<System.Numerics.Complex> CreateComplex(double[] xValues, params System.Numerics.Complex[][] yValuesSeries)
        {
            return new MultiSeriesInterpolation<System.Numerics.Complex>(xValues, yValuesSeries, new ComplexOperations());
        }
    }

    /// <summary>
    /// Fast bilinear interpolation optimized for regular, structured grids.
    /// Best for use cases with regular XY spacing (e.g., directional spectra, wind rose data).
    /// </summary>
    /// <typeparam name="T">Type of the grid data</typeparam>
    public class PeriodicDataGrid<T> : IMultiDimensionalInterpolation<T>
    {
        private readonly int dimensions;
        private readonly Array data;
        private readonly double[] lowerBounds;
        private readonly double[] cellSizes;

        public PeriodicDataGrid(Array data, double[] lowerBounds, double[] upperBounds)
        {
            dimensions = data.Rank;
            this.data = data;

            var dimLength = this.data.GetLength(0);
            for (int i = 1, c = this.data.Rank; i < c; i++)
            {
                if (dimLength != this.data.GetLength(i))
                {
                    throw new ArgumentException("Grid must be square with identical dimension lenghts.");
                }
            }

            this.lowerBounds = lowerBounds;

            cellSizes = new double[dimensions];
            for (int d = 0; d < dimensions; d++)
            {
                // The width is divided by the point count, not count minus 1, so upperBounds is
                // the next period start and wraps back to index 0.
                cellSizes[d] = (upperBounds[d] - lowerBounds[d]) / data.GetLength(d);
            }
        }

        /// <summary>
        /// Fast bilinear interpolation for regular grids
        /// </summary>
        public double Interpolate(Func<T, double> functionValueSelection, params double[] point)
        {
            if (functionValueSelection == null)
            {
                throw new ArgumentNullException(nameof(functionValueSelection));
            }

            var indices = new int[dimensions];
            var weights = new double[dimensions];
            var upperIndices = new int[dimensions];
            var coord = new int[dimensions];

            for (int d = 0; d < dimensions; d++)
            {
                var relPos = (point[d] - lowerBounds[d]) / cellSizes[d];
                var length = data.GetLength(d);
                // The double modulo wraps negative cells too: length 8 and cell -1 give index 7.
                indices[d] = (((int)Math.Floor(relPos) % length) + length) % length;
                // The weight is the fraction within the cell, from 0 up to but not including 1.
                weights[d] = relPos - Math.Floor(relPos);
                // Wrapping uses the length of dimension 0, which matches every dimension because
                // the constructor requires equal lengths.
                upperIndices[d] = (indices[d] + 1) % data.GetLength(0);
            }

            // Weighted sum over the surrounding grid points
            double result = 0;
            // Loops over all 2^dimensions corners; bit d of corner picks the upper or lower index
            // in dimension d.
            for (int corner = 0; corner < (1 << dimensions); corner++)
            {
                double weight = 1;
                for (int d = 0; d < dimensions; d++)
                {
                    bool upper = (corner & (1 << d)) != 0;
                    coord[d] = upper ? upperIndices[d] : indices[d];
                    // Corner weights are products of w or 1-w and add up to 1, so the result is a
                    // weighted mean.
                    weight *= upper ? weights[d] : 1 - weights[d];
                }
                result += weight * functionValueSelection((T)data.GetValue(coord));
            }

            return result;
        }
    }
}
