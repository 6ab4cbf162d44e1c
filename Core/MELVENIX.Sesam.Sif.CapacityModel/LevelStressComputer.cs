using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Computes the stress for each hot spot level and result point
/// </summary>
public static class LevelStressComputer
{
    /// <summary>
    /// Accumulates, i.e. the sum of, the stresses in the (possible) two stress levels defined.
    /// </summary>
    /// <param name="transformedWeldNormalLines">Transformed weld normal line - used to rotating the stress to have a specific normal</param>
    /// <param name="internalResultPointIndex">The mapping of result point GElno into an index - used as dictionary index</param>
    /// <param name="elementCheck">Qualified (level) element indication</param>
    /// <param name="elementLevels">The hot spot fatigue elements and their levels</param>
    /// <param name="result">Results for a time step</param>
    public static SortedDictionary<int, List<double[]>> ComputeAveragedStresses(
        SortedDictionary<int, ITransformedWeldNormalLine> transformedWeldNormalLines,
        List<int> internalResultPointIndex,
        SesamFatigueElementCheck elementCheck,
        SortedDictionary<int, List<ElementLevelEntry>> elementLevels,
        ITimeStepAndResult result)
    {
        // One dictionary is produced per level in elementLevels key order, and the lists below
        // keep that same order.
        var allStressLevels = ComputeTheStressesForEachLevel(transformedWeldNormalLines,
                                                            internalResultPointIndex,
                                                            elementCheck,
                                                            elementLevels,
                                                            result);
        
        // Accumulated to one dictionary per "result"
        var stresses = new SortedDictionary<int, List<double[]>>();
        foreach (var stressLevel in allStressLevels)
        {
            // The KeyValuePair<int, ILevelStress>, i.e. the ILevelStress is averaged and accumulated 
            foreach (var keyValuePair in stressLevel)
            {
                if (!stresses.TryGetValue(keyValuePair.Key, out var list))
                {
                    list = new List<double[]>();
                    stresses.Add(keyValuePair.Key, list);
                }

                // Each level adds one averaged vector per result point, so a point present in two
                // levels ends with a list of two entries, first level first.
                list.Add(keyValuePair.Value.AverageStress());
            }
        }

        return stresses;
    }

    /// <summary>
    /// Accumulates - considering any averaging of result points into the interface points.
    /// </summary>
    /// <param name="transformedWeldNormalLines">Transformed weld normal line - used to rotating the stress to have a specific normal</param>
    /// <param name="internalResultPointIndex">The mapping of result point GElno into an index - used as dictionary index</param>
    /// <param name="elementCheck">The element check category from SESAM</param>
    /// <param name="elementLevels">Result point categorisation into levels.</param>
    /// <param name="result">Results for a time step</param>
    private static List<SortedDictionary<int, ILevelStress>> ComputeTheStressesForEachLevel(
        SortedDictionary<int, ITransformedWeldNormalLine> transformedWeldNormalLines, 
        List<int> internalResultPointIndex,
        SesamFatigueElementCheck elementCheck,
        SortedDictionary<int, List<ElementLevelEntry>> elementLevels,
        ITimeStepAndResult result)
    {
        // Handles one level at the time, noting that the levels may be averaged differently
        var forEachLevel = new List<SortedDictionary<int, ILevelStress>>();
        foreach (var keyValuePair in elementLevels)
        {
            // Every level uses the same elementCheck and the same internalResultPointIndex
            // mapping.
            forEachLevel.Add(ComputeThisLevelStresses(transformedWeldNormalLines, internalResultPointIndex, elementCheck, result, keyValuePair.Value));
        }

        return forEachLevel;
    }

    /// <summary>
    /// Computes the stresses of one level depending on the element check option
    /// </summary>
    /// <param name="transformedWeldNormalLines">Transformed weld normal line - used to rotating the stress to have a specific normal</param>
    /// <param name="internalResultPointIndex">The mapping of result point GElno into an index - used as dictionary index</param>
    /// <param name="elementCheck">Qualification element control</param>
    /// <param name="result">The results for a time step</param>
    /// <param name="thisLevel">This hot spot level</param>
    /// <exception cref="System.ApplicationException"></exception>
    private static SortedDictionary<int, ILevelStress> ComputeThisLevelStresses(
        SortedDictionary<int, ITransformedWeldNormalLine> transformedWeldNormalLines,
        List<int> internalResultPointIndex,
        SesamFatigueElementCheck elementCheck, 
        ITimeStepAndResult result,
        List<ElementLevelEntry> thisLevel)
    {
        switch (elementCheck)
        {
            case SesamFatigueElementCheck.Type1Interpolated:
            case SesamFatigueElementCheck.Type1InterpolatedSoftware:
            case SesamFatigueElementCheck.Type1InterpolatedSeshydro:
            case SesamFatigueElementCheck.Type1Interpolated3dStressesBm3dCollOrx:
            case SesamFatigueElementCheck.Type1Interpolated3dStressesShell3dCollOrx:
            case SesamFatigueElementCheck.Type1Interpolated3dStressesShell3dCollOrxCtriangl:
            case SesamFatigueElementCheck.Type1Interpolated3dStressesShell3dCollBorx:
                // All interpolated check types share the centre surface point path; only None and
                // Type2 use element stress points.
                return ComputeThisLevelStressesCentreSurfacePoints(transformedWeldNormalLines,
                                                                   internalResultPointIndex,
                                                                   result,
                                                                   thisLevel);
            case SesamFatigueElementCheck.None:
            case SesamFatigueElementCheck.Type2:
                return ComputeThisLevelStressesElementStressPoints(transformedWeldNormalLines,
                                                                   internalResultPointIndex,
                                                                   result,
                                                                   thisLevel);
            default:
                // New enum members fall here until assigned to one of the two paths.
                throw new System.ApplicationException("FatigueCheckPointHotSpotStressComputer.LevelStressComputer.ComputeThisLevelStresses - Illegal SesamFatigueElementCheck = " + elementCheck.ToString());
        }
    }

    /// <summary>
    /// Accumulates elementStressPoints for LE2-0,LE2-1 (called StressPoint in Python)
    /// </summary>
    private static SortedDictionary<int, ILevelStress> ComputeThisLevelStressesElementStressPoints(
        SortedDictionary<int, ITransformedWeldNormalLine> transformedWeldNormalLines,
        List<int> internalResultPointIndex,
        ITimeStepAndResult result,
        List<ElementLevelEntry> thisLevel)
    {
        var progressive = new SortedDictionary<int, ILevelStress>();
        foreach (var element in thisLevel)
        {
            var elementResultForHotSpot = result.GetResult(element.ElementIdentifier);
            // Results are split in half: the first half forms layer one and the second half layer
            // two.
            var n = elementResultForHotSpot.Count;
            
            // There should always be two stress results per element
            if (n % 2 == 0)
            {
                if (transformedWeldNormalLines.TryGetValue(element.ElementIdentifier, out var transformedWeldNormalLine))
                {
                    // Layer 1
                    var halfNumberOfResults = n / 2;
                    // Only index entries 0 and 1 are used, so every element of this level feeds
                    // the same two result points.
                    if (!progressive.TryGetValue(internalResultPointIndex[0], out var layerOneStress))
                    {
                        layerOneStress = LevelStressFactory.Create();
                        progressive.Add(internalResultPointIndex[0], layerOneStress);
                    }
                    // The layer is averaged over its own points first, then added once to the
                    // level stress, so each element weighs equally regardless of its point count.
                    var averLayerOneStress = ComputeTheAveragedStressesInALayer(0, halfNumberOfResults, layerOneStress, elementResultForHotSpot, transformedWeldNormalLine);
                    layerOneStress.AccumulateStress(averLayerOneStress);

                    // Layer 2
                    if (!progressive.TryGetValue(internalResultPointIndex[1], out var layerTwoStress))
                    {
                        layerTwoStress = LevelStressFactory.Create();
                        progressive.Add(internalResultPointIndex[1], layerTwoStress);
                    }
                    var averLayerTwoStress = ComputeTheAveragedStressesInALayer(halfNumberOfResults, halfNumberOfResults, layerTwoStress, elementResultForHotSpot, transformedWeldNormalLine);
                    layerTwoStress.AccumulateStress(averLayerTwoStress);
                }
                else
                {
                    throw new System.ApplicationException("FatigueCheckPointHotSpotStressComputer.LevelStressComputer.ComputeThisLevelStressesElementStressPoints - No weld normal line transformation found.");
                }
            }
            else
            {
                // An odd count cannot be split into two equal layers and is rejected; zero results
                // pass this test and average to NaN.
                throw new System.ApplicationException("FatigueCheckPointHotSpotStressComputer.LevelStressComputer.ComputeThisLevelStressesElementStressPoints - Not two result point levels - number of result points = " + n.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        return progressive;
    }

    /// <summary>
    /// Computes the accumulated stresses in the layer
    /// </summary>
    private static double[] ComputeTheAveragedStressesInALayer(
        int shift, 
        int numberOfResultPointsInOneLayer, 
        ILevelStress layerStress,
        List<HotSpotResult> elementResultForHotSpot, 
        ITransformedWeldNormalLine transformedWeldNormalLine)
    {
        // Scratch sum for one layer only; it is separate from the level stress accumulator so the
        // per-layer average is not mixed with other elements.
        var lineIntegratedStress = new[] { 0.0, 0.0, 0.0 };
        for (var halfResultIndex = shift; halfResultIndex < shift + numberOfResultPointsInOneLayer; halfResultIndex++)
        {
            var elementResultPoint = elementResultForHotSpot[halfResultIndex];
            var stress = StressAlignmentComputer.StressState2D(
                transformedWeldNormalLine.GetTransformedWeldNormalLine(elementResultPoint.ResultPointId),
                elementResultPoint.StressComponents.ListA);
            layerStress.AccumulateStressToFirstList(3, lineIntegratedStress, stress);
        }

        // Example: three rotated points with first components 10, 20, 30 give a layer value of 20.
        return layerStress.AverageStress(3, numberOfResultPointsInOneLayer, lineIntegratedStress);
    }

    /// <summary>
    /// Accumulates for LE1-1 centre surface points - Union (without intersection) of points
    /// </summary>
    private static SortedDictionary<int, ILevelStress> ComputeThisLevelStressesCentreSurfacePoints(
        SortedDictionary<int, ITransformedWeldNormalLine> transformedWeldNormalLines,
        List<int> internalResultPointIndex,
        ITimeStepAndResult result,
        List<ElementLevelEntry> thisLevel)
    {
        var progressive = new SortedDictionary<int, ILevelStress>();
        foreach (var element in thisLevel)
        {
            // Elements not flagged are skipped entirely and contribute no count to any average.
            if (element.AddElement)
            {
                var elementResultForHotSpot = result.GetResult(element.ElementIdentifier);
                if (transformedWeldNormalLines.TryGetValue(element.ElementIdentifier, out var transformedWeldNormalLine))
                {
                    // Assuming that the result points are sorted into the same order always and no skip
                    var resultPointIndex = 0;
                    foreach (var elementResultPoint in elementResultForHotSpot)
                    {
                        // The n-th result of each element maps to the n-th entry of the index, so
                        // an element with more results than entries throws.
                        if (!progressive.TryGetValue(internalResultPointIndex[resultPointIndex], out var layerOneStress))
                        {
                            layerOneStress = LevelStressFactory.Create();
                            progressive.Add(internalResultPointIndex[resultPointIndex], layerOneStress);
                        }

                        // Each point is counted individually, so the same point seen from several
                        // elements is averaged over all of them.
                        layerOneStress.AccumulateStress(StressAlignmentComputer.StressState2D(
                            transformedWeldNormalLine.GetTransformedWeldNormalLine(elementResultPoint.ResultPointId),
                            elementResultPoint.StressComponents.ListA));
                        resultPointIndex++;
                    }
                }
                else
                {
                    throw new System.ApplicationException("FatigueCheckPointHotSpotStressComputer.LevelStressComputer.ComputeThisLevelStressesCentreSurfacePoints - No weld normal line transformation found.");
                }
            }
        }

        return progressive;
    }
}
