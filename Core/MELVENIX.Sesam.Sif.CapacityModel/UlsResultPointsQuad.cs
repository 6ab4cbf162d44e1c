/*
 * Builds result points in a quadrilateral's natural (x, y) square from -1 to 1, with z always 0
 * and every point tagged FiniteElement. The element order, taken from Gelmnt1.IsElementFirstOrder
 * on the element type, decides which node and line numbering applies. There are three ways in: a
 * single point at a corner node, three fixed points along a named line, or one point at a
 * parameter along that same line. For each order, the parameter method starts its line where the
 * three-point method puts point id 1 when not reversed, so the two agree. Any node or line that
 * the numbering does not define throws SesamCoreUlsCapacityModelException.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  /// <summary>
  /// Uls result points for a two-dimensional quadrilateral element
  /// </summary>
  public static class UlsResultPointsQuad
  {
    /// <summary>
    /// Get standard uls result point on an element's node
    /// </summary>
    /// <param name="resultPointId"></param>
    /// <param name="connectedNode"></param>
    /// <param name="elementInformation"></param>
    /// <returns></returns>
    public static Point GetStandardNodeResultPoint(int resultPointId,
                                                   ElementNode connectedNode,
                                                   UlsElementAtPoint elementInformation)
    {
      // The four corner nodes of a first-order quad go counterclockwise from (-1,-1).
      if (Gelmnt1.IsElementFirstOrder(elementInformation.ElementType))
      {
        switch (connectedNode)
        {
          case ElementNode.Node1: return new Point(resultPointId, -1, -1, 0, Point.PointType.FiniteElement);
          case ElementNode.Node2: return new Point(resultPointId,  1, -1, 0, Point.PointType.FiniteElement);
          case ElementNode.Node3: return new Point(resultPointId,  1,  1, 0, Point.PointType.FiniteElement);
          case ElementNode.Node4: return new Point(resultPointId, -1,  1, 0, Point.PointType.FiniteElement);
          default: throw new SesamCoreUlsCapacityModelException("UlsResultPointsQuad.GetStandardNodeResultPoint -- " +
                                                                "Illegal node definition for " +
                                                                "1. order quadrilateral: "
                                                                + connectedNode.ToString());
        }
      }
      // On a second-order quad, only the odd-numbered nodes are corners, again counterclockwise
      // from (-1,-1). Node2, Node4, Node6, Node8 and any other value fall to the exception.
      switch (connectedNode)
      {
        case ElementNode.Node1: return new Point(resultPointId, -1, -1, 0, Point.PointType.FiniteElement);
        case ElementNode.Node3: return new Point(resultPointId,  1, -1, 0, Point.PointType.FiniteElement);
        case ElementNode.Node5: return new Point(resultPointId,  1,  1, 0, Point.PointType.FiniteElement);
        case ElementNode.Node7: return new Point(resultPointId, -1,  1, 0, Point.PointType.FiniteElement);
        default: throw new SesamCoreUlsCapacityModelException("UlsResultPointsQuad.GetStandardNodeResultPoint -- " +
                                                              "Illegal node definition for " +
                                                              "2. order quadrilateral: "
                                                              + connectedNode.ToString());
      }
    }

    /// <summary>
    /// Get standard uls result points along an element
    /// </summary>
    /// <param name="elementInformation">
    /// Element information. 
    /// The ele-attribute of the returned points is always 
    /// set to ele=-1 to be an element independent uls result point.
    /// </param>
    /// <param name="reverse">
    /// Reverses the order of the result points when true, 
    /// e.g. (984, 653, 167) becomes (167, 653, 984).
    /// </param>
    /// <returns>
    /// Returns the element independent uls result points 
    /// </returns>
    public static List<Point> GetStandardLineResultPointsQuadrilateral(UlsElementAtPoint elementInformation, bool reverse)
    {
      // Point A is the line's start (id 1), C its midpoint (id 2) and B its end (id 3). The list
      // order is always start, middle, end.
      Point point1A;
      Point point1B;
      Point point1C;
      // On a first-order quad, each LineN and its AcrossN give the same three points.
      if (Gelmnt1.IsElementFirstOrder(elementInformation.ElementType))
      {
        // The four edges chain counterclockwise round the square, and each line starts where the
        // previous one ends. For example, Line1 ends at (1,-1), where Line2 begins, and Line4 ends
        // at (-1,-1), where Line1 begins.
        switch (elementInformation.ElementLine)
        {
          case ElementLine.Line1 or ElementLine.Across1:
            point1A = new Point(1, -1, -1, 0, Point.PointType.FiniteElement);
            point1C = new Point(2,  0, -1, 0, Point.PointType.FiniteElement);
            point1B = new Point(3,  1, -1, 0, Point.PointType.FiniteElement);
            break;
          case ElementLine.Line2 or ElementLine.Across2:
            point1A = new Point(1,  1, -1, 0, Point.PointType.FiniteElement);
            point1C = new Point(2,  1,  0, 0, Point.PointType.FiniteElement);
            point1B = new Point(3,  1,  1, 0, Point.PointType.FiniteElement);
            break;
          case ElementLine.Line3 or ElementLine.Across3:
            point1A = new Point(1,  1,  1, 0, Point.PointType.FiniteElement);
            point1C = new Point(2,  0,  1, 0, Point.PointType.FiniteElement);
            point1B = new Point(3, -1,  1, 0, Point.PointType.FiniteElement);
            break;
          case ElementLine.Line4 or ElementLine.Across4:
            point1A = new Point(1, -1,  1, 0, Point.PointType.FiniteElement);
            point1C = new Point(2, -1,  0, 0, Point.PointType.FiniteElement);
            point1B = new Point(3, -1, -1, 0, Point.PointType.FiniteElement);
            break;
          default: throw new SesamCoreUlsCapacityModelException("UlsResultPointsQuad.GetStandardLineResultPointsQuadrilateral -- " +
                                                                "Illegal line definition for 1. order quadrilateral: "
                                                                + elementInformation.ElementLine.ToString());
        }
      }
      else
      {
        // Second-order numbering accepts only Line1 to Line6, and Across values throw here. Line1,
        // Line3, Line4 and Line6 follow the edges x=1, x=-1, y=1 and y=-1. Line2 (x=0, from y=-1
        // to 1) and Line5 (y=0, from x=1 to -1) cross the element through its centre (0,0).
        switch (elementInformation.ElementLine)
        {
          case ElementLine.Line1:
            point1A = new Point(1,  1, -1, 0, Point.PointType.FiniteElement);
            point1C = new Point(2,  1,  0, 0, Point.PointType.FiniteElement);
            point1B = new Point(3,  1,  1, 0, Point.PointType.FiniteElement);
            break;
          case ElementLine.Line2:
            point1A = new Point(1,  0, -1, 0, Point.PointType.FiniteElement);
            point1C = new Point(2,  0,  0, 0, Point.PointType.FiniteElement);
            point1B = new Point(3,  0,  1, 0, Point.PointType.FiniteElement);
            break;
          case ElementLine.Line3:
            point1A = new Point(1, -1,  1, 0, Point.PointType.FiniteElement);
            point1C = new Point(2, -1,  0, 0, Point.PointType.FiniteElement);
            point1B = new Point(3, -1, -1, 0, Point.PointType.FiniteElement);
            break;
          case ElementLine.Line4:
            point1A = new Point(1,  1,  1, 0, Point.PointType.FiniteElement);
            point1C = new Point(2,  0,  1, 0, Point.PointType.FiniteElement);
            point1B = new Point(3, -1,  1, 0, Point.PointType.FiniteElement);
            break;
          case ElementLine.Line5:
            point1A = new Point(1,  1,  0, 0, Point.PointType.FiniteElement);
            point1C = new Point(2,  0,  0, 0, Point.PointType.FiniteElement);
            point1B = new Point(3, -1,  0, 0, Point.PointType.FiniteElement);
            break;
          case ElementLine.Line6:
            point1A = new Point(1, -1, -1, 0, Point.PointType.FiniteElement);
            point1C = new Point(2,  0, -1, 0, Point.PointType.FiniteElement);
            point1B = new Point(3,  1, -1, 0, Point.PointType.FiniteElement);
            break;
                    default: throw new SesamCoreUlsCapacityModelException("UlsResultPointsQuad.GetStandardLineResultPointsQuadrilateral -- " +
                                                                "Illegal line definition for 2. order quadrilateral: "
                                                                + elementInformation.ElementLine.ToString());
        }
      }
      // Reversing swaps the two end points and their ids, while the midpoint keeps id 2. For
      // first-order Line1, the result is id 1 at (1,-1), id 2 at (0,-1) and id 3 at (-1,-1).
      if (reverse)
      {
        point1B.UpdatePointId(1);
        point1A.UpdatePointId(3);
        return new List<Point>() { point1B, point1C, point1A };
      }
      // Unreversed, the ids follow the list order 1, 2, 3.
      return new List<Point>() { point1A, point1C, point1B }; 
    }

    /// <summary>
    /// Calculate in-plane cartesian unit domain coordinates along an element line
    /// </summary>
    /// <param name="resultPointId"></param>
    /// <param name="elementInformation"></param>
    /// <param name="node1IsFirstAtLine"></param>
    /// <param name="unitDomainCoordinate"></param>
    /// <returns></returns>
    public static Point ComputeInPlaneCartesianUnitDomainCoordinates(int resultPointId,
                                                                     UlsElementAtPoint elementInformation,
                                                                     double unitDomainCoordinate,
                                                                     bool node1IsFirstAtLine)
    {
      // The parameter t (unitDomainCoordinate) covers the full side width of 2, so a coordinate
      // becomes t-1 or 1-t. With node1IsFirstAtLine true, t=0 gives the line's point id 1, t=1 its
      // midpoint and t=2 its point id 3. A false flag measures from the other end. t is used as
      // given, so values outside 0 to 2 land beyond the line's ends.
      double x;
      double y;
      // The lines in this first-order branch match the four counterclockwise edges of
      // GetStandardLineResultPointsQuadrilateral.
      if (Gelmnt1.IsElementFirstOrder(elementInformation.ElementType))
      {
        switch (elementInformation.ElementLine)
        {
          // The edge y=-1 runs from x=-1 to 1. For example, t=0.5 with the flag true gives
          // (-0.5,-1), and with the flag false gives (0.5,-1).
          case ElementLine.Line1 or ElementLine.Across1:
            y = -1;
            if (node1IsFirstAtLine) x = unitDomainCoordinate - 1;
            else x = 1 - unitDomainCoordinate;
            return new Point(resultPointId, x, y, 0, Point.PointType.FiniteElement);
          case ElementLine.Line2 or ElementLine.Across2:
            x = 1;
            if (node1IsFirstAtLine) y = unitDomainCoordinate - 1;
            else y = 1 - unitDomainCoordinate;
            return new Point(resultPointId, x, y, 0, Point.PointType.FiniteElement);
          // The edge y=1 runs from x=1 to -1, so the signs are flipped compared with Line1. For
          // example, t=0.5 with the flag true gives (0.5,1).
          case ElementLine.Line3 or ElementLine.Across3:
            y = 1;
            if (node1IsFirstAtLine) x = 1 - unitDomainCoordinate;
            else x = unitDomainCoordinate - 1;
            return new Point(resultPointId, x, y, 0, Point.PointType.FiniteElement);
          // The edge x=-1 runs from y=1 to -1, so the flag true gives y = 1-t.
          case ElementLine.Line4 or ElementLine.Across4:
            x = -1;
            if (node1IsFirstAtLine) y = 1 - unitDomainCoordinate;
            else y = unitDomainCoordinate - 1;
            return new Point(resultPointId, x, y, 0, Point.PointType.FiniteElement);
          default: throw new SesamCoreUlsCapacityModelException("UlsResultPointsQuad.ComputeAllThreeAreaUnitDomainCoordinates -- " +
                                                                "Illegal line definition for 1. order quadrilateral: "
                                                                + elementInformation.ElementLine.ToString());
        }
      }
      else
      {
        // These six lines match the second-order lines of
        // GetStandardLineResultPointsQuadrilateral, including the two that pass through the
        // centre. Across values throw here as well.
        switch (elementInformation.ElementLine)
        {
          case ElementLine.Line1:
            x = 1;
            if (node1IsFirstAtLine) y = unitDomainCoordinate - 1;
            else y = 1 - unitDomainCoordinate;
            return new Point(resultPointId, x, y, 0, Point.PointType.FiniteElement);
          // The centre line x=0 runs from y=-1 to 1. For example, t=1 gives (0,0) whatever the
          // flag.
          case ElementLine.Line2:
            x = 0;
            if (node1IsFirstAtLine) y = unitDomainCoordinate - 1;
            else y = 1 - unitDomainCoordinate;
            return new Point(resultPointId, x, y, 0, Point.PointType.FiniteElement);
          case ElementLine.Line3:
            x = -1;
            if (node1IsFirstAtLine) y = 1 - unitDomainCoordinate;
            else y = unitDomainCoordinate - 1;
            return new Point(resultPointId, x, y, 0, Point.PointType.FiniteElement);
          case ElementLine.Line4:
            y = 1;
            if (node1IsFirstAtLine) x = 1 - unitDomainCoordinate;
            else x = unitDomainCoordinate - 1;
            return new Point(resultPointId, x, y, 0, Point.PointType.FiniteElement);
          // The centre line y=0 runs from x=1 to -1. For example, t=1.5 with the flag true gives
          // (-0.5,0).
          case ElementLine.Line5:
            y = 0;
            if (node1IsFirstAtLine) x = 1 - unitDomainCoordinate;
            else x = unitDomainCoordinate - 1;
            return new Point(resultPointId, x, y, 0, Point.PointType.FiniteElement);
          // The edge y=-1 runs from x=-1 to 1, the same as Line1 in first-order numbering.
          case ElementLine.Line6:
            y = -1;
            if (node1IsFirstAtLine) x = unitDomainCoordinate - 1;
            else x = 1 - unitDomainCoordinate;
            return new Point(resultPointId, x, y, 0, Point.PointType.FiniteElement);
          default: throw new SesamCoreUlsCapacityModelException("UlsResultPointsQuad.ComputeAllThreeAreaUnitDomainCoordinates -- " +
                                                                "Illegal line definition for 1. order quadrilateral: "
                                                                + elementInformation.ElementLine.ToString());
        }
      }
    }    
  }
}
