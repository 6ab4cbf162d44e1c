/*
 * Maps a fatigue element check and a finite element type to the result points to evaluate,
 * returned as a pair of layer lists: the first slot holds stress result point layers and the
 * second holds surface result point layers. GetCheckPoints dispatches on the check to one private
 * builder per check family. Most builders delegate to Rdielcor, while the corner builder
 * constructs its own points from the element's corner coordinates.
 * CheckIfElementCheckIsApplicableForElementType is a separate validator that throws for rejected
 * check and side combinations and otherwise returns with no effect. GetCheckPoints does not call
 * it, so any caller that wants that validation has to run it first.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes;

public static class FatigueCheckPointElementCheckPoints
{
    /// <summary>
    /// The side 1 and side 2 variants of the middle plane and centroid checks share one builder, so
    /// the returned layers never depend on which side was requested. Any check value without an arm
    /// falls to the discard arm and raises ApplicationException, so supporting a new check needs
    /// both an arm here and a builder.
    /// </summary>
    public static (List<IResultPointLayer> stressResultPointLayers,
        List<IResultPointLayer> surfaceResultPointLayers)
        GetCheckPoints(SesamFiniteElementType elementType, SesamFatigueElementCheck elementCheck) =>
        elementCheck switch
        {
            SesamFatigueElementCheck.ELEMENT_STRESS => ElementStressPointLayers(elementType),
            SesamFatigueElementCheck.ELEMENT_SURFACE => ElementSurfaceLayers(elementType),
            SesamFatigueElementCheck.CORNER => CornerPointLayers(elementType),
            SesamFatigueElementCheck.CENTRE_STRESS => CentreStressPointLayers(elementType),
            SesamFatigueElementCheck.CENTRE_SURFACE => CentreSurfacePointLayers(elementType),
            SesamFatigueElementCheck.ELEMENT_MIDDLE_PLANE_SIDE1 or
            SesamFatigueElementCheck.ELEMENT_MIDDLE_PLANE_SIDE2 => ElementMiddlePlaneLayers(elementType),
            SesamFatigueElementCheck.CENTROID_SIDE1 or
            SesamFatigueElementCheck.CENTROID_SIDE2 => CentroidPointLayers(elementType),
            _ => throw new ApplicationException(
                $"FatigueCheckPointElementCheckPoints.GetCheckPoints -- The current element check is not supported, " +
                $"ElementCheck: {elementCheck.ToString()}")
        };

    /// <summary>
    /// Throws NotImplementedException when the combination is rejected and returns normally
    /// otherwise; nothing is computed or returned. The element type only matters for the two SIDE2
    /// checks, which refuse membrane elements; everywhere else it appears only in the message.
    /// Checks not tested here pass through unchecked, as do side values other than SIDE1, SIDE2 and
    /// MIDDLE_PLANE.
    /// </summary>
    public static void CheckIfElementCheckIsApplicableForElementType(SesamFiniteElementType elementType,
        SesamFatigueElementCheck elementCheck, SesamFatigueCheckPointSide side)
    {
        // The five single-position checks from here through CENTRE_SURFACE reject the same three
        // sides. For example, CORNER with MIDDLE_PLANE throws, whereas CORNER with a side value
        // outside these three passes.
        if (elementCheck == SesamFatigueElementCheck.ELEMENT_STRESS &&
            (side == SesamFatigueCheckPointSide.SIDE1 ||
             side == SesamFatigueCheckPointSide.SIDE2 ||
             side == SesamFatigueCheckPointSide.MIDDLE_PLANE))
            throw new NotImplementedException(
                $"FatigueCheckPointElementCheckPoints.CheckIfElementCheckIsApplicableForElementType -- " +
                $"Element type {elementType.ToString()} does not support element check {elementCheck.ToString()} with " +
                $"side {side.ToString()}");

        if (elementCheck == SesamFatigueElementCheck.ELEMENT_SURFACE &&
            (side == SesamFatigueCheckPointSide.SIDE1 ||
             side == SesamFatigueCheckPointSide.SIDE2 ||
             side == SesamFatigueCheckPointSide.MIDDLE_PLANE))
            throw new NotImplementedException(
                $"FatigueCheckPointElementCheckPoints.CheckIfElementCheckIsApplicableForElementType -- " +
                $"Element type {elementType.ToString()} does not support element check {elementCheck.ToString()} with " +
                $"side {side.ToString()}");

        if (elementCheck == SesamFatigueElementCheck.CORNER &&
            (side == SesamFatigueCheckPointSide.SIDE1 ||
             side == SesamFatigueCheckPointSide.SIDE2 ||
             side == SesamFatigueCheckPointSide.MIDDLE_PLANE))
            throw new NotImplementedException(
                $"FatigueCheckPointElementCheckPoints.CheckIfElementCheckIsApplicableForElementType -- " +
                $"Element type {elementType.ToString()} does not support element check {elementCheck.ToString()} with " +
                $"side {side.ToString()}");

        if (elementCheck == SesamFatigueElementCheck.CENTRE_STRESS &&
            (side == SesamFatigueCheckPointSide.SIDE1 ||
             side == SesamFatigueCheckPointSide.SIDE2 ||
             side == SesamFatigueCheckPointSide.MIDDLE_PLANE))
            throw new NotImplementedException(
                $"FatigueCheckPointElementCheckPoints.CheckIfElementCheckIsApplicableForElementType -- " +
                $"Element type {elementType.ToString()} does not support element check {elementCheck.ToString()} with " +
                $"side {side.ToString()}");

        if (elementCheck == SesamFatigueElementCheck.CENTRE_SURFACE &&
            (side == SesamFatigueCheckPointSide.SIDE1 ||
             side == SesamFatigueCheckPointSide.SIDE2 ||
             side == SesamFatigueCheckPointSide.MIDDLE_PLANE))
            throw new NotImplementedException(
                $"FatigueCheckPointElementCheckPoints.CheckIfElementCheckIsApplicableForElementType -- " +
                $"Element type {elementType.ToString()} does not support element check {elementCheck.ToString()} with " +
                $"side {side.ToString()}");

        // The middle plane and centroid SIDE1 checks accept MIDDLE_PLANE and reject only SIDE1 and
        // SIDE2.
        if (elementCheck == SesamFatigueElementCheck.ELEMENT_MIDDLE_PLANE_SIDE1 &&
            (side == SesamFatigueCheckPointSide.SIDE1 ||
             side == SesamFatigueCheckPointSide.SIDE2))
            throw new NotImplementedException(
                $"FatigueCheckPointElementCheckPoints.CheckIfElementCheckIsApplicableForElementType -- " +
                $"Element type {elementType.ToString()} does not support element check {elementCheck.ToString()} with " +
                $"side {side.ToString()}");

        // The SIDE2 variants test the element type before the side, so a membrane element is
        // refused whatever the side, and the message for that case omits the side.
        if (elementCheck == SesamFatigueElementCheck.ELEMENT_MIDDLE_PLANE_SIDE2)
        {
            if (Is2DElementMembrane(elementType))
                throw new NotImplementedException(
                    $"FatigueCheckPointElementCheckPoints.CheckIfElementCheckIsApplicableForElementType -- " +
                    $"Element type {elementType.ToString()} does not support element check " +
                    $"{elementCheck.ToString()}");
            if (side == SesamFatigueCheckPointSide.SIDE1 ||
                side == SesamFatigueCheckPointSide.SIDE2)
                throw new NotImplementedException(
                    $"FatigueCheckPointElementCheckPoints.CheckIfElementCheckIsApplicableForElementType -- " +
                    $"Element type {elementType.ToString()} does not support element check " +
                    $"{elementCheck.ToString()} with side {side.ToString()}");
        }

        if (elementCheck == SesamFatigueElementCheck.CENTROID_SIDE1 &&
            (side == SesamFatigueCheckPointSide.SIDE1 ||
             side == SesamFatigueCheckPointSide.SIDE2))
            throw new NotImplementedException(
                $"FatigueCheckPointElementCheckPoints.CheckIfElementCheckIsApplicableForElementType -- " +
                $"Element type {elementType.ToString()} does not support element check " +
                $"{elementCheck.ToString()} with side {side.ToString()}");

        // Follows the same two-stage rule as ELEMENT_MIDDLE_PLANE_SIDE2: membrane types are
        // refused first, then SIDE1 and SIDE2.
        if (elementCheck == SesamFatigueElementCheck.CENTROID_SIDE2)
        {
            if (Is2DElementMembrane(elementType))
                throw new NotImplementedException(
                    $"FatigueCheckPointElementCheckPoints.CheckIfElementCheckIsApplicableForElementType -- " +
                    $"Element type {elementType.ToString()} does not support element check " +
                    $"{elementCheck.ToString()}");
            if (side == SesamFatigueCheckPointSide.SIDE1 ||
                side == SesamFatigueCheckPointSide.SIDE2)
                throw new NotImplementedException(
                    $"FatigueCheckPointElementCheckPoints.CheckIfElementCheckIsApplicableForElementType -- " +
                    $"Element type {elementType.ToString()} does not support element check " +
                    $"{elementCheck.ToString()} with side {side.ToString()}");
        }
    }

    /// <summary>
    /// Passes Rdielcor's stress and surface pair straight through, with no element type check of
    /// its own.
    /// </summary>
    private static (List<IResultPointLayer> stressResultPointLayers,
        List<IResultPointLayer> surfaceResultPointLayers)
        ElementStressPointLayers(SesamFiniteElementType elementType)
    {
        return (Rdielcor.ComputeElementStressResultPointLayers(elementType));
    }

    /// <summary>
    /// Deconstructs and rebuilds the Rdielcor tuple in the same order, so the result is the same
    /// pair that Rdielcor returned.
    /// </summary>
    private static (List<IResultPointLayer> stressResultPointLayers,
        List<IResultPointLayer> surfaceResultPointLayers)
        ElementSurfaceLayers(SesamFiniteElementType elementType)
    {
        List<IResultPointLayer> stressResultPointLayers,
            surfaceResultPointLayers;
        (stressResultPointLayers, surfaceResultPointLayers) =
            Rdielcor.ComputeElementSurfaceResultPointLayers(elementType);
        return (stressResultPointLayers, surfaceResultPointLayers);
    }

    /// <summary>
    /// Builds two stress layers from the element's corner points, one at third coordinate -1.0 and
    /// one at 1.0, both with the same X and Y, and leaves the surface list empty.
    /// </summary>
    private static (List<IResultPointLayer> stressResultPointLayers,
        List<IResultPointLayer> surfaceResultPointLayers)
        CornerPointLayers(SesamFiniteElementType elementType)
    {
        // The corner coordinates supply X and Y, and their count n sets the numbering offset of
        // the second layer.
        List<Point> checkPoints = ElementCheckPointUnitDomainCornerCartesian(elementType);
        List<Point> points1 = new();
        List<Point> points2 = new();
        int numPoints = checkPoints.Count;
        // Numbering starts at 1: the first layer takes 1..n and the second takes n+1..2n. With 4
        // corners the values are 1 to 4 and 5 to 8, so they are unique across both layers.
        int idOffset = 1;
        foreach (Point checkPoint in checkPoints)
        {
            points1.Add(new Point(idOffset, checkPoint.X, checkPoint.Y, -1.0d));
            points2.Add(new Point(idOffset + numPoints, checkPoint.X, checkPoint.Y, 1.0d));
            idOffset += 1;
        }

        // The -1.0 layer sits at index 0 and the 1.0 layer at index 1.
        List<IResultPointLayer> cornerPointPointLayers = [ResultPointLayerFactory.Create(points1), ResultPointLayerFactory.Create(points2)];
        List<IResultPointLayer> surfaceResultPointLayers = [];
        return (cornerPointPointLayers, surfaceResultPointLayers);
    }

    /// <summary>
    /// Accepts only the six element types listed; any other type throws ApplicationException. The
    /// stress slot is returned as a new empty list, and the centre layers from Rdielcor fill the
    /// surface slot.
    /// </summary>
    private static (List<IResultPointLayer> stressResultPointLayers,
        List<IResultPointLayer> surfaceResultPointLayers)
        CentreStressPointLayers(SesamFiniteElementType elementType)
    {
        if (elementType == SesamFiniteElementType.CTRIA3 ||
            elementType == SesamFiniteElementType.CTRIA6 ||
            elementType == SesamFiniteElementType.CTRIA7 ||
            elementType == SesamFiniteElementType.CHEXA ||
            elementType == SesamFiniteElementType.CPENTA ||
            elementType == SesamFiniteElementType.CTETRA)
        {
            List<IResultPointLayer> middle = new();
            List<IResultPointLayer> centrePoint = Rdielcor.ComputeCentreResultPointLayers(elementType);
            return (middle, centrePoint);
        }

        throw new ApplicationException(
            $"FatigueCheckPointElementCheckPoints.CentreStressPointLayers -- " +
            $"The current element type is not supported, ElementType: {elementType.ToString()}");
    }

    /// <summary>
    /// Uses the same six-type whitelist and slot layout as CentreStressPointLayers, but puts
    /// Rdielcor's centre surface layers in the second slot.
    /// </summary>
    private static (List<IResultPointLayer> stressResultPointLayers,
        List<IResultPointLayer> surfaceResultPointLayers)
        CentreSurfacePointLayers(SesamFiniteElementType elementType)
    {
        if (elementType == SesamFiniteElementType.CTRIA3 ||
            elementType == SesamFiniteElementType.CTRIA6 ||
            elementType == SesamFiniteElementType.CTRIA7 ||
            elementType == SesamFiniteElementType.CHEXA ||
            elementType == SesamFiniteElementType.CPENTA ||
            elementType == SesamFiniteElementType.CTETRA)
        {
            List<IResultPointLayer> middle = new();
            List<IResultPointLayer> centrePoint = Rdielcor.ComputeCentreSurfacePointLayers(elementType);
            return (middle, centrePoint);
        }

        throw new ApplicationException(
            $"FatigueCheckPointElementCheckPoints.CentreSurfacePointLayers -- " +
            $"The current element type is not supported, ElementType: {elementType.ToString()}");
    }

    /// <summary>
    /// Uses the same six-type whitelist. Unlike the centre builders, it returns the Rdielcor pair
    /// as is, so both slots come from Rdielcor.
    /// </summary>
    private static (List<IResultPointLayer> stressResultPointLayers,
        List<IResultPointLayer> surfaceResultPointLayers)
        ElementMiddlePlaneLayers(SesamFiniteElementType elementType)
    {
        if (elementType == SesamFiniteElementType.CTRIA3 ||
            elementType == SesamFiniteElementType.CTRIA6 ||
            elementType == SesamFiniteElementType.CTRIA7 ||
            elementType == SesamFiniteElementType.CHEXA ||
            elementType == SesamFiniteElementType.CPENTA ||
            elementType == SesamFiniteElementType.CTETRA)
        {
            return Rdielcor.ComputeElementMiddlePlaneLayers(elementType);
        }

        throw new ApplicationException(
            $"FatigueCheckPointElementCheckPoints.ElementMiddlePlaneLayers -- " +
            $"The current element type is not supported, ElementType: {elementType.ToString()}");
    }

    /// <summary>
    /// Serves both CENTROID_SIDE1 and CENTROID_SIDE2 from GetCheckPoints, with the same six-type
    /// whitelist, an empty stress slot and the centroid layers in the surface slot.
    /// </summary>
    private static (List<IResultPointLayer> stressResultPointLayers,
        List<IResultPointLayer> surfaceResultPointLayers)
        CentroidPointLayers(SesamFiniteElementType elementType)
    {
        if (elementType == SesamFiniteElementType.CTRIA3 ||
            elementType == SesamFiniteElementType.CTRIA6 ||
            elementType == SesamFiniteElementType.CTRIA7 ||
            elementType == SesamFiniteElementType.CHEXA ||
            elementType == SesamFiniteElementType.CPENTA ||
            elementType == SesamFiniteElementType.CTETRA)
        {
            List<IResultPointLayer> middle = new();
            List<IResultPointLayer> centroid = Rdielcor.ComputeCentroidPointLayers(elementType);
            return (middle, centroid);
        }

        throw new ApplicationException(
            $"FatigueCheckPointElementCheckPoints.CentroidPointLayers -- " +
            $"The current element type is not supported, ElementType: {elementType.ToString()}");
    }
}
