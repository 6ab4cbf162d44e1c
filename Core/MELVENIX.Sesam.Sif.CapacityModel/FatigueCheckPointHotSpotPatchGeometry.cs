/*
 * Builds, for one hot spot node, the geometry of the element patch around it, measured in a frame
 * set by the weld normal line. For every element in the element levels it yields one signed
 * distance for a point hot spot, or two for a line hot spot, plus the mean element thickness at
 * the node. The constructor does all the work in a fixed order. It resolves the hot spot node
 * position and gathers each element's type, nodal points and nodal thicknesses. It then creates a
 * core element per level entry to locate its centroid and its lower and upper centre points. Those
 * points are shifted to the hot spot node and projected onto the weld normal X, Y and Z
 * directions, and missing node, element or thickness data raises ApplicationException.
 */
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public class FatigueCheckPointHotSpotPatchGeometry : IFatigueCheckPointHotSpotPatchGeometry
{
    /// <summary>
    /// Every result is computed here, so both properties are fixed once construction succeeds; an
    /// exception from any step means no instance is returned.
    /// </summary>
    public FatigueCheckPointHotSpotPatchGeometry(int hotSpotNode, IFatigueExtrapolateData fatigueExtrapolateData,
        SortedDictionary<int, List<ElementLevelEntry>> elementLevels,
        IFatigueCheckPointHotSpotFiniteElementData fatigueCheckPointHotSpotFiniteElementData,
        SesamCoreContext sesamCoreContext)
    {
        // These fields and the hot spot coordinates below must be set before
        // ComputeDistanceToXyPlane runs, since it reads all three.
        _fatigueExtrapolateData = fatigueExtrapolateData;
        _sesamCoreContext = sesamCoreContext;

        // The hot spot node must itself be in the coordinate table, because its position is the
        // origin that every centroid and centre point is shifted by before projection.
        if (fatigueCheckPointHotSpotFiniteElementData.SortedListOfCoordinates.TryGetValue(hotSpotNode,
                out Gcoord? hotSpotNodeCoordinates))
            _hotSpotNodeCoordinates = new Point(hotSpotNode, hotSpotNodeCoordinates.Xcoord,
                hotSpotNodeCoordinates.Ycoord, hotSpotNodeCoordinates.Zcoord);
        else
            throw new ApplicationException(
                "FatigueCheckPointHotSpotPatchGeometry - Inconsistent node coordinates for the hot spot node.");

        // Keyed by element number; an element whose nodes or thicknesses are missing throws here,
        // before any distance is computed.
        var sesamCoreInput = ComputeInputToTheSesamCoreElement(fatigueCheckPointHotSpotFiniteElementData);

        // Created before the fill because ComputeDistanceToXyPlane adds into this property instead
        // of returning a dictionary.
        DistanceToTheXyPlane = new SortedDictionary<int, List<double>>();
        ComputeDistanceToXyPlane(elementLevels, sesamCoreInput);

        // Uses every element in the finite element data, not only those named in elementLevels.
        AverageElementThicknessAtHotSpot = ComputeTheAverageElementThicknessAtTheHotSpot(hotSpotNode,
            fatigueCheckPointHotSpotFiniteElementData);
    }

    /// <summary>
    /// Element number to distances: one value for a point hot spot, and two for a line hot spot, in
    /// the order of the element's centre points.
    /// </summary>
    public SortedDictionary<int, List<double>> DistanceToTheXyPlane { get; }
    /// <summary>
    /// Mean of the nodal thicknesses taken at each occurrence of the hot spot node in the elements.
    /// </summary>
    public double AverageElementThicknessAtHotSpot { get; }

    /// <summary>
    /// Walks levels in ascending key order and entries in list order, and each entry must name an
    /// element in elementData or an exception is thrown. Results go in with Add, so an element
    /// number that appears twice across the levels throws ArgumentException.
    /// </summary>
    private void ComputeDistanceToXyPlane(SortedDictionary<int, List<ElementLevelEntry>> elementLevels,
        SortedDictionary<int, (SesamFiniteElementType, List<Point>, List<double>)> elementData)
    {
        foreach (var elementLevel in elementLevels)
        {
            var entries = elementLevel.Value;
            foreach (var entry in entries)
                if (elementData.TryGetValue(entry.ElementIdentifier,
                        out (SesamFiniteElementType sesamFiniteElementType, List<Point> nodalGlobalCoordinates,
                            List<double> nodalThicknesses) data))
                {
                    // A new core element is created per entry from the collected data, with beam
                    // properties from the factory; here it serves to map natural coordinates to
                    // global points and to a thickness.
                    var element = SesamCoreElementFactory.CreateSpecific(data.sesamFiniteElementType,
                        data.nodalGlobalCoordinates, data.nodalThicknesses,
                        FiniteElementBeamPropertiesFactory.Create(), _sesamCoreContext);
                    // The thickness at the centroid later scales the straightness tolerance in
                    // ComputeDimension.
                    var centroid = CoreDefinitions.GetUnitDomainCentroidNaturalCoordinates(data.sesamFiniteElementType);
                    var centroidThickness = element.ThicknessInAPoint(centroid);

                    var centreNaturalCoordinates =
                        CoreDefinitions.GetUnitDomainLowerAndUpperCentreNaturalCoordinates(data
                            .sesamFiniteElementType);

                    // Point by point, as the centroid below: the list overload takes triangle points
                    // as reference-triangle coordinates, and these are area coordinates.
                    var centreGlobalPoints = centreNaturalCoordinates.ConvertAll(element.ResultPointGlobalCoordinates);

                    // Only the Point and Line hot spot types are handled; any other value stops
                    // the whole construction.
                    if (_fatigueExtrapolateData.SesamFatigueHotSpotActionType == SesamFatigueHotSpotType.Point)
                    {
                        var centroidGlobalPoint = element.ResultPointGlobalCoordinates(centroid);

                        DistanceToTheXyPlane.Add(entry.ElementIdentifier,
                            ComputeDistanceToXyPlane1Point(entry.ElementIdentifier, centroidGlobalPoint,
                                centreGlobalPoints,
                                centroidThickness));
                    }
                    else if (_fatigueExtrapolateData.SesamFatigueHotSpotActionType == SesamFatigueHotSpotType.Line)
                    {
                        DistanceToTheXyPlane.Add(entry.ElementIdentifier,
                            ComputeDistanceToXyPlane2Points(entry.ElementIdentifier, centreGlobalPoints,
                                centroidThickness));
                    }
                    else
                    {
                        throw new ApplicationException(
                            "FatigueCheckPointHotSpotPatchGeometry - Unknown fatigue check point hot spot type = " +
                            _fatigueExtrapolateData.SesamFatigueHotSpotActionType.ToString());
                    }
                }
                else
                {
                    throw new ApplicationException(
                        "FatigueCheckPointHotSpotPatchGeometry - Inconsistent element level data.");
                }
        }
    }

    /// <summary>
    /// Point hot spot: the single distance is taken at the element centroid, and the lower and
    /// upper centre points serve only the Check call.
    /// </summary>
    private List<double> ComputeDistanceToXyPlane1Point(int elementNumber, Point centroidGlobalPoint,
        List<Point> centreGlobalPoints,
        double centroidThickness)
    {
        // Vector from the hot spot node to the centroid; its dot products with the three weld
        // normal directions give its components in that frame.
        var centroidLocalPointGlobalCoordinates = new Point(
            centroidGlobalPoint.X - _hotSpotNodeCoordinates.X,
            centroidGlobalPoint.Y - _hotSpotNodeCoordinates.Y,
            centroidGlobalPoint.Z - _hotSpotNodeCoordinates.Z);
        var xCentroidDistance =
            PointAlgorithms.DotProduct(centroidLocalPointGlobalCoordinates, _fatigueExtrapolateData.WeldNormalLineXDirection);
        var yCentroidDistance =
            PointAlgorithms.DotProduct(centroidLocalPointGlobalCoordinates, _fatigueExtrapolateData.WeldNormalLineYDirection);
        var zCentroidDistance =
            PointAlgorithms.DotProduct(centroidLocalPointGlobalCoordinates, _fatigueExtrapolateData.WeldNormalLineZDirection);

        // Height of the curve on the weld normal line at the centroid's X component, compared in
        // ComputeDimension with the centroid's Y component.
        var yCurvePosition = _fatigueExtrapolateData.CurveOnTheWeldNormalLine.Compute(xCentroidDistance);

        var centreLocalPoint0 = new Point(
            centreGlobalPoints[0].X - _hotSpotNodeCoordinates.X,
            centreGlobalPoints[0].Y - _hotSpotNodeCoordinates.Y,
            centreGlobalPoints[0].Z - _hotSpotNodeCoordinates.Z);
        var centreLocalPoint1 = new Point(
            centreGlobalPoints[1].X - _hotSpotNodeCoordinates.X,
            centreGlobalPoints[1].Y - _hotSpotNodeCoordinates.Y,
            centreGlobalPoints[1].Z - _hotSpotNodeCoordinates.Z);
        var yDistance0 = PointAlgorithms.DotProduct(centreLocalPoint0, _fatigueExtrapolateData.WeldNormalLineYDirection);
        var yDistance1 = PointAlgorithms.DotProduct(centreLocalPoint1, _fatigueExtrapolateData.WeldNormalLineYDirection);

        // Throws when the lower and upper centre points have the same Y component, i.e. the line
        // joining them has no extent along Y.
        Check(elementNumber, yDistance0, yDistance1, "ComputeDistanceToXyPlane1Point");

        double xDimension = ComputeDimension(yCentroidDistance, zCentroidDistance, yCurvePosition, centroidThickness);

        return [xDimension];
    }

    /// <summary>
    /// Line hot spot: one distance per centre point, each using that point's own X component for
    /// the curve height and its own Z component.
    /// </summary>
    private List<double> ComputeDistanceToXyPlane2Points(int elementNumber,
        List<Point> centreGlobalPoints, double centroidThickness)
    {
        var centreLocalPoint0 = new Point(
            centreGlobalPoints[0].X - _hotSpotNodeCoordinates.X,
            centreGlobalPoints[0].Y - _hotSpotNodeCoordinates.Y,
            centreGlobalPoints[0].Z - _hotSpotNodeCoordinates.Z);
        var centreLocalPoint1 = new Point(
            centreGlobalPoints[1].X - _hotSpotNodeCoordinates.X,
            centreGlobalPoints[1].Y - _hotSpotNodeCoordinates.Y,
            centreGlobalPoints[1].Z - _hotSpotNodeCoordinates.Z);

        var xCentreDistance0 =
            PointAlgorithms.DotProduct(centreLocalPoint0, _fatigueExtrapolateData.WeldNormalLineXDirection);
        var yCentreDistance0 =
            PointAlgorithms.DotProduct(centreLocalPoint0, _fatigueExtrapolateData.WeldNormalLineYDirection);
        var zCentreDistance0 =
            PointAlgorithms.DotProduct(centreLocalPoint0, _fatigueExtrapolateData.WeldNormalLineZDirection);
        var xCentreDistance1 =
            PointAlgorithms.DotProduct(centreLocalPoint1, _fatigueExtrapolateData.WeldNormalLineXDirection);
        var yCentreDistance1 =
            PointAlgorithms.DotProduct(centreLocalPoint1, _fatigueExtrapolateData.WeldNormalLineYDirection);
        var zCentreDistance1 =
            PointAlgorithms.DotProduct(centreLocalPoint1, _fatigueExtrapolateData.WeldNormalLineZDirection);

        // Here the thickness is the Y separation of the two centre points, not a nodal thickness.
        var thickness = Math.Abs(yCentreDistance1 - yCentreDistance0);
        (double yDistance0, double yDistance1) = CheckAndFlip(elementNumber, yCentreDistance0, yCentreDistance1,
            thickness / 2); // Half the element thickness.

        var yCurvePosition0 = _fatigueExtrapolateData.CurveOnTheWeldNormalLine.Compute(xCentreDistance0);
        var yCurvePosition1 = _fatigueExtrapolateData.CurveOnTheWeldNormalLine.Compute(xCentreDistance1);

        double xDimension0 = ComputeDimension(yDistance0, zCentreDistance0, yCurvePosition0, centroidThickness);
        double xDimension1 = ComputeDimension(yDistance1, zCentreDistance1, yCurvePosition1, centroidThickness);

        return [xDimension0, xDimension1];
    }

    /// <summary>
    /// Uses an absolute tolerance of 1e-15, independent of element size.
    /// </summary>
    private static void Check(int elementNumber, double yDistanceLower, double yDistanceUpper, string caller)
    {
        if (Math.Abs(yDistanceLower - yDistanceUpper) < 1e-15)
            throw new ApplicationException("FatigueCheckPointHotSpotPatchGeometry." + caller + 
                                           ".Check - the element appears to be orthogonal to the assumed hot spot patch - element number: " +
                                           elementNumber.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Moves the pair toward each other by the half separation passed in; with that value equal to
    /// half of the gap, both results land on the midpoint. Example: lower 2, upper 4, half 1 gives
    /// (3, 3); lower 4, upper 2 also gives (3, 3) through the swap in the else branch.
    /// </summary>
    private static (double, double) CheckAndFlip(int elementNumber, double yDistanceLower, double yDistanceUpper,
        double centroidThicknessHalf)
    {
        Check(elementNumber, yDistanceLower, yDistanceUpper, "ComputeDistanceToXyPlane2Points.CheckAndFlip");
        if (yDistanceLower < yDistanceUpper)
        {
            yDistanceLower += centroidThicknessHalf;
            yDistanceUpper -= centroidThicknessHalf;
        }
        else
        {
            var yDistance0 = yDistanceLower - centroidThicknessHalf;
            yDistanceLower = yDistanceUpper + centroidThicknessHalf;
            yDistanceUpper = yDistance0;
        }

        return (yDistanceLower, yDistanceUpper);
    }

    /// <summary>
    /// Signed distance from the hot spot along the patch. If the Y component lies within 1e-8 times
    /// the centroid thickness of the curve height, the Z component is returned unchanged. Otherwise
    /// three samples at x = 0, |z| and 2|z| with heights y, curve height and y are fitted, and the
    /// arc length over 0 to |z| is used. Example: y 0.5, curve height 0, thickness 10 exceeds the
    /// 1e-7 tolerance, so the fitted path is taken.
    /// </summary>
    private static double ComputeDimension(double yDistance, double zDistance, double yCurvePosition,
        double centroidThickness)
    {
        if (Math.Abs(yDistance - yCurvePosition) > 1e-8 * centroidThickness)
        {
            double offsetDifference = Math.Abs(zDistance);
            var data = FatigueCurveFitDataFactory.Create([0.0, offsetDifference, 2.0 * offsetDifference],
                [yDistance, yCurvePosition, yDistance]);
            var fit = FatigueCurveFitFactory.Create(data, 2, true);
            var computer = FatigueArcLengthComputerFactory.Create(fit);
            var xDimension = computer.ArcLength(0, offsetDifference);
            return CheckSign(xDimension, zDistance);
        }

        return zDistance;
    }

    /// <summary>
    /// Gives the arc length the sign of the Z component; zero or positive Z keeps it positive.
    /// </summary>
    private static double CheckSign(double dimension, double change)
    {
        if (change < 0)
            return -dimension;
        return dimension;
    }

    /// <summary>
    /// Collects for each element number what SesamCoreElementFactory needs: the type, the global
    /// nodal points in Nodin order and the nodal thicknesses. A repeated element number in
    /// ListOfElements throws from Add.
    /// </summary>
    private static SortedDictionary<int, (SesamFiniteElementType, List<Point>, List<double>)>
        ComputeInputToTheSesamCoreElement(
            IFatigueCheckPointHotSpotFiniteElementData fatigueCheckPointHotSpotFiniteElementData)
    {
        var sesamCoreInput = new SortedDictionary<int, (SesamFiniteElementType, List<Point>, List<double>)>();

        foreach (Gelmnt1 element in fatigueCheckPointHotSpotFiniteElementData.ListOfElements)
        {
            var sesamFiniteElementType = element.SesamFiniteElementType;

            var nodalGlobalCoordinates = new List<Point>();
            foreach (var nodeId in element.Nodin)
            {
                if (fatigueCheckPointHotSpotFiniteElementData.SortedListOfCoordinates.TryGetValue(nodeId,
                        out Gcoord? coordinates))
                    nodalGlobalCoordinates.Add(new Point(nodeId, coordinates.Xcoord, coordinates.Ycoord,
                        coordinates.Zcoord));
                else
                    throw new ApplicationException(
                        "FatigueCheckPointHotSpotPatchGeometry.ComputeInputToTheSesamCoreElement - Inconsistent node coordinate data.");
            }

            List<double> nodalThicknesses;
            if (fatigueCheckPointHotSpotFiniteElementData.SortedListOfElementNodeThicknesses.TryGetValue(element.Elno,
                    out List<double>? tmpNodalThicknesses))
            {
                nodalThicknesses = tmpNodalThicknesses;
            }
            else
            {
                throw new ApplicationException(
                    "FatigueCheckPointHotSpotPatchGeometry.ComputeInputToTheSesamCoreElement - Inconsistent element thickness data.");
            }

            sesamCoreInput.Add(element.Elno, (sesamFiniteElementType, nodalGlobalCoordinates, nodalThicknesses));
        }

        return sesamCoreInput;
    }

    /// <summary>
    /// Averages the nodal thickness over every position where the hot spot node appears, across all
    /// elements. Example: two elements holding the node with thicknesses 10 and 12 give 11. Each
    /// element needs a thickness list as long as its node list, and at least one occurrence must be
    /// found, otherwise an exception is thrown.
    /// </summary>
    private static double ComputeTheAverageElementThicknessAtTheHotSpot(int hotSpotNode,
        IFatigueCheckPointHotSpotFiniteElementData fatigueCheckPointHotSpotFiniteElementData)
    {
        var allThicknesses = 0;
        var accumulatedElementThickness = 0.0;
        foreach (var element in fatigueCheckPointHotSpotFiniteElementData.ListOfElements)
        {
            if (fatigueCheckPointHotSpotFiniteElementData.SortedListOfElementNodeThicknesses.TryGetValue(element.Elno,
                    out List<double>? tmpNodalThicknesses))
            {
                var nodalThicknesses = tmpNodalThicknesses;
                if (element.Nodin.Length == nodalThicknesses.Count)
                {
                    for (var nodeIndex = 0; nodeIndex < element.Nodin.Length; nodeIndex++)
                    {
                        if (element.Nodin[nodeIndex] == hotSpotNode)
                        {
                            allThicknesses++;
                            accumulatedElementThickness += nodalThicknesses[nodeIndex];
                        }
                    }
                }
                else
                {
                    throw new ApplicationException(
                        "FatigueCheckPointHotSpotPatchGeometry.ComputeInputToTheSesamCoreElement - Inconsistent element thickness and node index data.");
                }
            }
            else
            {
                throw new ApplicationException(
                    "FatigueCheckPointHotSpotPatchGeometry.ComputeInputToTheSesamCoreElement - Inconsistent element thickness data.");
            }
        }

        if (allThicknesses > 0)
        {
            return accumulatedElementThickness / Convert.ToDouble(allThicknesses);
        }
        throw new ApplicationException(
            "FatigueCheckPointHotSpotPatchGeometry.ComputeInputToTheSesamCoreElement - The hot spot node is not connected to the hot spot patch.");
    }

    /// <summary>
    /// Supplies the hot spot type, the weld normal directions and the curve on the weld normal
    /// line.
    /// </summary>
    private readonly IFatigueExtrapolateData _fatigueExtrapolateData;
    /// <summary>
    /// Origin of the local frame; it keeps the hot spot node number with its coordinates.
    /// </summary>
    private readonly Point _hotSpotNodeCoordinates;
    /// <summary>
    /// Passed on to each core element that is created.
    /// </summary>
    private readonly SesamCoreContext _sesamCoreContext;
}
