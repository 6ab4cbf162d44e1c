namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using MELVENIX.Sesam.Sif.CapacityModel;
    using MELVENIX.Sesam.SifApi.CapacityModel;

    /// <summary>
    /// Monitors principal stress directions for screened elements to verify whether they remain broadly aligned during fatigue evaluation.
    /// </summary>
    public class PrincipalStressAngleMonitor
    {
        /// <summary>
        /// One analyzer per element and result point pair, created on first use.
        /// </summary>
        private readonly Dictionary<(int ElementId, int ResultPointId), PrincipalStressAngle> monitoredPoints = new();
        private readonly Action<string, bool> logAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrincipalStressAngleMonitor"/> class.
        /// </summary>
        /// <param name="logAction">Logging action (message, appendNewLine).</param>
        public PrincipalStressAngleMonitor(Action<string, bool> logAction)
        {
            this.logAction = logAction ?? throw new ArgumentNullException(nameof(logAction));
        }

        /// <summary>
        /// Accumulates a principal stress direction for a specific element and result point.
        /// </summary>
        /// <param name="internalElementId">Internal element ID.</param>
        /// <param name="resultPointId">Result point identifier.</param>
        /// <param name="direction">Principal stress direction vector (first entry is taken as the 1D direction).</param>
        public void AccumulateDirection(int internalElementId, int resultPointId, double[] direction)
        {
            var key = (internalElementId, resultPointId);

            if (!this.monitoredPoints.TryGetValue(key, out var analyzer))
            {
                // Every analyzer uses the same fixed settings, so all points are judged against
                // one criterion.
                analyzer = new PrincipalStressAngle(false, false, 9, 20.0, true);
                this.monitoredPoints[key] = analyzer;
            }

            analyzer.Accumulate(direction, direction.Length == 2 ? IPrincipalStressAngle.VectorDimension.VectorDimension2D : IPrincipalStressAngle.VectorDimension.VectorDimension3D);
        }

        /// <summary>
        /// Checks all monitored element/result points against the screening criterion and logs any violations.
        /// </summary>
        public void CheckCriterionAndLogViolations()
        {
            // A point is flagged when less than 90% of its directions fall in the dominant bucket,
            // matching the 10° wording in the warning.
            const double threshold = 90.0;

            foreach (var kvp in this.monitoredPoints)
            {
                var (elementId, resultPointId) = kvp.Key;
                var angleAnalyzer = kvp.Value;

                // A single direction cannot show scatter, so points with fewer than two are
                // skipped.
                if (angleAnalyzer.NumberOfAnglesAccumulated < 2)
                {
                    continue;
                }

                var percentageAroundMaxDirection = angleAnalyzer.ComputePercentageAroundMaxCountBucket();

                if (percentageAroundMaxDirection < threshold)
                {
                    this.LogViolation(elementId, resultPointId, percentageAroundMaxDirection, angleAnalyzer);
                }
            }
        }

        /// <summary>
        /// Clears all accumulated data.
        /// </summary>
        public void Clear() => this.monitoredPoints.Clear();

        private void LogViolation(int elementId, int resultPointId, double percentage, PrincipalStressAngle angleAnalyzer)
        {
            double dominantAngle = angleAnalyzer.GetMidpointAngleOfMaxCountBucket();

            var message = string.Format(
                CultureInfo.InvariantCulture,
                "Principal stress direction criterion violated for element {0}, result point {1}. " +
                "Only {2:F1}% of directions are within 10° of the dominant direction ({3:F1}°).",
                elementId,
                resultPointId,
                percentage,
                dominantAngle);

            try
            {
                // Failures while logging are swallowed so a warning can never stop the fatigue
                // evaluation.
                this.logAction.Invoke("**WARNING**: " + message, false);
            }
            catch (Exception)
            {
                // Ignore logging errors
            }
        }
    }
}
