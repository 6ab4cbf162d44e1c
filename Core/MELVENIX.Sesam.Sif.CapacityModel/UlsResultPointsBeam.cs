/*
 * Maps a beam node to a fixed result point on the element's natural axis, which runs from -1 to 1,
 * with the other two coordinates held at zero and every point tagged FiniteElement. The caller
 * chooses the point id. Element order, read through Gelmnt1.IsElementFirstOrder, decides which
 * nodes are legal, and any other node throws SesamCoreUlsCapacityModelException.
 */
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
/// <summary>
/// Uls result points for a one-dimensional element
/// </summary>
public static class UlsResultPointsBeam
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
  // A first-order beam has only two end nodes, at -1 and +1. Because this branch always returns or
  // throws, the switch below runs only for element types that are not first order.
  if (Gelmnt1.IsElementFirstOrder(elementInformation.ElementType))
  {
    switch (connectedNode)
    {
      case ElementNode.Node1: return new Point(resultPointId, -1, 0, 0, Point.PointType.FiniteElement);
      case ElementNode.Node2: return new Point(resultPointId, 1, 0, 0, Point.PointType.FiniteElement);
      default: throw new SesamCoreUlsCapacityModelException("UlsResultPointsQuad.GetStandardNodeResultPoint -- " +
                                                            "Illegal node definition for " +
                                                            "1. order beam: "
                                                            + connectedNode.ToString());
    }
  }
  // A second-order beam adds a middle node, so Node2 sits at 0 and Node3 takes the far end at +1.
  // The same Node2 therefore gets a different position than in the first-order case.
  switch (connectedNode)
  {
    case ElementNode.Node1: return new Point(resultPointId, -1, 0, 0, Point.PointType.FiniteElement);
    case ElementNode.Node2: return new Point(resultPointId,  0, 0, 0, Point.PointType.FiniteElement);
    case ElementNode.Node3: return new Point(resultPointId,  1, 0, 0, Point.PointType.FiniteElement);
    default: throw new SesamCoreUlsCapacityModelException("UlsResultPointsQuad.GetStandardNodeResultPoint -- " +
                                                          "Illegal node definition for " +
                                                          "2. order beam: "
                                                          + connectedNode.ToString());
  }
}

/// <summary>
/// Get standard uls result point on an element's mid node
/// </summary>
/// <param name="resultPointId"></param>
/// <returns></returns>
public static Point GetStandardMidNodeResultPoint(int resultPointId)
{
    // This is the same position as Node2 of a second-order beam: the centre of the axis, whatever
    // the element order.
    return new Point(resultPointId, 0, 0, 0, Point.PointType.FiniteElement);
}
}
}
