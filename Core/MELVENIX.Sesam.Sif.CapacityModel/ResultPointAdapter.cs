using System.Globalization;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Adapter class for creating new instances of objects of type IFiniteElementResultPoint
/// </summary>
public static class ResultPointAdapter
{
    /// <summary>
    /// Create a new instance of type IFiniteElementResultPoint
    /// </summary>
    /// <param name="finiteElementResultPoint"> Result points for extraction </param>
    /// <param name="numberOfElementsToExtract"> If less that the number of alements in the lists of element the new object will be reduced to the specified number</param>
    /// <returns> A new instance of type IFiniteElementResultPoint </returns>
    public static IFiniteElementResultPoint CreateFiniteElementResultPoint(
        IFiniteElementResultPoint finiteElementResultPoint, int numberOfElementsToExtract)
    {
        // Both lists are cut to the same length so that indices and numbers stay paired one to
        // one.
        var resultPoint = ExtractFirstElements(finiteElementResultPoint.ResultPointIndex, numberOfElementsToExtract);
        var resultPointId = ExtractFirstElements(finiteElementResultPoint.ResultPointNumber, numberOfElementsToExtract);

        // The Method value is carried over unchanged; only the two lists are trimmed.
        return FiniteElementResultPointFactory.Create(resultPointId, resultPoint, finiteElementResultPoint.Method);
    }

    /// <summary>
    /// Extract the first number of elements of the list.
    /// </summary>
    /// <param name="sourceList"> The source list </param>
    /// <param name="numberOfElementsToExtract"> If less that the number of elements in the list of the new List will be reduced to the specified number</param>
    /// <returns> 'numberOfElementsToExtract' amount of element</returns>
    /// <exception cref="ArgumentNullException"> </exception>
    /// <exception cref="ArgumentException"> </exception>
    public static List<int> ExtractFirstElements(List<int> sourceList, int numberOfElementsToExtract)
    {
        if (sourceList == null)
            throw new ArgumentNullException(nameof(sourceList));

        // A zero or negative count gives an empty list instead of throwing.
        if (numberOfElementsToExtract <= 0)
            return [];
        // Asking for more items than the list holds throws, but asking for exactly the count is
        // allowed and handled on the next line.
        if (numberOfElementsToExtract > sourceList.Count)
            throw new ArgumentException(
                $"Number of elements to extract ({numberOfElementsToExtract}) must be less than the list count ({sourceList.Count})",
                nameof(numberOfElementsToExtract));

        // When the whole list is requested, the source list itself is returned, not a copy, so
        // changes to the result also change the source.
        return numberOfElementsToExtract == sourceList.Count ? sourceList : sourceList.GetRange(0, numberOfElementsToExtract);
    }

    /// <summary>
    /// Copies the <see cref="IResultPointLayer.ResultPoints"/> of each layer into the supplied
    /// <paramref name="sortedList"/>, keyed by the Sesam <see cref="Point.Id"/>.
    /// </summary>
    /// <param name="sortedList"> Destination dictionary, keyed by result-point id. </param>
    /// <param name="resultPoints"> Layers whose result points should be merged into <paramref name="sortedList"/>. </param>
    public static void ComputeResultPointsLoop(SortedDictionary<int, Point> sortedList, List<IResultPointLayer> resultPoints)
    {
        foreach (var layer in resultPoints)
        {
            foreach (var rp in layer.ResultPoints)
            {
                // Dictionary Add throws on a duplicate id, whether it repeats across layers or is
                // already in the destination.
                sortedList.Add(rp.Id, rp);
            }
        }
    }

    /// <summary>
    /// As <see cref="ComputeResultPointsLoop"/>, but only result points whose id is in
    /// <paramref name="sortedSet"/> are copied into <paramref name="sortedList"/>.
    /// </summary>
    /// <param name="sortedSet"> Identifiers of the result points to retain. Determines the membership filter. </param>
    /// <param name="sortedList"> Destination dictionary, keyed by result-point id. </param>
    /// <param name="resultPoints"> Layers whose result points should be merged into <paramref name="sortedList"/>. </param>
    public static void ComputeActiveResultPointsLoop(SortedSet<int> sortedSet, SortedDictionary<int, Point> sortedList, List<IResultPointLayer> resultPoints)
    {
        foreach (var layer in resultPoints)
        {
            foreach (var rp in layer.ResultPoints)
            {
                // Points not in the set are skipped silently; a duplicate id among the retained
                // points still throws on Add.
                if (sortedSet.Contains(rp.Id))
                    sortedList.Add(rp.Id, rp);
            }
        }
    }

    /// <summary>
    /// Build a result-point list from a single-layer result-point container by retaining
    /// the first half of the result points, with z set to zero and consecutive Sesam ids 1, 2, ..., K/2.
    /// </summary>
    /// <param name="resultPoints"> Single layer of result points; its <c>NumberOfResultPoint</c> must be even. </param>
    /// <returns> Result-point list of <c>K/2</c> entries with consecutive <see cref="Point.Id"/> values. </returns>
    /// <exception cref="ApplicationException"> Thrown when <paramref name="resultPoints"/> does not contain exactly one layer or when the layer has an odd number of points. </exception>
    public static List<Point> ComputeActiveResultPointsSesamCoreOneLayer(List<IResultPointLayer> resultPoints)
    {
        var activeResultPoints = new List<Point>();
        var resultPointId = 0;
        if (resultPoints.Count == 1)
        {
            // The layer must hold an even number of points, because only the first half is kept.
            if (resultPoints[0].NumberOfResultPoint % 2 == 0)
            {
                // For example, 8 points give indexMax 4, and the new ids are 1 to 4.
                var indexMax = resultPoints[0].NumberOfResultPoint / 2;
                var allResultPoints = resultPoints[0].ResultPoints;
                for (var i = 0; i < indexMax; i++)
                {
                    // Ids are renumbered from 1 and z is forced to 0, so the original ids and z
                    // values of the points are dropped.
                    activeResultPoints.Add(new Point(++resultPointId, allResultPoints[i].X, allResultPoints[i].Y, 0.0));
                }
                return activeResultPoints;
            }
            // An odd point count ends up here; a layer count other than one is reported by the
            // throw after this block.
            throw new ApplicationException("ResultPointAdapter.ComputeActiveResultPointsSesamCoreOneLayer - Illegal number of result points in the two layers: ");
        }
        throw new ApplicationException("ResultPointAdapter.ComputeActiveResultPointsSesamCoreOneLayer - Illegal number of result layers = " + resultPoints.Count.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Merge the result points of all layers into one list, with consecutive Sesam ids 1, 2, ..., N.
    /// </summary>
    /// <param name="resultPoints"> The result-point layers, in the order they are merged. </param>
    /// <returns> Concatenated result-point list, with consecutive <see cref="Point.Id"/> values. </returns>
    public static List<Point> ComputeActiveResultPointsSesamCoreTwoLayer(List<IResultPointLayer> resultPoints)
    {
        var activeResultPoints = new List<Point>();
        var resultPointId = 0;
        foreach (var layer in resultPoints)
        {
            foreach (var rp in layer.ResultPoints)
            {
                // Ids run on across layers; for example, layers of 3 and 2 points give ids 1 to 5,
                // in layer order.
                activeResultPoints.Add(new Point(++resultPointId, rp.X, rp.Y, rp.Z));
            }
        }
        return activeResultPoints;
    }
}
