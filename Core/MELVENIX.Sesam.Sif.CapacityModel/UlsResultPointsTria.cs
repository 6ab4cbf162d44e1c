/*
 * Builds triangle result points in area (barycentric) coordinates (L1, L2, L3), one weight per
 * corner node, and tags every point AreaUnit. Every point produced here has weights that sum to 1.
 * A corner node gets weight 1 on itself, a line gives its two end corners and their midpoint, and
 * a parameter along a line blends the two end corners. Element order is read through
 * Gelmnt1.IsElementFirstOrder, yet each method computes the same values for both orders. Only the
 * accepted node and line values differ in the exception message. Any unlisted node or line throws
 * SesamCoreUlsCapacityModelException.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
/// <summary>
/// Uls result points for a two-dimensional triangle element
/// </summary>
public static class UlsResultPointsTria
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
  // The corner node k gets weight 1 in coordinate k, for example Node2 → (0,1,0).
  if (Gelmnt1.IsElementFirstOrder(elementInformation.ElementType))
  {
    switch (connectedNode)
    {
      case ElementNode.Node1: return new Point(resultPointId, 1, 0, 0, Point.PointType.AreaUnit);
      case ElementNode.Node2: return new Point(resultPointId, 0, 1, 0, Point.PointType.AreaUnit);
      case ElementNode.Node3: return new Point(resultPointId, 0, 0, 1, Point.PointType.AreaUnit);
      default: throw new SesamCoreUlsCapacityModelException("UlsResultPointsTria.GetStandardNodeResultPoint -- " +
                                                            "Illegal node definition for " +
                                                            "1. order triangle: "
                                                            + connectedNode.ToString());
    }
  }
  // On a second-order triangle, only Node1 to Node3 are accepted, at the same corners as in first
  // order. Every other node value throws.
  switch (connectedNode)
  {
    case ElementNode.Node1: return new Point(resultPointId, 1, 0, 0, Point.PointType.AreaUnit);
    case ElementNode.Node2: return new Point(resultPointId, 0, 1, 0, Point.PointType.AreaUnit);
    case ElementNode.Node3: return new Point(resultPointId, 0, 0, 1, Point.PointType.AreaUnit);
    default: throw new SesamCoreUlsCapacityModelException("UlsResultPointsTria.GetStandardNodeResultPoint -- " +
                                                          "Illegal node definition for " +
                                                          "2. order triangle: "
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
public static List<Point> GetStandardLineResultPointsTriangle(UlsElementAtPoint elementInformation, bool reverse)
{
  // Point a is the line start (id 1), c the midpoint (id 2) and b the end (id 3).
  Point point1a;
  Point point1b;
  Point point1c;
  // The three lines chain round the triangle: Line1 runs node 2 → node 3, Line2 node 3 → node 1,
  // and Line3 node 1 → node 2. Each midpoint puts 0.5 on both of its end corners.
  if (Gelmnt1.IsElementFirstOrder(elementInformation.ElementType))
  {
    // Both orders give the same positions. Line1 lies opposite node 1 (first weight 0), Line2
    // opposite node 2 and Line3 opposite node 3; the element specification names them Across1 to
    // Across3.
    switch (elementInformation.ElementLine)
    {
      case ElementLine.Line1 or ElementLine.Across1:
        point1a = new Point(1, 0, 1.0, 0.0, Point.PointType.AreaUnit);
        point1c = new Point(2, 0, 0.5, 0.5, Point.PointType.AreaUnit);
        point1b = new Point(3, 0, 0.0, 1.0, Point.PointType.AreaUnit);
        break;
      case ElementLine.Line2 or ElementLine.Across2:
        point1a = new Point(1, 0, 0.0, 1.0, Point.PointType.AreaUnit);
        point1c = new Point(2, 0.5, 0, 0.5, Point.PointType.AreaUnit);
        point1b = new Point(3, 1.0, 0.0, 0.0, Point.PointType.AreaUnit);
        break;
      case ElementLine.Line3 or ElementLine.Across3:
        point1a = new Point(1, 1.0, 0.0, 0.0, Point.PointType.AreaUnit);
        point1c = new Point(2, 0.5, 0.5, 0.0, Point.PointType.AreaUnit);
        point1b = new Point(3, 0.0, 1.0, 0.0, Point.PointType.AreaUnit);
        break;
      default: throw new SesamCoreUlsCapacityModelException("UlsResultPointsTria.GetStandardLineResultPointsTriangle -- " +
                                                            "Illegal line definition for " +
                                                            "1. order triangle: "
                                                            + elementInformation.ElementLine.ToString());
    }
  }
  else
  {
    // Only Line1 to Line3 and Across1 to Across3 are accepted. Any other line value throws, and
    // the message names the second order.
    switch (elementInformation.ElementLine)
    {
      case ElementLine.Line1 or ElementLine.Across1:
        point1a = new Point(1, 0, 1.0, 0.0, Point.PointType.AreaUnit);
        point1c = new Point(2, 0, 0.5, 0.5, Point.PointType.AreaUnit);
        point1b = new Point(3, 0, 0.0, 1.0, Point.PointType.AreaUnit);
        break;
      case ElementLine.Line2 or ElementLine.Across2:
        point1a = new Point(1, 0, 0.0, 1.0, Point.PointType.AreaUnit);
        point1c = new Point(2, 0.5, 0, 0.5, Point.PointType.AreaUnit);
        point1b = new Point(3, 1.0, 0.0, 0.0, Point.PointType.AreaUnit);
        break;
      case ElementLine.Line3 or ElementLine.Across3:
        point1a = new Point(1, 1.0, 0.0, 0.0, Point.PointType.AreaUnit);
        point1c = new Point(2, 0.5, 0.5, 0.0, Point.PointType.AreaUnit);
        point1b = new Point(3, 0.0, 1.0, 0.0, Point.PointType.AreaUnit);
        break;
      default: throw new SesamCoreUlsCapacityModelException("UlsResultPointsTria.GetStandardLineResultPointsTriangle -- " +
                                                            "Illegal line definition for " +
                                                            "2. order triangle: "
                                                            + elementInformation.ElementLine.ToString());
    }
  }
  // The swap exchanges the two end corners and their ids, while the midpoint keeps id 2. For
  // Line3, the result is id 1 at (0,1,0), id 2 at (0.5,0.5,0) and id 3 at (1,0,0).
  if (reverse) 
  {
    point1b.UpdatePointId(1); // last-to-be-updated shall be first point id
    point1a.UpdatePointId(3);
    return new List<Point>() { point1b, point1c, point1a };
  }
  // Unreversed, the ids follow the list order 1, 2, 3.
  return new List<Point>() { point1a, point1c, point1b };
}

/// <summary>
/// Compute three area unit domain coordinates along an element line
/// </summary>
/// <param name="resultPointId"></param>
/// <param name="elementInformation"></param>
/// <param name="unitDomainCoordinate"></param>
/// <param name="node1IsFirstAtLine"></param>
/// <returns></returns>
public static Point ComputeAllThreeAreaUnitDomainCoordinates(int resultPointId,
                                                             UlsElementAtPoint elementInformation,
                                                             double unitDomainCoordinate,
                                                             bool node1IsFirstAtLine)
{
  // The values i, j and k are the weights of nodes 1, 2 and 3.
  double iUnitDomainCoordinate;
  double jUnitDomainCoordinate;
  double kUnitDomainCoordinate;
  // Here the parameter t runs from 0 to 1 along a line (the quad version runs from 0 to 2). The
  // corner opposite the line gets 0, and the two end corners get t and 1-t, so the weights always
  // sum to 1. With node1IsFirstAtLine true, t=0 lands on the line's point id 1 from
  // GetStandardLineResultPointsTriangle. t is not clamped, so values outside 0 to 1 give a
  // negative weight.
  if (Gelmnt1.IsElementFirstOrder(elementInformation.ElementType))
  {
    switch (elementInformation.ElementLine)
    {
      // Line1 runs from node 2 to node 3. For example, t=0.25 with the flag true gives
      // (0,0.75,0.25), and with the flag false gives (0,0.25,0.75).
      case ElementLine.Line1 or ElementLine.Across1:
        iUnitDomainCoordinate = 0;
        if (node1IsFirstAtLine)
        {
          jUnitDomainCoordinate = 1 - unitDomainCoordinate;
          kUnitDomainCoordinate = unitDomainCoordinate;
        }
        else
        {
          jUnitDomainCoordinate = unitDomainCoordinate;
          kUnitDomainCoordinate = 1 - unitDomainCoordinate;
        }
        return new Point(resultPointId, iUnitDomainCoordinate, jUnitDomainCoordinate, kUnitDomainCoordinate, Point.PointType.AreaUnit);
      // Line2 runs from node 3 to node 1. For example, t=0.25 with the flag true gives
      // (0.25,0,0.75).
      case ElementLine.Line2 or ElementLine.Across2:
        jUnitDomainCoordinate = 0;
        if (node1IsFirstAtLine)
        {
          iUnitDomainCoordinate = unitDomainCoordinate;
          kUnitDomainCoordinate = 1 - unitDomainCoordinate;
        }
        else
        {
          iUnitDomainCoordinate = 1 - unitDomainCoordinate;
          kUnitDomainCoordinate = unitDomainCoordinate;
        }
        return new Point(resultPointId, iUnitDomainCoordinate, jUnitDomainCoordinate, kUnitDomainCoordinate, Point.PointType.AreaUnit);
      // Line3 runs from node 1 to node 2. For example, t=0.25 with the flag true gives
      // (0.75,0.25,0).
      case ElementLine.Line3 or ElementLine.Across3:
        kUnitDomainCoordinate = 0;
        if (node1IsFirstAtLine)
        {
          iUnitDomainCoordinate = 1 - unitDomainCoordinate;
          jUnitDomainCoordinate = unitDomainCoordinate;
        }
        else
        {
          iUnitDomainCoordinate = unitDomainCoordinate;
          jUnitDomainCoordinate = 1 - unitDomainCoordinate;
        }
        return new Point(resultPointId, iUnitDomainCoordinate, jUnitDomainCoordinate, kUnitDomainCoordinate, Point.PointType.AreaUnit);
      default: throw new SesamCoreUlsCapacityModelException("UlsResultPointsTria.ComputeAllThreeAreaUnitDomainCoordinates -- " +
                                                            "Illegal line definition for " +
                                                            "1. order triangle: "
                                                            + elementInformation.ElementLine.ToString());
    }
  }
  else
  {
    // This branch uses the same formulas for each line as the first-order branch, so both orders
    // return identical points for equal input.
    switch (elementInformation.ElementLine)
    {
      case ElementLine.Line1 or ElementLine.Across1:
        iUnitDomainCoordinate = 0;
        if (node1IsFirstAtLine)
        {
          jUnitDomainCoordinate = 1 - unitDomainCoordinate;
          kUnitDomainCoordinate = unitDomainCoordinate;
        }
        else
        {
          jUnitDomainCoordinate = unitDomainCoordinate;
          kUnitDomainCoordinate = 1 - unitDomainCoordinate;
        }
        return new Point(resultPointId, iUnitDomainCoordinate, jUnitDomainCoordinate, kUnitDomainCoordinate, Point.PointType.AreaUnit);
      case ElementLine.Line2 or ElementLine.Across2:
        jUnitDomainCoordinate = 0;
        if (node1IsFirstAtLine)
        {
          iUnitDomainCoordinate = unitDomainCoordinate;
          kUnitDomainCoordinate = 1 - unitDomainCoordinate;
        }
        else
        {
          iUnitDomainCoordinate = 1 - unitDomainCoordinate;
          kUnitDomainCoordinate = unitDomainCoordinate;
        }
        return new Point(resultPointId, iUnitDomainCoordinate, jUnitDomainCoordinate, kUnitDomainCoordinate, Point.PointType.AreaUnit);
      case ElementLine.Line3 or ElementLine.Across3:
        kUnitDomainCoordinate = 0;
        if (node1IsFirstAtLine)
        {
          iUnitDomainCoordinate = 1 - unitDomainCoordinate;
          jUnitDomainCoordinate = unitDomainCoordinate;
        }
        else
        {
          iUnitDomainCoordinate = unitDomainCoordinate;
          jUnitDomainCoordinate = 1 - unitDomainCoordinate;
        }
        return new Point(resultPointId, iUnitDomainCoordinate, jUnitDomainCoordinate, kUnitDomainCoordinate, Point.PointType.AreaUnit);
      // The message here names the second order, which the first-order branch's message does not.
      default: throw new SesamCoreUlsCapacityModelException("UlsResultPointsTria.ComputeAllThreeAreaUnitDomainCoordinates -- " +
                                                            "Illegal line definition for " +
                                                            "2. order triangle: "
                                                            + elementInformation.ElementLine.ToString());
    }
  }
}
}
}
