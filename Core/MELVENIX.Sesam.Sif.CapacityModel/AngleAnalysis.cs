using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Wraps CircularBucketSystemArray to assess direction distribution based on the principal stress direction method.
    /// Each direction is accumulated as an angle in (-180°, 180°]. Once a running mean exists, the opposite
    /// representation (θ ± 180°) is used instead when it lies closer to that mean.
    /// </summary>
    public sealed class AngleAnalysis : IAngleAnalysis
    {
        /// <summary>
        /// Bucket width in degrees; 360 / 20 gives 18 buckets covering the full circle.
        /// </summary>
        private const double DefaultBucketSizeDeg = 20.0;
        private readonly List<double> _allAngles = new List<double>();
        private readonly int _numberOfBuckets;
        private readonly double _bucketSizeDeg;
        private readonly double _bucketShift;

        private CircularBucketSystemArray _bucketSystem;

        // Running sums for O(1) instantaneous directional statistics
        private double _sinSum;
        private double _cosSum;
        private double _sin2Sum;
        private double _cos2Sum;

        public AngleAnalysis() : this(DefaultBucketSizeDeg) { }

        public AngleAnalysis(double bucketSizeDeg)
        {
            _bucketSizeDeg = bucketSizeDeg;
            // Truncates, so a width that does not divide 360 leaves the last part of the circle
            // without a bucket; 25° gives 14 buckets covering 350°.
            _numberOfBuckets = (int)(360.0 / bucketSizeDeg);
            // Shifts angles from (-180, 180] into bucket space starting at half a bucket; with 20°
            // buckets the shift is 190, so -180 maps to 10 and 180 to 370.
            _bucketShift = 180.0 + (bucketSizeDeg / 2.0);
            _bucketSystem = new CircularBucketSystemArray(_numberOfBuckets, bucketSizeDeg);
        }

        public int Count { get; private set; }

        public void Accumulate(double[] direction)
        {
            if (direction == null || direction.Length < 2)
            {
                throw new ArgumentException("AngleAnalysis.Accumulate -- Direction must have at least two components.", nameof(direction));
            }

            // Convert (dirX, dirY) cosines to an angle in (-180, 180]
            double angleDeg = Math.Atan2(direction[1], direction[0]) * (180.0 / Math.PI);

            // Half-plane continuity: if the running mean is already established,
            // choose the representation whose circular distance to it is smaller.
            // θ and θ - 180° encode the same physical direction, so this picks the
            // sign that keeps consecutive samples consistent.
            if (Count > 0)
            {
                // Atan2 of the raw sums gives the same angle as the mean of the sums, so dividing
                // by Count is not needed here.
                double runningMeanDeg = Math.Atan2(_sinSum, _cosSum) * (180.0 / Math.PI);
                // Stays within (-180, 180], which keeps the bucket shift and Atan2 range
                // consistent; 30 becomes -150 and -30 becomes 150.
                double alternate = angleDeg >= 0
                    ? angleDeg - 180.0
                    : angleDeg + 180.0;

                // Strict less-than keeps the original angle on a tie, such as a sample exactly 90°
                // from the mean.
                if (CircularMathFunctions.CircularDistance(alternate, runningMeanDeg)
                    < CircularMathFunctions.CircularDistance(angleDeg, runningMeanDeg))
                {
                    angleDeg = alternate;
                }
            }

            // Must be stored after the half-plane choice so later statistics and the histogram see
            // the same angle.
            _allAngles.Add(angleDeg);

            // Accumulate bucket system
            _bucketSystem.IncrementCount(angleDeg + _bucketShift);

            // Accumulate raw directional sums
            double angleRad = angleDeg * (Math.PI / 180.0);
            // Sums feed the circular mean and the mean resultant length; they must stay in step
            // with Count and are reset only in Clear.
            _sinSum += Math.Sin(angleRad);
            _cosSum += Math.Cos(angleRad);
            // Doubled-angle sums give the second moment, which is unchanged by a 180° flip of any
            // sample.
            _sin2Sum += Math.Sin(2.0 * angleRad);
            _cos2Sum += Math.Cos(2.0 * angleRad);

            // Incremented last because the half-plane check above treats Count > 0 as "mean
            // exists".
            Count++;
        }

        // Calculates principal stress direction using two-axis 2D stress components,
        // accumulates with negation applied when the direction lies more than 90° from it.
        public int AccumulateFromHotSpotResults(IReadOnlyList<HotSpotFinalResult> timeStepResults, double zeroStressTolerance = 1e-10)
        {
            // Null or empty input is not an error; nothing is accumulated and zero flips are
            // reported.
            if (timeStepResults == null || timeStepResults.Count == 0)
            {
                return 0;
            }

            int orientationFlips = 0;

            foreach (HotSpotFinalResult result in timeStepResults)
            {
                double[] direction = result.Direction;
                if (direction == null || direction.Length < 2)
                {
                    continue;
                }

                // ListA must hold at least sigmaX, sigmaY and tauXY in that order.
                double sigmaX = result.StressComponents.ListA[0];
                double sigmaY = result.StressComponents.ListA[1];
                double tauXY  = result.StressComponents.ListA[2];

                // Plane-stress equivalent stress; steps below the tolerance have no meaningful
                // direction and are skipped without counting.
                double vonMises = Math.Sqrt(sigmaX * sigmaX + sigmaY * sigmaY - sigmaX * sigmaY + 3.0 * tauXY * tauXY);
                if (vonMises < zeroStressTolerance)
                {
                    continue;
                }

                // Principal angle in (-90, 90]; e.g. sigmaX = sigmaY with tauXY > 0 gives 45.
                double theta2 = 0.5 * Math.Atan2(2.0 * tauXY, sigmaX - sigmaY) * (180.0 / Math.PI);
                double R = 0.5 * (sigmaX - sigmaY);
                double RR = Math.Sqrt(R * R + tauXY * tauXY);
                double sigma1 = 0.5 * (sigmaX + sigmaY) + RR;
                double sigma2 = 0.5 * (sigmaX + sigmaY) - RR;

                double principalStressTheta = theta2;

                // When the second principal stress dominates in magnitude, the axis turns 90° so
                // the angle follows the larger stress.
                if (Math.Abs(sigma2) > Math.Abs(sigma1))
                {
                    principalStressTheta = theta2 > 0.0 ? theta2 - 90.0 : theta2 + 90.0;
                }

                double principalStressThetaDeg = principalStressTheta;
                double principalAngleFromDirection = Math.Atan2(direction[1], direction[0]) * (180.0 / Math.PI);

                // A distance above 90° means the vector points into the opposite half-plane, so it
                // is negated and counted as a flip.
                if (CircularMathFunctions.CircularDistance(principalAngleFromDirection, principalStressThetaDeg) > 90.0)
                {
                    double[] flippedDirection = new[] { -direction[0], -direction[1] };
                    orientationFlips++;
                    Accumulate(flippedDirection);
                }
                else
                {
                    // A copy is passed so the caller's Direction array is never handed on
                    // directly.
                    Accumulate(new[] { direction[0], direction[1] });
                }
            }

            return orientationFlips;
        }

        public double GetDominantAngleDeg()
        {
            if (Count == 0)
            {
                return double.NaN;
            }

            var topBuckets = _bucketSystem.GetTopKBuckets(1);

            if (topBuckets.Count > 0)
            {
                // Converts the bucket midpoint back from shifted space into degrees.
                return topBuckets[0].Midpoint - _bucketShift;
            }

            return double.NaN;
        }

        public double GetWeightedAverageAngleDeg()
        {
            if (Count == 0)
            {
                return double.NaN;
            }

            // Histogram average; near ±180 it can land between the two clusters, unlike the
            // circular mean.
            return _bucketSystem.ComputeWeightedAverage() - _bucketShift;
        }

        /// <summary>
        /// Returns the percentage of all angles that lie within +/- halfWidthDeg of the
        /// reference angle, using exact circular distance rather than histogram bin boundaries.
        /// </summary>
        public double GetConcentrationPercent(double halfWidthDeg = 10.0)
        {
            if (Count == 0)
            {
                return 0.0;
            }

            // Use the circular mean angle as concentration centre when available and reliable,
            // otherwise the dominant histogram angle.
            double meanR = GetMeanResultantLength();
            const double concentrationReliabilityThreshold = 0.9;
            // Below R̄ = 0.9 the mean direction is unstable, so the histogram peak is used as
            // centre.
            double referenceAngleDeg = (!double.IsNaN(meanR) && meanR >= concentrationReliabilityThreshold)
                ? GetCircularMeanAngleDeg()
                : GetDominantAngleDeg();
            if (double.IsNaN(referenceAngleDeg))
            {
                return 0.0;
            }

            int countWithinHalfWidth = 0;
            foreach (double angle in _allAngles)
            {
                double distance = CircularMathFunctions.CircularDistance(angle, referenceAngleDeg);
                // Tolerance lets angles exactly on the band edge count despite rounding.
                if (distance <= halfWidthDeg + 1e-9)
                {
                    countWithinHalfWidth++;
                }
            }

            // Result is a percentage in [0, 100].
            return 100.0 * countWithinHalfWidth / Count;
        }

        /// <summary>
        /// Returns the live list, so callers see later accumulations and Clear.
        /// </summary>
        public IReadOnlyList<double> GetAllAnglesDeg() => _allAngles;

        /// <summary>
        /// Returns the maximum angular excursion from the reference angle, along with a
        /// flag indicating whether all points stay within +/- halfBandDeg.
        /// </summary>
        public (double MaxExcursionDeg, bool StaysWithinBand) GetMaxAngularExcursion(double halfBandDeg = 10.0)
        {
            if (Count == 0)
            {
                return (double.NaN, false);
            }

            // Use the circular mean angle as the reference point when the mean resultant length
            // is reliable; otherwise fall back to the dominant angle.
            double meanR = GetMeanResultantLength();
            const double maxExcursionReliabilityThreshold = 0.9;
            double referenceAngleDeg = (!double.IsNaN(meanR) && meanR >= maxExcursionReliabilityThreshold)
                ? GetCircularMeanAngleDeg()
                : GetDominantAngleDeg();
            if (double.IsNaN(referenceAngleDeg))
            {
                return (double.NaN, false);
            }

            double maxExcursion = 0.0;
            foreach (double angle in _allAngles)
            {
                double distance = CircularMathFunctions.CircularDistance(angle, referenceAngleDeg);
                if (distance > maxExcursion)
                {
                    maxExcursion = distance;
                }
            }

            bool staysWithin = maxExcursion <= halfBandDeg + 1e-9;
            return (maxExcursion, staysWithin);
        }

        /// <summary>
        /// Computes the circular mean angle, atan2(Σsin θᵢ, Σcos θᵢ), as opposed to GetWeightedAverageAngleDeg()
        /// which uses a histogram approximation that can produce spurious results near ±180°.
        /// </summary>
        public double GetCircularMeanAngleDeg()
        {
            if (Count == 0)
            {
                return double.NaN;
            }

            // NaN is returned only for Count zero; when the sums cancel Atan2 still returns a
            // value with no real meaning.
            return Math.Atan2(_sinSum / Count, _cosSum / Count) * (180.0 / Math.PI);
        }

        public double GetMeanResultantLength()
        {
            if (Count == 0)
            {
                return double.NaN;
            }

            double meanSin = _sinSum / Count;
            double meanCos = _cosSum / Count;
            return Math.Sqrt(meanSin * meanSin + meanCos * meanCos);
        }

        public double GetCircularStdDevDeg()
        {
            double meanR = GetMeanResultantLength();
            // R̄ of zero would make the log infinite, so NaN is returned instead.
            if (double.IsNaN(meanR) || meanR <= 0.0)
            {
                return double.NaN;
            }

            // Rounding can push R̄ to or slightly above 1, where the log would be zero or
            // negative.
            if (meanR >= 1.0)
            {
                return 0.0;
            }

            // Circular standard deviation sqrt(-2 ln R̄); R̄ = 0.9 gives about 26.3°.
            return Math.Sqrt(-2.0 * Math.Log(meanR)) * (180.0 / Math.PI);
        }

        public (double TestStatistic, double PValue) GetRayleighTestStatistic()
        {
            if (Count == 0)
            {
                return (double.NaN, double.NaN);
            }

            double meanR = GetMeanResultantLength();
            if (double.IsNaN(meanR))
            {
                return (double.NaN, double.NaN);
            }

            double n = Count;

            // Raw test statistic: Z = n * R_bar^2
            double testStatistic = n * meanR * meanR;

            // Rayleigh test p-value approximation:
            // p ≈ exp(-Z) * [1 + (2Z - Z^2)/(4n) - (24Z - 132Z^2 + 76Z^3 - 9Z^4)/(288n^2)]
            double pValue = Math.Exp(-testStatistic);

            // The correction terms shrink with n, so for 50 or more samples only exp(-Z) is used.
            if (n < 50.0)
            {
                double z = testStatistic;
                double z2 = z * z;
                double z3 = z2 * z;
                double z4 = z3 * z;
                double n2 = n * n;

                pValue *= 1.0
                    + (2.0 * z - z2) / (4.0 * n)
                    - (24.0 * z - 132.0 * z2 + 76.0 * z3 - 9.0 * z4) / (288.0 * n2);
            }

            // Clamp to valid probability range
            pValue = Math.Max(0.0, Math.Min(1.0, pValue));

            return (testStatistic, pValue);
        }

        /// <summary>
        /// Computes the magnitude of the second trigonometric moment R⃗_2 = (1/n) * Σ[cos(2θᵢ), sin(2θᵢ)].
        /// Returns NaN when Count is zero.
        /// </summary>
        public double GetSecondTrigonometricMoment()
        {
            if (Count == 0)
            {
                return double.NaN;
            }

            double totalCount = Count;
            double cos2Mean = _cos2Sum / totalCount;
            double sin2Mean = _sin2Sum / totalCount;

            // Magnitude of the second resultant vector R⃗_2.
            return Math.Sqrt(sin2Mean * sin2Mean + cos2Mean * cos2Mean);
        }

        /// <summary>
        /// Computes 1 - R̄_2, where R̄_2 is the magnitude of the second resultant.
        /// Returns NaN when Count is zero.
        /// </summary>
        public double GetBimodalityIndex()
        {
            if (Count == 0)
            {
                return double.NaN;
            }

            double meanR2 = GetSecondTrigonometricMoment();
            if (double.IsNaN(meanR2))
            {
                return double.NaN;
            }

            // 0 means all doubled angles coincide; values near 1 mean the doubled angles are
            // spread out.
            return 1.0 - meanR2;
        }

        /// <summary>
        /// Computes a two-sided confidence interval for the circular mean using the Von Mises model.
        /// </summary>
        public (double LowerBoundDeg, double UpperBoundDeg) GetCircularMeanConfidenceIntervalDeg(double confidenceLevel = 0.95)
        {
            return CreateVonMisesModel().GetCircularMeanConfidenceIntervalDeg(confidenceLevel);
        }

        /// <summary>
        /// Evaluates Watson's U^2 goodness-of-fit test against the Von Mises model.
        /// </summary>
        public (double U2Statistic, double CriticalValue, bool IsSignificant) GetWatsonU2ForVonMises()
        {
            return CreateVonMisesModel().GetWatsonU2();
        }

        /// <summary>
        /// Computes the Von Mises concentration parameter (kappa) from the accumulated measurements.
        /// </summary>
        public double GetVonMisesConcentration()
        {
            return CreateVonMisesModel().GetConcentration();
        }

        /// <summary>
        /// Returns the Von Mises log-likelihood for the accumulated measurements.
        /// </summary>
        public double GetVonMisesLogLikelihood()
        {
            return CreateVonMisesModel().GetLogLikelihood();
        }

        /// <summary>
        /// For each reference boundary in boundariesDeg, returns a tuple of (boundaryDeg, violationFlag, riskScore)
        /// evaluated with the Von Mises model.
        /// </summary>
        public IReadOnlyList<(double BoundaryDeg, bool IsVMBoundaryViolation, double VMProbabilityMargin)> GetBoundaryProximityRisk(
            IReadOnlyList<double> boundariesDeg,
            double confidenceLevel = 0.95)
        {
            return CreateVonMisesModel().GetBoundaryProximityRisk(boundariesDeg, confidenceLevel);
        }

        public double GetWrappedCauchyConcentration()
        {
            return CreateWrappedCauchyModel().GetConcentration();
        }

        public double EvaluateWrappedCauchyPdf(double thetaDeg)
        {
            return CreateWrappedCauchyModel().EvaluatePdf(thetaDeg);
        }

        public double GetWrappedCauchyLogLikelihood()
        {
            return CreateWrappedCauchyModel().GetLogLikelihood();
        }

        public double GetWrappedCauchyConcentrationPercent(double halfWidthDeg = 10.0)
        {
            return CreateWrappedCauchyModel().GetConcentrationPercent(halfWidthDeg);
        }

        /// <summary>
        /// Computes the diagnostic ratio of the Wrapped Cauchy log-likelihood to the Von Mises log-likelihood.
        /// </summary>
        public double GetLogLikelihoodRatioWcOverVm()
        {
            double wcLogLikelihood = GetWrappedCauchyLogLikelihood();
            double vmLogLikelihood = GetVonMisesLogLikelihood();
            return ProportionalityIndexCalculator.GetLogLikelihoodRatio(wcLogLikelihood, vmLogLikelihood);
        }

        public (double[] Upper, double[] Lower) ComputeWindowedStatistics(int windowSize)
        {
            return CreateTemporalAnalyser().ComputeWindowedStatistics(windowSize);
        }

        public (double MeanDiff, double Std, double Max, int Count) GetDirectionChangeRateStatistics()
        {
            return CreateTemporalAnalyser().GetDirectionChangeRateStatistics();
        }

        public (double MaxDurationDeg, double MeanDurationDeg, double FinalDurationDeg) GetExceedanceDuration(double thresholdDeg)
        {
            return CreateTemporalAnalyser().GetExceedanceDuration(thresholdDeg);
        }

        /// <summary>
        /// Computes the unified Proportionality Index (PI) from the mean resultant length, the Rayleigh test,
        /// the bimodality index and the boundary proximity exposure.
        /// </summary>
        public (double PIScore, ProportionalityRiskLevel RiskLevel, string? InconclusiveReason)
            ComputeProportionalityIndex(IReadOnlyList<double> boundariesDeg)
        {
            // Fewer than two samples give R̄ = 1 by definition, which would overstate
            // concentration.
            if (Count < 2)
            {
                return (double.NaN, ProportionalityRiskLevel.Inconclusive, "Insufficient data (Count < 2).");
            }

            // 1. Compute mean resultant length
            double meanR = GetMeanResultantLength();
            double rStat = double.IsNaN(meanR) ? double.NaN : meanR;

            // 2. Compute Rayleigh statistic
            var rayleigh = GetRayleighTestStatistic();
            // Converted so that higher means more directional, matching the other inputs.
            double rayStat = double.IsNaN(rayleigh.PValue) ? double.NaN : (1.0 - rayleigh.PValue);

            // 3. Compute bimodality index
            double biModal = GetBimodalityIndex();
            double biStat = double.IsNaN(biModal) ? double.NaN : (1.0 - biModal);

            // 4. Compute boundary proximity exposure
            double boundaryStat;
            if (boundariesDeg == null || boundariesDeg.Count == 0)
            {
                // No boundaries means no exposure, so the boundary term is given its best value.
                boundaryStat = 1.0;
            }
            else
            {
                var risks = GetBoundaryProximityRisk(boundariesDeg);
                if (risks.Count == 0)
                {
                    boundaryStat = double.NaN;
                }
                else
                {
                    double maxRiskScore = 0.0;
                    foreach (var risk in risks)
                    {
                        if (risk.VMProbabilityMargin > maxRiskScore)
                        {
                            maxRiskScore = risk.VMProbabilityMargin;
                        }
                    }
                    // The largest margin over all boundaries drives this term.
                    boundaryStat = 1.0 - maxRiskScore;
                }
            }

            return ProportionalityIndexCalculator.Compute(rStat, rayStat, biStat, boundaryStat);
        }

        public void Clear()
        {
            _allAngles.Clear();
            Count = 0;
            _sinSum = 0.0;
            _cosSum = 0.0;
            _sin2Sum = 0.0;
            _cos2Sum = 0.0;
            // A fresh bucket system is built with the same width and count instead of resetting
            // the old one.
            _bucketSystem = new CircularBucketSystemArray(_numberOfBuckets, _bucketSizeDeg);
        }

        /// <summary>
        /// Constructs the Von Mises distribution model from the accumulated angles.
        /// </summary>
        public VonMisesModel CreateVonMisesModel()
        {
            // Models are rebuilt on every call from current state, so results reflect all samples
            // accumulated so far.
            return new VonMisesModel(Count, GetMeanResultantLength(), GetCircularMeanAngleDeg(), _allAngles);
        }

        public WrappedCauchyModel CreateWrappedCauchyModel()
        {
            return new WrappedCauchyModel(Count, GetMeanResultantLength(), GetCircularMeanAngleDeg(), _allAngles);
        }

        /// <summary>
        /// Constructs a temporal analyser from the accumulated angles.
        /// </summary>
        public TemporalAngleAnalyser CreateTemporalAnalyser()
        {
            // The analyser gets the live angle list in accumulation order together with the
            // current circular mean.
            return new TemporalAngleAnalyser(_allAngles, GetCircularMeanAngleDeg());
        }
    }
}
