namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Time-ordered statistics of the principal-stress angles an <see cref="AngleAnalysis"/> has
    /// accumulated (degrees, in accumulation order), measured as signed circular deviations from
    /// the overall circular mean.
    /// </summary>
    public class TemporalAngleAnalyser
    {
        private readonly IReadOnlyList<double> _anglesDeg;
        private readonly double _circularMeanDeg;

        public TemporalAngleAnalyser(IReadOnlyList<double> anglesDeg, double circularMeanDeg)
        {
            _anglesDeg = anglesDeg;
            _circularMeanDeg = circularMeanDeg;
        }

        /// <summary>Signed deviation in (-180, 180] of an angle from the circular mean.</summary>
        private double Deviation(double angleDeg)
        {
            double d = (angleDeg - _circularMeanDeg) % 360.0;
            if (d > 180.0) d -= 360.0;
            if (d <= -180.0) d += 360.0;
            return d;
        }

        /// <summary>
        /// For each sliding window of <paramref name="windowSize"/> consecutive angles, the largest
        /// (Upper) and smallest (Lower) signed deviation from the circular mean.
        /// </summary>
        public (double[] Upper, double[] Lower) ComputeWindowedStatistics(int windowSize)
        {
            if (windowSize < 1)
                throw new ArgumentOutOfRangeException(nameof(windowSize));
            int windows = Math.Max(0, _anglesDeg.Count - windowSize + 1);
            var upper = new double[windows];
            var lower = new double[windows];
            for (int w = 0; w < windows; w++)
            {
                double max = double.MinValue, min = double.MaxValue;
                for (int i = w; i < w + windowSize; i++)
                {
                    double d = Deviation(_anglesDeg[i]);
                    max = Math.Max(max, d);
                    min = Math.Min(min, d);
                }
                upper[w] = max;
                lower[w] = min;
            }
            return (upper, lower);
        }

        /// <summary>
        /// Statistics of the absolute circular change between consecutive angles: mean, standard
        /// deviation, maximum and the number of changes.
        /// </summary>
        public (double MeanDiff, double Std, double Max, int Count) GetDirectionChangeRateStatistics()
        {
            int count = _anglesDeg.Count - 1;
            if (count < 1)
                return (0.0, 0.0, 0.0, 0);
            var diffs = new double[count];
            for (int i = 0; i < count; i++)
            {
                double d = Math.Abs(_anglesDeg[i + 1] - _anglesDeg[i]) % 360.0;
                diffs[i] = d > 180.0 ? 360.0 - d : d;
            }
            double mean = diffs.Average();
            double variance = diffs.Sum(d => (d - mean) * (d - mean)) / count;
            return (mean, Math.Sqrt(variance), diffs.Max(), count);
        }

        /// <summary>
        /// Runs of consecutive angles whose deviation from the circular mean exceeds the threshold,
        /// counted in time steps: the longest run, the mean run and the run still open at the end
        /// of the series (0 when the last angle is within the threshold).
        /// </summary>
        public (double MaxDurationDeg, double MeanDurationDeg, double FinalDurationDeg) GetExceedanceDuration(double thresholdDeg)
        {
            var runs = new List<int>();
            int current = 0;
            foreach (double angle in _anglesDeg)
            {
                if (Math.Abs(Deviation(angle)) > thresholdDeg)
                {
                    current++;
                }
                else if (current > 0)
                {
                    runs.Add(current);
                    current = 0;
                }
            }
            if (current > 0)
                runs.Add(current);
            if (runs.Count == 0)
                return (0.0, 0.0, 0.0);
            return (runs.Max(), runs.Average(), current);
        }
    }
}
