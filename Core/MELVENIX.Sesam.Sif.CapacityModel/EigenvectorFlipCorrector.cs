using MELVENIX.Sesam.SifApi.CapacityModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Corrects eigenvector 180-degree sign flips between load cases in accumulated
    /// principal stress angles. Principal stress axes are bidirectional eigenvectors,
    /// so when the eigenvalue solver produces an opposite-sign eigenvector for the same
    /// direction across load cases, the arithmetic mean cancels both. This class detects
    /// and corrects any such 180-degree flips by comparing the eigenvalue assignment
    /// (which principal component is dominant) against the measured angle.
    /// </summary>
    public static class EigenvectorFlipCorrector
    {
        /// <summary>
        /// Corrects eigenvector 180-degree flips between load cases in accumulated
        /// principal stress angles. Returns <c>(corrected angles, flip count)</c>.
        /// Hot spots without raw results are left unchanged. Hot spots with equal angle
        /// and result counts are corrected angle by angle. Hot spots with mismatched counts
        /// have their angles rebuilt from the raw hot spot results.
        /// </summary>
        public static (SortedDictionary<int, IAngleAnalysis>, int FlipCount) CorrectEigenvectorFlips(
            SortedDictionary<int, IAngleAnalysis> existing,
            SortedDictionary<int, List<HotSpotFinalResult>> hotSpotFinalResults)
        {
            var corrected = new SortedDictionary<int, IAngleAnalysis>();
            var flipCount = 0;

            foreach (var (key, angleAnalysis) in existing)
            {
                // Hot spots with no raw results pass through unchanged and add nothing to the flip
                // count.
                if (!hotSpotFinalResults.TryGetValue(key, out var rawResults))
                {
                    corrected[key] = angleAnalysis;
                    continue;
                }

                var angles = angleAnalysis.GetAllAnglesDeg();

                if (angles.Count != rawResults.Count)
                {
                    // Angle entries refer to fixed elements, but raw results refer to element and masterNode pairs.
                    // The most extreme hot spot result for a fixed element may be different for each master node.
                    // The angles are therefore rebuilt directly from the raw hot spot results.
                    var rebuilt = new AngleAnalysis();
                    // The rebuild reports its own flip count, which is added to the total; the
                    // tolerance passed here is the value this path uses.
                    flipCount += rebuilt.AccumulateFromHotSpotResults(rawResults, 1e-10);
                    corrected[key] = rebuilt;
                    continue;
                }

                // Angles and raw results are paired by position, so index i of each must describe
                // the same load case.
                var fixed_ = new AngleAnalysis();
                for (var i = 0; i < rawResults.Count; i++)
                {
                    var postSumDeg = angles[i];
                    var result = rawResults[i];
                    // ListA is read as xx, yy, xy in that order, so it must hold at least three
                    // components.
                    var xx = result.StressComponents.ListA[0];
                    var yy = result.StressComponents.ListA[1];
                    var xy = result.StressComponents.ListA[2];

                    // Eigenvalue-based principal assignment: which component is dominant?
                    var angleRad = 0.5 * Math.Atan2(2.0 * xy, xx - yy);
                    var angleDeg = angleRad * (180.0 / Math.PI);
                    var halfDif = 0.5 * (xx - yy);
                    var r = Math.Sqrt(halfDif * halfDif + xy * xy);
                    var halfSum = 0.5 * (xx + yy);
                    // These are the in-plane principal stresses, centre plus and minus the Mohr
                    // radius; for xx=2, yy=0, xy=1 the radius is about 1.414, so s2 is about 2.414
                    // and s3 is about -0.414.
                    var s2 = halfSum + r;
                    var s3 = halfSum - r;

                    // |s3| > |s2|  ⟹  angle axis belongs to the minor direction  ⟹  conjugate is correct
                    var correctedDeg = angleDeg;
                    // When the minor principal stress has the larger magnitude, the dominant axis
                    // is perpendicular to the atan2 axis, so the angle is turned 90 degrees while
                    // staying within the range -90 to 90.
                    if (Math.Abs(s3) > Math.Abs(s2))
                        correctedDeg = angleDeg > 0.0 ? angleDeg - 90.0 : angleDeg + 90.0;

                    var flippedDeg = postSumDeg;
                    // A distance over 90 degrees means the stored angle points the opposite way
                    // along the same axis; turning it by 180 degrees lines it up with the
                    // reference while keeping the axis.
                    if (CircularMathFunctions.CircularDistance(postSumDeg, correctedDeg) > 90.0)
                    {
                        flippedDeg = postSumDeg >= 0.0 ? postSumDeg - 180.0 : postSumDeg + 180.0;
                        flipCount++;
                    }

                    var radians = flippedDeg * (Math.PI / 180.0);
                    // The angle is stored as a unit vector so that later averaging is done on
                    // vectors rather than on raw degrees.
                    fixed_.Accumulate(new[] { Math.Cos(radians), Math.Sin(radians) });
                }

                corrected[key] = fixed_;
            }

            return (corrected, flipCount);
        }
    }
}
