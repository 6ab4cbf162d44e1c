/*
 * Turns element stresses sampled along a left and a right line out from an axis into one averaged
 * plane stress state, plus a thickness times length product, for an axial compression capacity
 * check. The constructor validates the input and works out an average element thickness for each
 * segment between neighbouring positions on each side. It then hands everything to
 * StressIdealization. That method averages the centre segment stresses, weighted by its length,
 * and adds length-weighted averages of further side segments up to half of each side's geometry
 * width. Scratch arrays are reused between these steps, so their order matters.
 */
using QuantityTypes;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using System.Globalization;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.Sif.Json;
using Geometry = MELVENIX.Sesam.Sif.Json.Geometry;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Methods for setup of constant axial stress
    /// </summary>
    public static class UlsStressIdealizerFactory
    {
        /// <summary>
        /// Create an UlsConstantStressIdealizer - the settings for constant axial stress
        /// </summary>
        public static IUlsStressIdealizer Create(
            bool complex,
            Geometry leftSideGeometry,
            Geometry rightSideGeometry,
            CoreDefinitions.ElementSide elementSide,
            SortedDictionary<int, ISesamCoreElement> sortedListOfSesamCoreElements,
            SortedDictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<double, List<IElementIdAndStressForce>>> elementStresses,
            EngineeringTolerances tolerances,
            SortedDictionary<int, int> internalExternalElementMap)
        {
            // Only builds the constant stress idealizer and returns it through the interface; all
            // validation and computation happen in that constructor.
            return new UlsConstantStressIdealizer(complex, leftSideGeometry, rightSideGeometry, elementSide,
                sortedListOfSesamCoreElements, elementStresses, tolerances, internalExternalElementMap);
        }
    }

    /// <summary>
    /// Idealized stress condition for axial compression on a stress line.
    /// </summary>
    public class UlsConstantStressIdealizer : IUlsStressIdealizer
    {
        /// <summary>
        /// Chooses whether the centre segment stresses are summed with the two-sided or the
        /// one-sided routine in GetTheZeroSegmentContribution; any other value makes that method
        /// throw.
        /// </summary>
        readonly CentreSegmentHandlingEnum _centreSegmentHandling;

        /// <summary>
        /// Find the idealized stress condition.
        /// </summary>
        public UlsConstantStressIdealizer(
            bool complex,
            Geometry leftSideGeometry,
            Geometry rightSideGeometry,
            CoreDefinitions.ElementSide elementSide,
            SortedDictionary<int, ISesamCoreElement> sortedListOfSesamCoreElements,
            SortedDictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<double, List<IElementIdAndStressForce>>> elementStresses,
            EngineeringTolerances tolerances,
            SortedDictionary<int, int> internalExternalElementMap)
        {
            // Validation runs first, so the later lookups of the Left and Right keys cannot fail
            // on a missing side and every off-axis stress has Sigxx, Sigyy and Tauxy as its first
            // three components.
            Check(elementStresses, elementSide);

            // Check has already limited elementSide to Inside or MidPos, so Inside gives 3
            // components and MidPos gives 6; this count sizes every stress vector below.
            int numberOfStressComponents = elementSide == CoreDefinitions.ElementSide.Inside ? 3 : 6;

            // Per side, maps a segment's start position to the average thickness of the elements
            // shared by that segment's two end positions.
            SortedDictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<double, double>> sideSegmentThicknesses = [];
            foreach (KeyValuePair<UlsThisModelEnums.UlsAxisSide, SortedDictionary<double, List<IElementIdAndStressForce>>> side in elementStresses)
            {
                // On-axis data, when present, gets no thickness table; StressIdealization reads
                // only the Left and Right entries.
                if (side.Key != UlsThisModelEnums.UlsAxisSide.OnAxis)
                {
                    sideSegmentThicknesses.Add(side.Key, ComputeSegmentThicknesses(sortedListOfSesamCoreElements, side, tolerances,
                        internalExternalElementMap));
                }
            }

            // The result is computed once here and exposed read-only through ConstantLineStress.
            ConstantLineStress = StressIdealization(_centreSegmentHandling, numberOfStressComponents, complex, leftSideGeometry, rightSideGeometry,
                elementStresses, sideSegmentThicknesses, tolerances);
        }

        /// <summary>
        /// Averaged plane stress state of the stress line, together with the average segment
        /// thickness times the total segment length.
        /// </summary>
        public ConstantLinePlaneStressState ConstantLineStress { get; }

        /// <summary>
        /// Find the idealized stress condition.
        /// </summary>
        static ConstantLinePlaneStressState StressIdealization(
            CentreSegmentHandlingEnum centreSegmentHandling,
            int numberOfStressComponents,
            bool complex,
            Geometry leftSideGeometry,
            Geometry rightSideGeometry,
            SortedDictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<double, List<IElementIdAndStressForce>>> elementStresses,
            SortedDictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<double, double>> sideSegmentThicknesses,
            EngineeringTolerances tolerances)
        {
            // Holds the length-weighted centre result, and is later reused as scratch by the
            // side-segment pass.
            double[] averageStressesReal = new double[numberOfStressComponents];
            // Scratch sum of the raw stresses for one segment before scaling.
            double[] averageStressesRealContribution = new double[numberOfStressComponents];
            double[] averageStressesImag;
            double[] averageStressesImagContribution;
            if (complex)
            {
                averageStressesImagContribution = new double[numberOfStressComponents];
                averageStressesImag = new double[numberOfStressComponents];
            }
            else
            {
                // For real-only data the imaginary arrays are empty and are never indexed, because
                // every imaginary step is guarded by complex.
                averageStressesImagContribution = [];
                averageStressesImag = [];
            }

            // Check guarantees both keys exist, so these lookups cannot throw.
            SortedDictionary<double, List<IElementIdAndStressForce>> leftSide = elementStresses[UlsThisModelEnums.UlsAxisSide.Left];
            SortedDictionary<double, List<IElementIdAndStressForce>> rightSide = elementStresses[UlsThisModelEnums.UlsAxisSide.Right];

            // The first, smallest key on each side is the on-axis point; both sides must start at
            // the same point within tolerance or the idealization is rejected.
            double zeroPositionLeft = leftSide.Keys.First();
            double zeroPositionRight = rightSide.Keys.First();
            if (Math.Abs(zeroPositionLeft - zeroPositionRight) >= tolerances.Tolerance) { throw new SesamCoreUlsCapacityModelException($"UlsStressIdealizerSegments.StressIdealization -- On-axis position is not the same point"); }

            // Also fixes the component order reported in the result: it is taken from the first
            // stress found on the left side.
            CoreDefinitions.RdstressCompRef[] stressState = CheckStressStates(leftSide, rightSide);

            // Sorted positions from the on-axis point outwards; index 0 is the axis, index 1 is
            // the end of the centre segment on that side.
            double[] xLeft = [.. leftSide.Keys];
            double[] xRight = [.. rightSide.Keys];
            // At least two positions per side are needed because the centre segment reads indices
            // 0 and 1 and the side lengths read index 1.
            if (xLeft.Length < 2 || xRight.Length < 2) { throw new SesamCoreUlsCapacityModelException("UlsStressIdealizerSegments.StressIdealization -- Illegal side cross-sections. There are not enough elements to create a stress idealization."); }
            
            // Each array has one entry per segment, so its length is the position count minus one,
            // and at least one.
            double[] leftSideThicknesses = [.. sideSegmentThicknesses[UlsThisModelEnums.UlsAxisSide.Left].Values];
            double[] rightSideThicknesses = [.. sideSegmentThicknesses[UlsThisModelEnums.UlsAxisSide.Right].Values];

            // Half the geometry width plus a small tolerance bounds how far from the axis stresses
            // are taken. For example, a width of 2.0 and a tolerance of 0.01 give 1.01.
            double sideLength = leftSideGeometry.Width * 0.5 + tolerances.SegmentLengthTolerance;
            double sideLengthRight = rightSideGeometry.Width * 0.5 + tolerances.SegmentLengthTolerance;

            // The total length of the two side segments (left and right segments)
            double totalSegmentLength = Math.Min(sideLength, xLeft[^1]) + Math.Min(sideLengthRight, xRight[^1]);

            // The total contribution from the two side segments (left and right segments)
            double contributionFromSideSegments = xLeft[1] + xRight[1];

            // Idealised internal force computed from average force idealised over cross-section thickness;
            // a side with one segment (two positions) counts its only thickness twice
            double averageSegmentThickness = (leftSideThicknesses[0] + leftSideThicknesses[Math.Min(1, leftSideThicknesses.Length - 1)] + rightSideThicknesses[0] + rightSideThicknesses[Math.Min(1, rightSideThicknesses.Length - 1)]) / 4.0;

            // First segment, the centre segment
            int numberOfStressComponentContributions = 0;
            // Positions 0 and 1 on both sides form the centre segment; its summed stresses and
            // contribution count land in the contribution arrays.
            GetTheZeroSegmentContribution(centreSegmentHandling, 0, 2, ref numberOfStressComponentContributions, xLeft, leftSide, xRight, rightSide, 
                complex, numberOfStressComponents, averageStressesRealContribution, averageStressesImagContribution);
            // Weights the centre sums by (xLeft[1] + xRight[1]) / totalSegmentLength and divides
            // by the contribution count, writing into averageStressesReal and averageStressesImag.
            // For example, centre ends at 0.2 and 0.3 with a total of 1.0 and 4 contributions give
            // a scale of 0.125.
            HandleTheSegmentContribution(complex, numberOfStressComponents, numberOfStressComponentContributions, totalSegmentLength,
                contributionFromSideSegments, averageStressesRealContribution, averageStressesImagContribution, averageStressesReal, averageStressesImag);

            // Convert
            double[] averageStressesRealArray = [.. new List<double>(averageStressesReal)];
            // Copies are needed because the side-segment calls below pass averageStressesReal and
            // averageStressesImag as scratch output and would overwrite the centre result; the
            // side contributions are accumulated into these copies instead.
            double[] averageStressesImagArray = complex ? [.. new List<double>(averageStressesImag)] : [];

            // Now the segments at left and right sides, if necessary
            if (xLeft[1] < sideLength)
            {
                // Runs only when the centre segment ends before the side limit, meaning there is
                // still length left on this side to cover.
                GetTheSideSegmentContribution(averageStressesRealArray, averageStressesImagArray, sideLength, totalSegmentLength,
                    xLeft, leftSide, complex, numberOfStressComponents, averageStressesRealContribution, averageStressesImagContribution,
                    averageStressesReal, averageStressesImag);
            }

            // Same as the left side, using the right side's own width limit.
            if (xRight[1] < sideLengthRight)
            {
                GetTheSideSegmentContribution(averageStressesRealArray, averageStressesImagArray, sideLengthRight, totalSegmentLength,
                    xRight, rightSide, complex, numberOfStressComponents, averageStressesRealContribution, averageStressesImagContribution,
                    averageStressesReal, averageStressesImag);
            }

            if (complex)
            {
                // The second argument multiplies the average thickness of the first two segments
                // per side by the covered length. For example, thicknesses 10, 12, 11 and 11
                // average 11; over a length of 0.8 this gives 8.8.
                return new ConstantLinePlaneStressState(true, averageSegmentThickness *
                    totalSegmentLength, averageStressesRealArray, averageStressesImagArray, stressState);
            }

            return new ConstantLinePlaneStressState(false, averageSegmentThickness *
                totalSegmentLength, averageStressesRealArray, stressState);
        }

        /// <summary>
        /// Requires all stresses on both lines to share the same first three stress components. The
        /// first stress met on the left side sets the reference list, and every later stress is
        /// compared with it.
        /// </summary>
        static CoreDefinitions.RdstressCompRef[] CheckStressStates(
            SortedDictionary<double, List<IElementIdAndStressForce>> leftSide,
            SortedDictionary<double, List<IElementIdAndStressForce>> rightSide)
        {
            // Check that the element stress components are equal along the entire stress line.
            bool notInitiated = true;
            // Filled once from the very first stress; the returned array is that stress's full
            // component list.
            List<CoreDefinitions.RdstressCompRef> stressComponents = [];
            // Left runs before right, and notInitiated is passed by ref, so the right side is
            // compared with the reference taken from the left side.
            CheckStressStateAtSide(ref notInitiated, stressComponents, leftSide, "left");
            CheckStressStateAtSide(ref notInitiated, stressComponents, rightSide, "right");
            return [.. stressComponents];
        }

        /// <summary>
        /// Walks positions in ascending order and, within each position, stresses in list order,
        /// throwing at the first mismatch.
        /// </summary>
        static void CheckStressStateAtSide(
            ref bool notInitiated,
            List<CoreDefinitions.RdstressCompRef> stressComponents,
            SortedDictionary<double, List<IElementIdAndStressForce>> side,
            string sideName)
        {
            // Positions are visited from the axis outwards because the dictionary is sorted.
            foreach (KeyValuePair<double, List<IElementIdAndStressForce>> item in side)
            {
                foreach (IElementIdAndStressForce stress in item.Value)
                {
                    // Only the very first stress reaches this branch; later ones are compared
                    // against it.
                    if (notInitiated)
                    {
                        stressComponents.AddRange(stress.StressComponents);
                        notInitiated = false;
                    }
                    else
                    {
                        // The loop runs over the reference list's length, but only the first three
                        // components, the plane stress ones, are compared; later entries are not
                        // checked.
                        for (int i = 0; i < stressComponents.Count; i++)
                        {
                            if (i < 3 && stressComponents[i] != stress.StressComponents[i]) { throw new SesamCoreUlsCapacityModelException($"UlsConstantStressIdealizer.CheckStressStateAtSide -- Unequal stress components along the stress {sideName} line, component A = {stressComponents[i]}, component B = {stress.StressComponents}"); }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds length-weighted averages of the segments beyond the centre on one side. Each
        /// segment runs from positions[i] to positions[i+1], clipped at sideOffAxisLength, and the
        /// loop stops at the limit. stressesReal and stressesImag receive raw sums,
        /// averageStressesRealContribution and averageStressesImagContribution the scaled segment,
        /// and averageStressesReal and averageStressesImag collect the running total.
        /// </summary>
        static void GetTheSideSegmentContribution(
            double[] averageStressesReal,
            double[] averageStressesImag,
            double sideOffAxisLength,
            double totalSegmentLength,
            IReadOnlyList<double> positions,
            SortedDictionary<double, List<IElementIdAndStressForce>> side,
            bool complex,
            int numberOfStressComponents,
            double[] stressesReal,
            double[] stressesImag,
            double[] averageStressesRealContribution,
            double[] averageStressesImagContribution)
        {
            // Index 1 is where the centre segment ends, so side segments start there and the
            // centre is not counted twice.
            const int firstPosition = 1;
            // Example with positions 0, 0.2, 0.5, 0.9 and a limit of 0.6: i=1 gives length 0.3;
            // i=2 gives min(0.6, 0.9) - 0.5 = 0.1, and then the loop stops because 0.9 >= 0.6.
            for (int i = firstPosition; i < (positions.Count - 1); i++)
            {
                int numberOfStressComponentContributions = 0;

                // Clipping at the limit lets the last segment count only its part inside the side
                // length, and Max(0.0, …) keeps the length from going negative when the segment
                // starts beyond the limit.
                double segmentLength = Math.Max(0.0, Math.Min(sideOffAxisLength, positions[i + 1]) - positions[i]);

                 // A zero-length segment adds nothing and would give a zero scale, so the pass
                 // ends there.
                 if (!(segmentLength > 0.0)) { break; }

                // Sums the stresses at positions i and i+1 on this side and resets the
                // contribution counter for each segment, so each segment is averaged on its own.
                GetTheSegmentContribution(i, 2, ref numberOfStressComponentContributions, positions, side, complex,
                    numberOfStressComponents, stressesReal, stressesImag);
                HandleTheSegmentContribution(complex, numberOfStressComponents, numberOfStressComponentContributions, totalSegmentLength,
                    segmentLength, stressesReal, stressesImag, averageStressesRealContribution, averageStressesImagContribution);

                // Accumulate the side segments contribution
                CapacityModelHelpers.VectorAccumulateToResult(numberOfStressComponents, averageStressesRealContribution, averageStressesReal);
                // Imaginary parts are accumulated only for complex data, because the imaginary
                // arrays are empty otherwise.
                if (complex)
                {
                    CapacityModelHelpers.VectorAccumulateToResult(numberOfStressComponents, averageStressesImagContribution, averageStressesImag);
                }

                // To be sure to have 2 complete elements at off-axis positions when stress data has centre segment element contributions
                if (positions[i + 1] >= sideOffAxisLength) { break;}
            }
        }

        /// <summary>
        /// Sums the stresses of one side over numberOfPositions consecutive positions starting at
        /// firstPosition. It zeroes the output vectors first and counts every element stress that
        /// contributes.
        /// </summary>
        static void GetTheSegmentContribution(
            int firstPosition,
            int numberOfPositions,
            ref int numberOfStressComponentContributions,
            IReadOnlyList<double> positions,
            SortedDictionary<double, List<IElementIdAndStressForce>> side,
            bool complex,
            int numberOfStressComponents,
            double[] stressesReal,
            double[] stressesImag)
        {
            // Real part
            CapacityModelHelpers.InitializeVector(numberOfStressComponents, stressesReal);
            // Counts go through the caller's counter, which HandleTheSegmentContribution later
            // uses as the divisor.
            GetRealStressContributionsOneSided(firstPosition, numberOfPositions, ref numberOfStressComponentContributions, positions, 
                side, numberOfStressComponents, stressesReal);

            // Imaginary part
            if (complex)
            {
                CapacityModelHelpers.InitializeVector(numberOfStressComponents, stressesImag);
                // Uses a separate counter so the real and imaginary counts can be compared; a
                // mismatch means the complex data is inconsistent.
                int numberOfImagStressComponentContributions = 0;
                GetImagStressContributionsOneSided(firstPosition, numberOfPositions, ref numberOfImagStressComponentContributions,
                    positions, side, numberOfStressComponents, stressesImag);

                // Consistent data?
                if (numberOfStressComponentContributions != numberOfImagStressComponentContributions)
                {
                    throw new SesamCoreUlsCapacityModelException($"UlsStressIdealizerSegments.GetTheSegmentContribution -- Not equal number of real and imag stress contributions.");
                }
            }
        }

        /// <summary>
        /// Sums the centre segment stresses from both sides over the given positions. Both the
        /// two-sided and the one-sided route add all left and all right entries at those positions
        /// into one vector and one counter. The on-axis position is a key in both sides, so the
        /// elements there are counted once from each side.
        /// </summary>
        static void GetTheZeroSegmentContribution(
            CentreSegmentHandlingEnum centreSegmentHandling,
            int firstPosition,
            int numberOfPositions,
            ref int numberOfStressComponentContributions,
            IReadOnlyList<double> leftPositions,
            SortedDictionary<double, List<IElementIdAndStressForce>> leftSide,
            IReadOnlyList<double> rightPositions,
            SortedDictionary<double, List<IElementIdAndStressForce>> rightSide,
            bool complex,
            int numberOfStressComponents,
            double[] stressesReal,
            double[] stressesImag)
        {
            // Real part
            CapacityModelHelpers.InitializeVector(numberOfStressComponents, stressesReal);
            // Two-sided visits left and right at each position index in a single loop.
            if(centreSegmentHandling == CentreSegmentHandlingEnum.TwoSided)
            {
                GetRealStressContributionsTwoSided(firstPosition, numberOfPositions, ref numberOfStressComponentContributions,
                    leftPositions, leftSide, rightPositions, rightSide, numberOfStressComponents, stressesReal);
            }
            else if(centreSegmentHandling == CentreSegmentHandlingEnum.OneSided)
            {
                // One-sided accepts only an even number of positions; the centre call always
                // passes 2.
                if(numberOfPositions % 2 == 0)
                {
                    // Both calls add into the same vector and counter, so the right-side sums are
                    // added on top of the left-side sums.
                    GetRealStressContributionsOneSided(firstPosition, numberOfPositions, ref numberOfStressComponentContributions,
                        leftPositions, leftSide, numberOfStressComponents, stressesReal);
                    GetRealStressContributionsOneSided(firstPosition, numberOfPositions, ref numberOfStressComponentContributions,
                        rightPositions, rightSide, numberOfStressComponents, stressesReal);
                }
                else
                {
                    throw new SesamCoreUlsCapacityModelException($"UlsStressIdealizerSegments.GetTheZeroSegmentContribution -- " +
                        $"Illegal number of centre segment positions: { numberOfPositions.ToString(CultureInfo.InvariantCulture)}");
                }
            }
            else
            {
                // Reached only for a handling value outside the two known members.
                throw new SesamCoreUlsCapacityModelException($"UlsStressIdealizerSegments.GetTheZeroSegmentContribution -- " +
                    $"Unknown centre segment handling method: { centreSegmentHandling.ToString()}");
            }

            // Imaginary part
            if (complex)
            {
                CapacityModelHelpers.InitializeVector(numberOfStressComponents, stressesImag);
                // Compared with the real count after summing, to catch data where the real and
                // imaginary stress lists differ in size.
                int numberOfImagStressComponentContributions = 0;
                if (centreSegmentHandling == CentreSegmentHandlingEnum.TwoSided)
                {
                    GetImagStressContributionsTwoSided(firstPosition, numberOfPositions, ref numberOfImagStressComponentContributions,
                        leftPositions, leftSide, rightPositions, rightSide, numberOfStressComponents, stressesImag);
                }
                else if (centreSegmentHandling == CentreSegmentHandlingEnum.OneSided)
                {
                    GetImagStressContributionsOneSided(firstPosition, numberOfPositions, ref numberOfStressComponentContributions,
                        leftPositions, leftSide, numberOfStressComponents, stressesReal);
                    GetImagStressContributionsOneSided(firstPosition, numberOfPositions, ref numberOfStressComponentContributions,
                        rightPositions, rightSide, numberOfStressComponents, stressesReal);
                }

                // Consistent data?
                if (numberOfStressComponentContributions != numberOfImagStressComponentContributions)
                {
                    throw new SesamCoreUlsCapacityModelException($"UlsStressIdealizerSegments.GetTheZeroSegmentContribution -- Not equal number of real and imag stress contributions.");
                }
            }
        }

        // One sided stress idealization, either left or right side contributions
        static void GetRealStressContributionsOneSided(
            int firstPosition,
            int numberOfPositions,
            ref int numberOfRealStressComponentContributions,
            IReadOnlyList<double> positions,
            SortedDictionary<double, List<IElementIdAndStressForce>> side,
            int numberOfStressComponents,
            double[] stresses)
        {
            // Positions come from this side's own keys, so each lookup finds an entry; each
            // element stress at a position adds one to the count and its real vector to the sum.
            for (int positionIdx = firstPosition; positionIdx < (firstPosition + numberOfPositions); positionIdx++)
            {
                foreach (IElementIdAndStressForce stress in side[positions[positionIdx]])
                {
                    ++numberOfRealStressComponentContributions;
                    CapacityModelHelpers.VectorAccumulateToResult(numberOfStressComponents, stress.StressReal, stresses);
                }
            }
        }
        /// <summary>
        /// Same walk as the real version, but sums the imaginary vectors and counts them in its own
        /// counter.
        /// </summary>
        static void GetImagStressContributionsOneSided(
            int firstPosition,
            int numberOfPositions,
            ref int numberOfImagStressComponentContributions,
            IReadOnlyList<double> positions,
            SortedDictionary<double, List<IElementIdAndStressForce>> side,
            int numberOfStressComponents,
            double[] stresses)
        {
            // The range is firstPosition up to but not including firstPosition +
            // numberOfPositions, so the caller must keep it within the positions list.
            for (int positionIdx = firstPosition; positionIdx < (firstPosition + numberOfPositions); positionIdx++)
            {
                foreach (IElementIdAndStressForce stress in side[positions[positionIdx]])
                {
                    ++numberOfImagStressComponentContributions;
                    CapacityModelHelpers.VectorAccumulateToResult(numberOfStressComponents, stress.StressImag, stresses);
                }
            }
        }


        // Two sided stress idealization, both left side and right side contributions are used
        static void GetRealStressContributionsTwoSided(
            int firstPosition,
            int numberOfPositions,
            ref int numberOfRealStressComponentContributions,
            IReadOnlyList<double> leftPositions,
            SortedDictionary<double, List<IElementIdAndStressForce>> leftSide,
            IReadOnlyList<double> rightPositions,
            SortedDictionary<double, List<IElementIdAndStressForce>> rightSide,
            int numberOfStressComponents,
            double[] stresses)
        {
            // Uses the same index for both sides; both position lists need at least firstPosition
            // + numberOfPositions entries, which StressIdealization ensures for the centre range
            // by requiring two positions per side.
            for (int positionIdx = firstPosition; positionIdx < (firstPosition + numberOfPositions); positionIdx++)
            {
                // Left-side element stresses at this index come first, then the right side; both
                // add to the same count and sum.
                foreach (IElementIdAndStressForce stress in leftSide[leftPositions[positionIdx]])
                {
                    ++numberOfRealStressComponentContributions;
                    CapacityModelHelpers.VectorAccumulateToResult(numberOfStressComponents, stress.StressReal, stresses);
                }
                foreach (IElementIdAndStressForce stress in rightSide[rightPositions[positionIdx]])
                {
                    ++numberOfRealStressComponentContributions;
                    CapacityModelHelpers.VectorAccumulateToResult(numberOfStressComponents, stress.StressReal, stresses);
                }
            }
        }
        /// <summary>
        /// Imaginary twin of the two-sided real summation, adding the StressImag vectors and
        /// counting them separately.
        /// </summary>
        static void GetImagStressContributionsTwoSided(
            int firstPosition,
            int numberOfPositions,
            ref int numberOfImagStressComponentContributions,
            IReadOnlyList<double> leftPositions,
            SortedDictionary<double, List<IElementIdAndStressForce>> leftSide,
            IReadOnlyList<double> rightPositions,
            SortedDictionary<double, List<IElementIdAndStressForce>> rightSide,
            int numberOfStressComponents,
            double[] stresses)
        {
            // Same index range and ordering rules as the real two-sided routine, so the two counts
            // match when each element supplies both parts.
            for (int positionIdx = firstPosition; positionIdx < (firstPosition + numberOfPositions); positionIdx++)
            {
                foreach (IElementIdAndStressForce stress in leftSide[leftPositions[positionIdx]])
                {
                    ++numberOfImagStressComponentContributions;
                    CapacityModelHelpers.VectorAccumulateToResult(numberOfStressComponents, stress.StressImag, stresses);
                }
                foreach (IElementIdAndStressForce stress in rightSide[rightPositions[positionIdx]])
                {
                    ++numberOfImagStressComponentContributions;
                    CapacityModelHelpers.VectorAccumulateToResult(numberOfStressComponents, stress.StressImag, stresses);
                }
            }
        }

        /// <summary>
        /// Turns summed stresses into a weighted average of one segment. The sums are divided by
        /// the contribution count and multiplied by the segment's share of the total length, and
        /// the results are written into the average arrays.
        /// </summary>
        static void HandleTheSegmentContribution(
            bool complex,
            int numberOfStressComponents,
            int numberOfStressComponentContributions,
            double totalSegmentLength,
            double segmentLength,
            double[] stressesReal,
            double[] stressesImag,
            double[] averageStressesReal,
            double[] averageStressesImag)
        {
            // Example: 4 contributions, a segment of 0.3 and a total of 1.2 give 0.25 * 0.25 =
            // 0.0625. A count of zero gives an infinite scale.
            double scale = 1.0 / numberOfStressComponentContributions * (segmentLength / totalSegmentLength);
            CapacityModelHelpers.ScaleVectorAndAssignToResult(numberOfStressComponents, scale, stressesReal, averageStressesReal);
            // The imaginary vector is scaled by the same factor, so both parts share one
            // weighting.
            if (complex)
            {
                CapacityModelHelpers.ScaleVectorAndAssignToResult(numberOfStressComponents, scale, stressesImag, averageStressesImag);
            }
        }


        /// <summary>
        /// For one side, works out one average thickness per segment between neighbouring
        /// positions, keyed by the segment's start position. It throws when a segment has no usable
        /// thickness.
        /// </summary>
        static SortedDictionary<double, double> ComputeSegmentThicknesses(
            SortedDictionary<int, ISesamCoreElement> sortedListOfSesamCoreElements,
            KeyValuePair<UlsThisModelEnums.UlsAxisSide, SortedDictionary<double, List<IElementIdAndStressForce>>> side,
            EngineeringTolerances tolerances,
            SortedDictionary<int, int> internalExternalElementMap)
        {
            // Segment thicknesses, off-axis
            SortedDictionary<double, double> thicknesses = new(new DoubleComparer(tolerances.Tolerance));
            double[] xPositions = [.. side.Value.Keys];
            // A side with n positions gives n - 1 segments, so the last position never becomes a
            // key.
            for (int offAxisPositionIdx = 0; offAxisPositionIdx < (xPositions.Length - 1); offAxisPositionIdx++)
            {
                // Maps each element id to the thicknesses read at the segment's two end positions.
                SortedDictionary<int, List<double>> elementList = [];

                // The contribution from the two side segments belonging to the side stress line
                GetSegmentThicknessContributions(elementList, sortedListOfSesamCoreElements, side.Value[xPositions[offAxisPositionIdx]], internalExternalElementMap);
                // Thicknesses are read at both ends so that an element spanning the whole segment
                // appears at least twice in its list.
                GetSegmentThicknessContributions(elementList, sortedListOfSesamCoreElements, side.Value[xPositions[offAxisPositionIdx + 1]], internalExternalElementMap);

                double segmentThickness = 0.0;
                int numberOfElementIdContributions = 0;

                foreach (KeyValuePair<int, List<double>> element in elementList)
                {
                    // Only elements with more than one thickness entry count. For example, element
                    // 7 with 10 at the start and 12 at the end averages to 11, while an element
                    // seen at one end only is ignored.
                    if (element.Value.Count > 1)
                    {
                        foreach (double thickness in element.Value)
                        {
                            segmentThickness += thickness;
                            ++numberOfElementIdContributions;
                        }
                    }
                }

                // Zero contributing elements, or a summed thickness of zero or less, make the
                // segment unusable and lead to the error below.
                if(numberOfElementIdContributions > 0 && segmentThickness > 0.0)
                {
                    thicknesses.Add(xPositions[offAxisPositionIdx], segmentThickness / Convert.ToDouble(numberOfElementIdContributions));
                }
                else
                {
                    // The message gives the position with one decimal, using the invariant
                    // culture.
                    string text = "UlsStressIdealizerSegments.ComputeSegmentThicknesses -- " +
                     "Thickness is zero in off-axis point at position = " + string.Format(CultureInfo.InvariantCulture, "{0:0.0}", xPositions[offAxisPositionIdx]) + "."
                        + Environment.NewLine;
                    text += "The segment thicknesses are required for the compressive axial force computation." + Environment.NewLine;
                    text += "Error occurred for elements: ";
                    int count = 0;
                    foreach (KeyValuePair<int, List<double>> element in elementList)
                    {
                        // Element ids are mapped through internalExternalElementMap for the
                        // message, so every id here needs an entry in that map.
                        text += internalExternalElementMap[element.Key].ToString(CultureInfo.InvariantCulture);
                        if(count < elementList.Count - 1) { text += ", "; }
                        ++count;
                    }

                    throw new SesamCoreUlsCapacityModelException(text + Environment.NewLine);
                }
            }

            return thicknesses;
        }

        /// <summary>
        /// Looks up each element stress's element, reads its thickness at the stress point and
        /// appends it to that element's list. It throws when an element id has no core element.
        /// </summary>
        static void GetSegmentThicknessContributions(
            SortedDictionary<int, List<double>> elementList,
            SortedDictionary<int, ISesamCoreElement> sortedListOfSesamCoreElements,
            List<IElementIdAndStressForce> elementIdAndStress,
            SortedDictionary<int, int> internalExternalElementMap)
        {
            foreach (IElementIdAndStressForce item in elementIdAndStress)
            {
                // Elements are matched by id only, so the same element met at both ends of a
                // segment collects two thicknesses.
                bool ok = sortedListOfSesamCoreElements.TryGetValue(item.ElementId, out ISesamCoreElement? element);
                if (ok)
                {
                    // The thickness is read at the stress point, so a tapered element can add
                    // different values at each end.
                    double thickness = element!.ThicknessInAPoint(item.Point);

                    // Creates the list the first time an element id is met; later hits append to
                    // it.
                    if(!elementList.TryGetValue(item.ElementId, out List<double>? thicknessList))
                    {
                        thicknessList = [];
                        elementList.Add(item.ElementId, thicknessList);
                    }

                    thicknessList.Add(thickness);
                }
                else
                {
                    // The error shows the external id, taken from internalExternalElementMap.
                    throw new SesamCoreUlsCapacityModelException($"UlsStressIdealizerSegments.GetSegmentThicknessContributions -- Sesam Core element not found for ElementId = {internalExternalElementMap[item.ElementId].ToString(CultureInfo.InvariantCulture)}");
                }
            }
        }

        /// <summary>
        /// Rejects input that StressIdealization cannot handle. There must be two or three sides,
        /// both Left and Right must be present, and every off-axis stress must have 3 or 5
        /// components whose first three are Sigxx, Sigyy and Tauxy in that order. elementSide must
        /// be Inside or MidPos.
        /// </summary>
        static void Check(
            SortedDictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<double, List<IElementIdAndStressForce>>> elementStresses,
            CoreDefinitions.ElementSide elementSide)
        {
            // Two entries means Left and Right only; a third entry may be the on-axis data, which
            // is skipped in the component checks.
            if (elementStresses.Count == 2 || elementStresses.Count == 3)
            {
                if (elementStresses.ContainsKey(UlsThisModelEnums.UlsAxisSide.Left) &&
                    elementStresses.ContainsKey(UlsThisModelEnums.UlsAxisSide.Right))
                {
                    // Check data types
                    foreach (KeyValuePair<UlsThisModelEnums.UlsAxisSide, SortedDictionary<double, List<IElementIdAndStressForce>>> side in elementStresses)
                    {
                        if (side.Key != UlsThisModelEnums.UlsAxisSide.OnAxis)
                        {
                            foreach (KeyValuePair<double, List<IElementIdAndStressForce>> item in side.Value)
                            {
                                foreach (IElementIdAndStressForce stress in item.Value)
                                {
                                    // Any other component count is rejected before the order is
                                    // examined.
                                    if (stress.StressComponents.Length == 3 || stress.StressComponents.Length == 5)
                                    {
                                        // Records the index at which each plane stress component
                                        // was found; -1 means not found.
                                        int[] stressComponentPositions = [-1, -1, -1];
                                        int componentIdx = 0;
                                        // componentIdx counts matches rather than tracking the
                                        // list index, so a recorded position equals the list index
                                        // only while every earlier component matched one of the
                                        // three.
                                        foreach (CoreDefinitions.RdstressCompRef item1 in stress.StressComponents)
                                        {
                                            if (item1 == CoreDefinitions.RdstressCompRef.Sigxx)
                                            {
                                                stressComponentPositions[0] = componentIdx;
                                                ++componentIdx;

                                            }
                                            if (item1 == CoreDefinitions.RdstressCompRef.Sigyy)
                                            {
                                                stressComponentPositions[1] = componentIdx;
                                                ++componentIdx;
                                            }
                                            if (item1 == CoreDefinitions.RdstressCompRef.Tauxy)
                                            {
                                                stressComponentPositions[2] = componentIdx;
                                                ++componentIdx;
                                            }
                                        }


                                        // Exactly three matches are needed, so a missing plane
                                        // component fails here.
                                        if (componentIdx != 3) { throw new SesamCoreUlsCapacityModelException($"UlsStressIdealizerSegments.Check -- " +
                                            $"Illegal element stress components - a plane stress state is not defined."); }

                                        // Requires Sigxx, Sigyy and Tauxy to be the first three
                                        // entries in that order; the averaging relies on this
                                        // fixed layout.
                                        if (stressComponentPositions[0] != 0 || stressComponentPositions[1] != 1 || stressComponentPositions[2] != 2)
                                        {
                                            throw new SesamCoreUlsCapacityModelException($"UlsStressIdealizerSegments.Check -- " +
                                            $"Illegal element stress component locations - the stress results are likely not from a standard uls finite element.");
                                        }
                                    }
                                    else { throw new SesamCoreUlsCapacityModelException($"UlsStressIdealizerSegments.Check -- " +
                                        $"Illegal element stress components - the stress results are likely not from a standard uls finite element."); }
                                }
                            }
                        }
                    }
                }
                else { throw new SesamCoreUlsCapacityModelException($"UlsStressIdealizerSegments.Check -- " +
                    $"Element stress data are not complete, both left and right side stress data are required."); }
            }
            else { throw new SesamCoreUlsCapacityModelException($"UlsStressIdealizerSegments.Check -- " +
                $"Element stress data are not complete, the count = {elementStresses.Count.ToString(CultureInfo.InvariantCulture)}"); }

            // Limits elementSide to the two values the constructor can map to a component count.
            if (elementSide != CoreDefinitions.ElementSide.Inside && elementSide != CoreDefinitions.ElementSide.MidPos)
            {
                throw new SesamCoreUlsCapacityModelException($"UlsStressIdealizerSegments.Check -- " +
                $"Illegal element side option, elementSide = {elementSide}");
            }
        }
        /// <summary>
        /// Chooses how the centre segment stresses are gathered. TwoSided walks both sides in one
        /// loop over the positions. OneSided sums the left positions and then the right positions,
        /// and it requires an even number of positions.
        /// </summary>
        enum CentreSegmentHandlingEnum
        {
            TwoSided,
            OneSided
        }
    }
}
