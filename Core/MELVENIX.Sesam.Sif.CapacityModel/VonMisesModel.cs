/*
 * Models a set of angles in degrees as a von Mises distribution. The caller supplies the count,
 * the mean resultant length R̄ and the circular mean; they are not computed here from the angle
 * list. GetConcentration estimates κ from R̄. The log-likelihood, Watson U² test, mean confidence
 * interval and boundary risk all call it first and return NaN or an empty list when κ is NaN, zero
 * or infinite. Only GetWatsonU2 reads the stored angles, indexing them from 0 to count − 1.
 */
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public sealed class VonMisesModel
    {
        private readonly int _count;
        private readonly double _rBar;
        private readonly double _circularMeanDeg;
        private readonly IReadOnlyList<double> _allAnglesDeg;

        /// <summary>
        /// Values are stored as given. Count is not checked against allAnglesDeg.Count.
        /// </summary>
        public VonMisesModel(int count, double meanResultantLength, double circularMeanDeg, IReadOnlyList<double> allAnglesDeg)
        {
            _count = count;
            _rBar = meanResultantLength;
            _circularMeanDeg = circularMeanDeg;
            _allAnglesDeg = allAnglesDeg;
        }

        public double GetConcentration()
        {
            // NaN R̄ gives NaN. R̄ ≤ 0 gives κ = 0, the uniform case. R̄ ≥ 1 gives infinite κ.
            if (double.IsNaN(_rBar))
                return double.NaN;
            if (_rBar <= 0)
                return 0.0;
            if (_rBar >= 1.0)
                return double.PositiveInfinity;

            double r2 = _rBar * _rBar;
            // The starting guess is R̄(2 − R̄²)/(1 − R̄²). For example, R̄ = 0.5 gives
            // 0.5·1.75/0.75 ≈ 1.167, which Newton steps then refine.
            double kappa = _rBar * (2.0 - r2) / (1.0 - r2);

            // Newton iteration solves I1(κ)/I0(κ) = R̄ in at most 20 steps. After the last step
            // the current κ is returned even if |f| is still above 1e-12.
            const int maxIter = 20;
            for (int i = 0; i < maxIter; i++)
            {
                double i0 = CircularMathFunctions.BesselI0(kappa);
                double i1 = CircularMathFunctions.BesselI1(kappa);
                // For large κ the Bessel values stop being finite, and the loop stops at the last
                // usable κ.
                if (!double.IsFinite(i0) || !double.IsFinite(i1))
                    break;

                double ratio = i1 / i0;
                double f = ratio - _rBar;

                if (Math.Abs(f) < 1e-12)
                    break;

                // Derivative of I1(kappa)/I0(kappa):
                //   d/dk [I1/I0] = 1 - (I1/I0)^2 - (I1/I0) / kappa
                double df = 1.0 - ratio * ratio - ratio / kappa;

                if (Math.Abs(df) < 1e-30)
                    break;

                double step = f / df;
                // A step that overshoots below zero is clamped to 0 and ends the iteration.
                kappa -= step;

                // Ensure kappa stays non-negative
                if (kappa < 0)
                {
                    kappa = 0;
                    break;
                }
            }

            return kappa;
        }

        public double GetLogLikelihood()
        {
            if (_count == 0 || double.IsNaN(_rBar))
                return double.NaN;

            double kappa = GetConcentration();

            // Infinite κ gives NaN here rather than an infinite likelihood.
            if (double.IsNaN(kappa) || double.IsPositiveInfinity(kappa))
                return double.NaN;

            // The κ·n·R̄ term stands in for κ·Σcos(θi − μ). The two are equal when μ is the sample
            // circular mean and R̄ the mean resultant length of the same angles.
            double n = _count;

            // LL = -n * ln(2π) - n * ln(I0(κ)) + κ * n * R̄
            return -n * Math.Log(2.0 * Math.PI) -
                   n * Math.Log(CircularMathFunctions.BesselI0(kappa)) +
                   kappa * n * _rBar;
        }

        public (double u2, double criticalValue, bool rejectNullAtAlpha005) GetWatsonU2()
        {
            // At least 5 angles are needed. R̄ ≥ 1 is excluded because κ would be infinite.
            if (_count < 5 || double.IsNaN(_rBar) || _rBar >= 1.0)
                return (double.NaN, double.NaN, false);

            double kappa = GetConcentration();
            if (double.IsNaN(kappa) || double.IsPositiveInfinity(kappa))
                return (double.NaN, double.NaN, false);

            double muRad = _circularMeanDeg * (Math.PI / 180.0);
            // The grid has 2π/36000 radian steps, which is 0.01 degrees.
            const int gridSize = 36000; // 0.01 degree resolution

            // Sort angles in [0, 2π) ascending
            int n = _count;
            double[] sortedAngles = new double[n];
            for (int i = 0; i < n; i++)
            {
                // One wrap of 2π places angles in (−360, 360) degrees into [0, 2π). Angles outside
                // that range stay outside it.
                double angRad = _allAnglesDeg[i] * (Math.PI / 180.0);
                if (angRad < 0) angRad += 2.0 * Math.PI;
                sortedAngles[i] = angRad;
            }
            Array.Sort(sortedAngles);

            // Compute theoretical CDF at interpolation grid points
            double[] cdfGrid = ComputeVonMisesCdfGrid(muRad, kappa, gridSize);

            // Compute theoretical CDF at each data point via interpolation
            double[] f = new double[n];
            double fBar = 0.0;
            for (int i = 0; i < n; i++)
            {
                // f[i] is the model CDF, measured from 0 rad, at the i-th smallest angle.
                f[i] = InterpolateCdf(cdfGrid, sortedAngles[i], gridSize);
                fBar += f[i];
            }
            fBar /= n;

            // Compute Watson U² (shifted form for von Mises distributions)
            // U² = Σ(f_i - (2i-1)/(2n))² - n*(f̄ - 0.5)² + 1/(12n)
            double u2 = 0.0;
            for (int i = 0; i < n; i++)
            {
                // (2i − 1)/(2n) uses 1-based ranks. For example, n = 5 gives the targets 0.1, 0.3,
                // 0.5, 0.7 and 0.9.
                double diff = f[i] - (2.0 * (i + 1) - 1.0) / (2.0 * n);
                u2 += diff * diff;
            }
            // Subtracting n(f̄ − 0.5)² removes the dependence on where the circle is cut at 0.
            u2 -= n * (fBar - 0.5) * (fBar - 0.5);
            u2 += 1.0 / (12.0 * n);

            // 0.066 is a fixed value that does not change with n or κ. The flag is true only when
            // u2 is strictly greater than it.
            return (u2, 0.066, u2 > 0.066);
        }

        public (double lowerDeg, double upperDeg) GetCircularMeanConfidenceIntervalDeg(double confidenceLevel = 0.95)
        {
            // Fewer than 2 angles, or a confidence level outside (0, 1), gives NaN bounds.
            if (_count < 2 || confidenceLevel <= 0 || confidenceLevel >= 1.0)
                return (double.NaN, double.NaN);

            double kappa = GetConcentration();

            if (double.IsNaN(kappa) || kappa <= 0)
                return (double.NaN, double.NaN);

            if (double.IsNaN(_circularMeanDeg))
                return (double.NaN, double.NaN);

            if (double.IsPositiveInfinity(kappa))
            {
                // When κ → ∞, CI collapses to zero width
                return (_circularMeanDeg, _circularMeanDeg);
            }

            double alpha = 1.0 - confidenceLevel;
            double zAlpha2 = CircularMathFunctions.NormalQuantile(1.0 - alpha / 2.0);
            // The half-width is z/√(nκ) radians. For example, z = 1.96, n = 25 and κ = 4 give
            // 1.96/10 = 0.196 rad ≈ 11.23°.
            double halfWidthRad = zAlpha2 / Math.Sqrt(_count * kappa);
            double halfWidthDeg = halfWidthRad * (180.0 / Math.PI);

            // The bounds are not wrapped, so they can fall below 0 or above 360.
            return (_circularMeanDeg - halfWidthDeg, _circularMeanDeg + halfWidthDeg);
        }

        public IReadOnlyList<(double boundaryDeg, bool isRisky, double riskPValue)> GetBoundaryProximityRisk(
            IReadOnlyList<double> boundariesDeg,
            double confidenceLevel = 0.95)
        {
            var result = new List<(double boundaryDeg, bool isRisky, double riskPValue)>();

            // An empty list is returned here and for NaN or non-positive κ or a NaN mean. The
            // caller cannot tell these cases apart.
            if (_count < 2 || boundariesDeg == null || boundariesDeg.Count == 0)
                return result;

            double kappa = GetConcentration();

            if (double.IsNaN(kappa) || kappa <= 0)
                return result;

            if (double.IsNaN(_circularMeanDeg))
                return result;

            // With infinite κ, a boundary is risky only when it lies within 1e-10 degrees of the
            // mean. It then gets 0.5; otherwise 0.
            if (double.IsPositiveInfinity(kappa))
            {
                // No uncertainty, boundaries only at exact crossing
                foreach (double boundary in boundariesDeg)
                {
                    bool isRisky = CircularMathFunctions.CircularDistance(_circularMeanDeg, boundary) < 1e-10;
                    result.Add((boundary, isRisky, isRisky ? 0.5 : 0.0));
                }
                return result;
            }

            // Holds √(nκ). Dividing by it gives the half-width in radians, and multiplying a
            // radian distance by it gives a z-score.
            double stdOfMean = Math.Sqrt(_count * kappa);
            double alpha = 1.0 - confidenceLevel;
            double zAlpha2 = CircularMathFunctions.NormalQuantile(1.0 - alpha / 2.0);
            double ciHalfWidthDeg = zAlpha2 / stdOfMean * (180.0 / Math.PI);

            foreach (double boundary in boundariesDeg)
            {
                double dist = CircularMathFunctions.CircularDistance(_circularMeanDeg, boundary);
                // The comparison is inclusive, so a boundary exactly at the interval edge counts
                // as risky.
                bool isRisky = dist <= ciHalfWidthDeg;

                // Risk p-value: probability of crossing by chance
                double distRad = dist * (Math.PI / 180.0);
                // This is a one-sided tail at −distance·√(nκ). A boundary on the mean gives
                // NormalCdf(0).
                double riskP = CircularMathFunctions.NormalCdf(-distRad * stdOfMean);

                result.Add((boundary, isRisky, riskP));
            }

            return result;
        }

        private static double[] ComputeVonMisesCdfGrid(double muRad, double kappa, int gridSize)
        {
            double dx = 2.0 * Math.PI / gridSize;
            // The grid has gridSize + 1 entries, so cdf[gridSize] covers the full 2π.
            double[] cdf = new double[gridSize + 1];
            cdf[0] = 0.0;

            // Trapezoidal integration of the von Mises PDF from 0 to each grid point
            double prevValue = Math.Exp(kappa * (Math.Cos(0.0 - muRad) - 1.0));
            for (int i = 1; i <= gridSize; i++)
            {
                double theta = i * dx;
                double currValue = Math.Exp(kappa * (Math.Cos(theta - muRad) - 1.0));
                cdf[i] = cdf[i - 1] + 0.5 * (prevValue + currValue) * dx;
                prevValue = currValue;
            }

            // Use numerically integrated total for accurate normalization
            double total = cdf[gridSize];
            // Dividing by the integrated total makes the last grid value exactly 1.
            if (total > 0)
            {
                for (int i = 0; i <= gridSize; i++)
                    cdf[i] /= total;
            }

            return cdf;
        }

        private static double InterpolateCdf(double[] cdfGrid, double theta, int gridSize)
        {
            double dx = 2.0 * Math.PI / gridSize;
            double idx = theta / dx;
            // The integer cast floors non-negative idx. Any theta of 2π or more returns 1.0 before
            // the array would be read past its end.
            int i = (int)idx;

            if (i >= gridSize)
                return 1.0;

            double fraction = idx - i;
            // Linear interpolation between the two grid points around theta.
            return cdfGrid[i] + fraction * (cdfGrid[i + 1] - cdfGrid[i]);
        }
    }
}
