using MELVENIX.Sesam.SifApi.CapacityModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Accumulates principal stress direction vectors into a running angle mean, min and max
    /// (radians) and a bucket histogram of the same angles mapped to degrees.
    /// </summary>
    public class PrincipalStressAngle : IPrincipalStressAngle
    {
        private readonly bool _collectAllAnglesAndDirections;
        private readonly bool _ignorePureStates;
        private readonly double[] _refVector1;
        private readonly double[] _refVector2;
        private readonly double[] _refVector3;
        private readonly double _rotationCorrection;
        private readonly double _degreeCorrection;
        /// <summary>
        /// Lazy so the list is only allocated when collection is enabled and the first angle is
        /// added; AllAnglesAndDirections relies on IsValueCreated to tell whether anything was
        /// recorded.
        /// </summary>
        private readonly Lazy<List<double[]>> _allAnglesAndDirections = new Lazy<List<double[]>>();
        private readonly bool _oneDecimalPlace;
        /// <summary>
        /// With the defaults, 9 buckets of 20 degrees cover 0 to 180 degrees, matching the range
        /// GetAngleInDegreesAndPossiblyMapped produces for the 2D path.
        /// </summary>
        private readonly CircularBucketSystemArray _angleEstimator;

        private static readonly double InvSqrt2 = 1.0 / Math.Sqrt(2.0);
        private static readonly double InvSqrt3 = 1.0 / Math.Sqrt(3.0);
        private static readonly double InvSqrt6 = 1.0 / Math.Sqrt(6.0);

        private const double Tolerance = 1e-6;

        // Default Constructor - collectAllAnglesAndDirections flag is false
        // Uses pre-calculated reference vectors [1/√3, 1/√3, 1/√3]
        public PrincipalStressAngle(bool collectAllAnglesAndDirections = false, bool ignorePureStates = false, int numberOfBuckets = 9, double sizeOfBucket = 20, bool oneDecimalPlace = true)
        {
            _collectAllAnglesAndDirections = collectAllAnglesAndDirections;
            _ignorePureStates = ignorePureStates;
            AngleAccumulated = 0;
            NumberOfAnglesAccumulated = 0;
            // Always 0 here; it is still added to every 2D angle, so a nonzero value would shift
            // the 2D results only.
            _rotationCorrection = 0;
            _degreeCorrection = (180.0 / Math.PI);
            _oneDecimalPlace = oneDecimalPlace;
            _angleEstimator = new CircularBucketSystemArray(numberOfBuckets, sizeOfBucket);

            // These reference vectors are normalized and orthogonal in 3D space
            // This is standard case - this will run much faster because we use pre-set reference vectors, instead of creating orthogonal vectors each time.
            _refVector1 = new double[] { InvSqrt3, InvSqrt3, InvSqrt3 };

            // refVector2 is normalized and orthogonalized against refVector1
            _refVector2 = new double[] {
                -InvSqrt6 * 2.0,
                 InvSqrt6,
                 InvSqrt6
            };

            // refVector3 is computed as cross product of refVector1 × refVector2
            _refVector3 = new double[] {
                0.0,
                -InvSqrt2,
                InvSqrt2
            };
        }

        // Prinicpal stress angle is now extended to also support directions beyond 2D.
        // Assumes first direction found, will be the one used to construct orthogonal reference vectors (refVector1 and refVector2)
        // Extra constructor to support non-standard reference direction, first vector (defines the vectors)
        public PrincipalStressAngle(double[] referenceDirection, bool collectAllAnglesAndDirections = false, bool ignorePureStates = false, int numberOfBuckets = 9, double sizeOfBucket = 20, bool oneDecimalPlace = true)
        {
            if (referenceDirection == null || referenceDirection.Length < 3)
            {
                throw new ArgumentException("PrincipalStressAngle -- referenceDirection must be a 3D vector.", nameof(referenceDirection));
            }

            _collectAllAnglesAndDirections = collectAllAnglesAndDirections;
            _ignorePureStates = ignorePureStates;
            AngleAccumulated = 0;
            NumberOfAnglesAccumulated = 0;
            _rotationCorrection = 0;
            _degreeCorrection = (180.0 / Math.PI);
            _oneDecimalPlace = oneDecimalPlace;
            _angleEstimator = new CircularBucketSystemArray(numberOfBuckets, sizeOfBucket);

            // Normalize the reference direction to create refVector1
            double norm = Math.Sqrt(referenceDirection[0] * referenceDirection[0] +
                                    referenceDirection[1] * referenceDirection[1] +
                                    referenceDirection[2] * referenceDirection[2]);

            // Rejecting near-zero length here keeps the division below from producing infinities
            // or NaN in refVector1.
            if (norm < Tolerance)
            {
                throw new ArgumentException("PrincipalStressAngle -- referenceDirection has zero length.", nameof(referenceDirection));
            }

            // refVector1 is unit length, so its dot product with a unit direction is the cosine of
            // the angle between them; a non-unit direction gives a scaled value that is later
            // clipped to [-1, 1].
            _refVector1 = new double[] {
                referenceDirection[0] / norm,
                referenceDirection[1] / norm,
                referenceDirection[2] / norm
            };

            // Create refVector2 orthogonal to refVector1
            // Start with a non-parallel vector
            double[] temp = Math.Abs(_refVector1[0]) < 0.9 ? new double[] { 1.0, 0.0, 0.0 } : new double[] { 0.0, 1.0, 0.0 };

            // Compute the component of temp in the direction of refVector1
            double dotProduct = temp[0] * _refVector1[0] + temp[1] * _refVector1[1] + temp[2] * _refVector1[2];

            // Subtract that component to find a vector orthogonal to refVector1
            double[] orthogonal = new double[] {
                temp[0] - dotProduct * _refVector1[0],
                temp[1] - dotProduct * _refVector1[1],
                temp[2] - dotProduct * _refVector1[2]
            };

            // Normalize to get refVector2
            norm = Math.Sqrt(orthogonal[0] * orthogonal[0] + orthogonal[1] * orthogonal[1] + orthogonal[2] * orthogonal[2]);
            // temp was picked with |refVector1[0]| < 0.9 or swapped to the y axis, so orthogonal
            // cannot collapse to near zero and this division stays finite.
            _refVector2 = new double[] {
                orthogonal[0] / norm,
                orthogonal[1] / norm,
                orthogonal[2] / norm
            };

            // Compute refVector3 as cross product of refVector1 × refVector2
            _refVector3 = new double[] {
                _refVector1[1] * _refVector2[2] - _refVector1[2] * _refVector2[1],
                _refVector1[2] * _refVector2[0] - _refVector1[0] * _refVector2[2],
                _refVector1[0] * _refVector2[1] - _refVector1[1] * _refVector2[0]
            };
        }

        // Getter for current value
        public double Angle { get; private set; }
        /// <summary>
        /// AngleMin and AngleMax are only meaningful once NumberOfAnglesAccumulated is at least 1;
        /// before that, and after Clear, they read 0.
        /// </summary>
        public double AngleMin { get; private set; }
        public double AngleMax { get; private set; }
        public int NumberOfAnglesAccumulated { get; private set; }
        /// <summary>
        /// Angle is the arithmetic mean of the raw radian angles, so on the 2D path it can be
        /// negative and is not the wrapped histogram angle.
        /// </summary>
        public double AngleDegrees { get { return _degreeCorrection * Angle; } }
        public double AngleDegreesMin { get { return _degreeCorrection * AngleMin; } }
        public double AngleDegreesMax { get { return _degreeCorrection * AngleMax; } }
        public double AngleAccumulated { get; private set; }

        // Function to accumulate angle based on direction
        // Prisncipal stress angle is now extended to also support directions beyond 2D.
        // Direction is now a double[] vector, which can be 2D or 3D.
        // There is an explicit parameter for 2D or 3D direction, to avoid the need for checking direction len().
        public void Accumulate(double[] direction, IPrincipalStressAngle.VectorDimension dim2D)
        {
            // Direction must have at least two components, e.g. [1.0, 1.0] or [1.0, 1.0, 0.0]
            if (direction == null || direction.Length < 2)
            {
                // Only the length is checked here; a 2-component vector passed with a 3D dimension
                // flag is handled below by testing direction.Length, not the flag.
                throw new ArgumentException("PrincipalStressAngle.Accumulate -- Direction must be a 2D or 3D vector with at least two components.", nameof(direction));
            }

            // Check if vector is a zero vector. Then no need to accumulate since it will not contribute to the weighted average.
            // Note, it is OK to handle this explicitly, since we know, the dimension of the direction vector at this point.
            if (Math.Abs(direction[0]) < Tolerance && Math.Abs(direction[1]) < Tolerance)
            {
                // A vector with zero x and y is skipped only if it also has no nonzero third
                // component, so [0, 0, 1] is still accumulated.
                if (direction.Length > 2)
                {
                    if (Math.Abs(direction[2]) < Tolerance)
                        return;
                }
                else
                    return;
            }

            double currentAngle;

            // Check dimension of the direction vector to take the shortcut for 2D, otherwise use 3D method.
            if (dim2D == IPrincipalStressAngle.VectorDimension.VectorDimension2D)
            {
                // Check for trivial cases: pure shear states and pure tension/compression states in 2D
                // Only do this check on 2D vectors (2-component vectors).
                // This does not apply to 3D vectors because even in simple stress states, there can be shear components in the third dimension
                if (_ignorePureStates && CheckIgnoreCriterion(direction))
                {
                    // In 2D this drops any direction lying on an axis, e.g. [1, 0] or [0, 1],
                    // before it reaches the mean or the histogram.
                    return;
                }

                // This shortcut is for 2D stress directions, it will run much faster than the general 3D case
                // This is standard case - this will run much faster because we use pre-set reference vectors (parameterized constructor), instead of creating orthogonal vectors each time.
                currentAngle = InterpretATan2(direction[0], direction[1]) + _rotationCorrection;
                // The 2D angle from Math.Atan lies in (-pi/2, pi/2); it enters the mean unwrapped
                // but is shifted into [0, 180] degrees for the histogram.
                AddToAngleEstimation(currentAngle, direction, true);
                return;
            }
            else
            { 
                // Check for trivial cases: pure shear states and pure tension/compression states before we start the more computationally intensive case with many floating point operations.
                // Note, for 2D vectors, if ignore shear, and shear is 0, then all other components are also 0, and we can skip the rest of the 2D computation.
                // For 3D vectors, we also check if two components are 0, however, the third component may still be non-zero, e.g. [1.0, 0.0, 0.0] or [0.0, 0.0, 1.0].
                if (_ignorePureStates)
                {
                    // Any dimension value other than 2D and 3D lands here and picks the criterion
                    // from the array length instead.
                    if (dim2D != IPrincipalStressAngle.VectorDimension.VectorDimension3D)
                    {
                        // Auto-detect dimension - check if direction has 3 components
                        if (direction.Length > 2)
                        {
                            // Looks like a 3D vector, check with 3D criterion
                            if (CheckIgnoreCriterion3D(direction))
                                return;
                        }
                        else
                        {
                            // Only 2 dimensions, so use 2D criterion
                            if (CheckIgnoreCriterion(direction))
                                return;
                        }
                    }
                    else // dim2D == VectorDimension.VectorDimension3D
                    {
                        // Explicitly marked as 3D, so use 3D criterion
                        if (CheckIgnoreCriterion3D(direction))
                            return;
                    }
                }

                // Uses direction.Length, not dim2D, to decide whether the third component takes
                // part, so extra components beyond the third are ignored.
                var cosAngle = GetCosineAndHandleNumericalPrecisionIssues(direction, direction.Length > 2);

                // Convert the cos(angle) to angle itself.
                double angle;

                // Handle the case where the angle is 90 degrees (π/2 radians)
                // Note that Math.Acos(0) will also return π/2 so, the extra if-else tweek is only to save a tiny bit of computation time. NOT needed correctness reasons.
                if (Math.Abs(cosAngle) < Tolerance)
                {
                    // Gives the same result Math.Acos(0) would, so results do not depend on this
                    // branch.
                    angle = Math.PI / 2;
                }
                else
                {
                    // cos returns 1 for a 0 degree angle
                    angle = Math.Acos(cosAngle); // Computes the angle in [0,pi]
                }

                // The 3D path yields angles in [0, pi], so they are never negative and need no
                // shift before bucketing.
                AddToAngleEstimation(angle, direction, direction.Length < 3);
            }
        }

        // Calculates the cosine of the angle between the direction vector and the reference vector.
        // Also implements a simple fallback mechanism for handling numerical precision issues in special cases.
        // This is generalized for any dimension, direction can be 2D or 3D vector.
        private double GetCosineAndHandleNumericalPrecisionIssues(double[] direction, bool is3D)
        {
            // Compute cos angle naturally and stored in cosinus.
            // The basic formula: cos(angle) is computed by dot(a,b)/(norm(a)*norm(b))=dot(a,b) since the vector a and b are normalized.
            var cosinus = direction[0] * _refVector1[0] +
                            direction[1] * _refVector1[1];

            // For a 2-component direction only the x and y parts of the reference vector are used,
            // so the cosine is taken against that projection.
            if (is3D)
                cosinus += direction[2] * _refVector1[2];

            // Handle the case where the direction is perpendicular to the first reference vector by falling back to the next one.
            if (Math.Abs(cosinus) < Tolerance)
            {
                // The fallback measures against refVector2 instead, so the resulting angle is
                // relative to a different axis than the normal case.
                cosinus = direction[0] * _refVector2[0] +
                            direction[1] * _refVector2[1];

                if (is3D)
                    cosinus += direction[2] * _refVector2[2];

                // Fallback simple mechanism to handle the special case where the direction is also perpendicular to the second reference vector.
                if (Math.Abs(cosinus) < Tolerance)
                {
                    // If all three dot products are near zero, the last small value is kept and
                    // Accumulate turns it into pi/2.
                    cosinus = direction[0] * _refVector3[0] +
                                direction[1] * _refVector3[1];

                    if (is3D)
                        cosinus += direction[2] * _refVector3[2];
                }
            }

            // clip to [-1, 1] to guard against minor numerical errors
            if (cosinus > 1.0)
                return 1.0;

            // Clipping keeps Math.Acos from returning NaN when rounding or a non-unit direction
            // pushes the value past -1 or 1.
            if (cosinus < -1.0)
                return -1.0;

            return cosinus;
        }

        /// <summary>
        /// is2D decides the stored record width: 3 entries [angle, x, y] or 4 entries [angle, x, y,
        /// z].
        /// </summary>
        private void AddToAngleEstimation(double angle, double[] direction, bool is2D)
        {
            // The histogram receives the degree-mapped angle, while the mean, min and max below
            // use the raw radian angle.
            _angleEstimator.IncrementCount(GetAngleInDegreesAndPossiblyMapped(angle));

            if (_collectAllAnglesAndDirections)
            {
                if (is2D)
                {
                    _allAnglesAndDirections.Value.Add(new double[] { angle, direction[0], direction[1] });
                }
                else
                {
                    _allAnglesAndDirections.Value.Add(new double[] { angle, direction[0], direction[1], direction[2] });
                }
            }

            // Add angle
            AngleAccumulated += angle;
            NumberOfAnglesAccumulated++;

            // The first sample seeds min and max directly, so the initial zeros never take part in
            // the Min and Max comparison.
            if (NumberOfAnglesAccumulated == 1)
            {
                Angle = angle;
                AngleMin = angle;
                AngleMax = angle;
            }
            else
            {
                // Example: angles 0.2 and 0.4 give AngleAccumulated 0.6 and Angle 0.3 after the
                // second call.
                Angle = AngleAccumulated / NumberOfAnglesAccumulated;
                AngleMin = Math.Min(AngleMin, angle);
                AngleMax = Math.Max(AngleMax, angle);
            }
        }

        public List<double[]> AllAnglesAndDirections
        {
            get
            {
                // Throws both when collection is off and when it is on but nothing has been
                // accumulated yet; GetMonitoringSummary catches ApplicationException for this
                // case.
                if (_collectAllAnglesAndDirections && _allAnglesAndDirections.IsValueCreated)
                    return _allAnglesAndDirections.Value!;
                else
                    throw new ApplicationException("PrincipalStressAngle.AllAnglesAndDirections - Does not exist or is not value created.");
            }
        }

        /// <summary>
        /// Only resets the running statistics; the bucket counts and the recorded angle list are
        /// kept, so histogram results still include earlier samples.
        /// </summary>
        public void Clear()
        {
            Angle = 0;
            AngleAccumulated = 0;
            AngleMin = 0;
            AngleMax = 0;
            NumberOfAnglesAccumulated = 0;
        }

        // These principal stress direction pairs are ignored, since PrincipalStressAngle for future CapacityParameter calculations
        // will not contribute to the weighted average of the principal stress angle.
        // Note: This could have been wrapped in the InterpretATan2 function, but for future maintainability of 2D/3D code...
        // ...it is better to keep the logic separated.
        // Also, in 3D, could have a situation with pure tension in e.g. x, pure compression in y and pure shear in z. Then it should be included.
        public bool CheckIgnoreCriterion(double[] direction)
        {
            // Returns true if either component is near zero, i.e. one principal direction lies on
            // an axis.
            if (Math.Abs(direction[0]) <= Tolerance || Math.Abs(direction[1]) <= Tolerance)
                return true;

            return false;
        }

        /// <summary>
        /// Ignores a 3D direction only when two of its three components are near zero, so it lies
        /// on a single axis.
        /// </summary>
        public bool CheckIgnoreCriterion3D(double[] direction)
        {
            if ((Math.Abs(direction[0]) <= Tolerance && Math.Abs(direction[1]) <= Tolerance) ||
                (Math.Abs(direction[0]) <= Tolerance && Math.Abs(direction[2]) <= Tolerance) ||
                (Math.Abs(direction[1]) <= Tolerance && Math.Abs(direction[2]) <= Tolerance))
                return true;

            return false;
        }

        public double GetMidpointAngleOfMaxCountBucket()
        {
            // Indexing [0] throws when no bucket has a count, e.g. before any accumulation or when
            // every direction was ignored.
            return GetRoundedResult(_angleEstimator.GetTopKBuckets(1)[0].Midpoint, _oneDecimalPlace);
        }

        public double ComputeWeightedAverageAngle()
        {
            // Returns NaN when no angle has reached the histogram; rounding NaN leaves it NaN.
            return GetRoundedResult(_angleEstimator.ComputeWeightedAverage(), _oneDecimalPlace);
        }

        public double ComputePercentageAroundMaxCountBucket()
        {
            // The +/-10 degree window is measured between bucket midpoints, so with 20 degree
            // buckets only the peak bucket itself falls inside it.
            return GetRoundedResult(_angleEstimator.ComputePercentageAroundHighestBucket(10), _oneDecimalPlace);
        }

        private static double GetRoundedResult(double nonRoundedValue, bool oneDecimalPlace)
        {
            if (oneDecimalPlace)
            {
                // Round to one decimal place
                return Math.Round(nonRoundedValue, 1);
            }
            else
            {
                // No rounding
                return nonRoundedValue;
            }
        }

        // Helper Function to convert the angle from radians to degrees and possibly map it to the range [0, 180] degrees.
        public static double GetAngleInDegreesAndPossiblyMapped(double angleInRadians)
        {
            // Convert radians to degrees.
            var angleInDegrees = (angleInRadians / Math.PI) * 180;

            // If the angle is negative, shift it by 180 degrees.
            if (angleInDegrees < 0)
            {
                // Example: -30 degrees becomes 150; inputs at or above 0 pass unchanged, so 3D
                // angles up to 180 degrees stay as they are.
                angleInDegrees += 180;
            }

            return angleInDegrees;
        }

        /// <summary>
        /// Despite the name, this uses Math.Atan(y / x), which returns (-pi/2, pi/2) and loses the
        /// quadrant; x = 0 gives +/-pi/2 or NaN for 0/0.
        /// </summary>
        public static double InterpretATan2(double x, double y)
        {
            return Math.Atan(y / x);
        }

        /// <summary>
        /// Generates a formatted summary of a PrincipalStressAngle instance's monitoring data,
        /// including key statistics and distribution information.
        /// </summary>
        /// <param name="psa">The PrincipalStressAngle instance to report on</param>
        /// <param name="includeDetailedStats">If true, includes detailed statistics in the summary</param>
        /// <param name="formatCulture">Culture to use for number formatting (null uses invariant)</param>
        /// <returns>A nicely formatted string summarizing the monitoring statistics</returns>
        public static string GetMonitoringSummary(
            IPrincipalStressAngle psa,
            bool includeDetailedStats = false,
            System.Globalization.CultureInfo? formatCulture = null)
        {
            if (psa == null)
                throw new ArgumentNullException(nameof(psa), "PrincipalStressAngle instance cannot be null");

            var culture = formatCulture ?? System.Globalization.CultureInfo.InvariantCulture;
            var sb = new StringBuilder();

            // Add header
            sb.AppendLine("PRINCIPAL STRESS ANGLE MONITORING SUMMARY");
            sb.AppendLine("-----------------------------------------");

            // Basic statistics
            sb.AppendLine($"Number of angles accumulated: {psa.NumberOfAnglesAccumulated}");

            // Returning early avoids the histogram calls, which throw or yield NaN when nothing
            // has been accumulated.
            if (psa.NumberOfAnglesAccumulated == 0)
            {
                sb.AppendLine("No angle data available.");
                return sb.ToString();
            }

            // Add core angle information
            sb.AppendLine($"Average angle: {psa.AngleDegrees.ToString("F1", culture)} deg ({psa.Angle.ToString("F4", culture)} rad)");
            sb.AppendLine($"Angle range: [{psa.AngleDegreesMin.ToString("F1", culture)}, {psa.AngleDegreesMax.ToString("F1", culture)}] deg");

            // Add distribution statistics
            sb.AppendLine($"Most frequent angle (bucket midpoint): {psa.GetMidpointAngleOfMaxCountBucket().ToString("F1", culture)} deg");
            sb.AppendLine($"Weighted average angle: {psa.ComputeWeightedAverageAngle().ToString("F1", culture)} deg");
            sb.AppendLine($"Concentration around max bucket (+/-10 deg): {psa.ComputePercentageAroundMaxCountBucket().ToString("F1", culture)}%");

            // Add detailed statistics if requested
            if (includeDetailedStats)
            {
                sb.AppendLine();
                sb.AppendLine("DETAILED STATISTICS");
                sb.AppendLine("-------------------");

                // Detailed angle information
                sb.AppendLine($"Total accumulated angle: {psa.AngleAccumulated.ToString("F4", culture)} rad");
                
                // Add information about recorded angles and directions only if detailed tracking is enabled
                try
                {
                    // This property throws ApplicationException when collection is off or empty,
                    // which the catch below turns into a text line.
                    var recordedAngles = psa.AllAnglesAndDirections;
                    if (recordedAngles != null && recordedAngles.Count > 0)
                    {
                        sb.AppendLine();
                        sb.AppendLine("RECORDED ANGLES AND DIRECTIONS");
                        sb.AppendLine("------------------------------");
                        sb.AppendLine("Format: [Angle (rad), X, Y, Z]");
                        
                        // Limit to 10 entries to avoid overly long output
                        int displayCount = Math.Min(recordedAngles.Count, 10);
                        for (int i = 0; i < displayCount; i++)
                        {
                            var entry = recordedAngles[i];
                            string formattedEntry;
                            
                            // Records have 3 entries from the 2D path and 4 from the 3D path; the
                            // 3-entry form prints no Z.
                            if (entry.Length == 3)
                            {
                                formattedEntry = $"[{entry[0].ToString("F4", culture)}, {entry[1].ToString("F4", culture)}, {entry[2].ToString("F4", culture)}]";
                            }
                            else
                            {
                                formattedEntry = $"[{entry[0].ToString("F4", culture)}, {entry[1].ToString("F4", culture)}, {entry[2].ToString("F4", culture)}, {entry[3].ToString("F4", culture)}]";
                            }
                            
                            sb.AppendLine(formattedEntry);
                        }
                        
                        if (recordedAngles.Count > 10)
                        {
                            sb.AppendLine($"... and {recordedAngles.Count - 10} more entries");
                        }
                    }
                }
                catch (ApplicationException)
                {
                    sb.AppendLine("Detailed angle and direction data not available.");
                }
            }
            
            return sb.ToString();
        }
    }
}
