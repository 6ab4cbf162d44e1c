/*
 * Computes stresses for a four-node quadrilateral shell element and reshapes them for callers.
 * Each public stress method derives elastic constants into a per-thread Material, pins them with
 * the local node X/Y arrays, thicknesses and local displacements, and calls the native fqus32Hub,
 * which returns 30 values. In Global context that flat output is then mapped onto the requested
 * points in one of three ways: whole-element points through Id-to-slot tables, one element line by
 * midpoint or endpoint selection, or a cut between two lines through node pairs, interpolation and
 * FinalStresses. The constructors must fill _x, _y and _points before any stress call. Only the
 * whole-element overload accepts the Assembly context; the other two throw for it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MELVENIX.Sesam.Sif.Ellib.Cpp;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.FiniteElement.Data;
using MELVENIX.Sesam.Sif.FiniteElement.Helper;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// Geometry arrays and the result point order are fixed once in the constructor. The only state
/// that changes between calls is the material, and it is kept per thread.
/// </summary>
public class Fqus : SesamCoreElementQuadWarp
{
  public Fqus(SesamFiniteElementType elementType, List<Point> nodeCoordinates, List<double> nodeThicknesses,
    SesamCoreContext sesamCoreContext) : base(elementType, nodeCoordinates, nodeThicknesses, sesamCoreContext)
  {
    // Only the first four local node coordinates are read, in node order. Their X and Y become the
    // geometry that the native routine receives.
    var points = GetLocalNodeCoordinates();
    _x = [points[0].X, points[1].X, points[2].X, points[3].X];
    _y = [points[0].Y, points[1].Y, points[2].Y, points[3].Y];
    // The standard result points reordered for this element. The whole-element path reads the
    // native output triples in this order.
    _points = GetTheFqusResultPointOrder(SesamCoreContext);
  }

  /// <summary>
  /// Same setup as the other constructor; no coordinate list is passed to the base, but the local
  /// coordinates are still read afterwards.
  /// </summary>
  public Fqus(SesamFiniteElementType elementType, List<double> nodeThicknesses, SesamCoreContext sesamCoreContext) :
    base(elementType, nodeThicknesses,
      sesamCoreContext)
  {
    var points = GetLocalNodeCoordinates();
    _x = [points[0].X, points[1].X, points[2].X, points[3].X];
    _y = [points[0].Y, points[1].Y, points[2].Y, points[3].Y];
    _points = GetTheFqusResultPointOrder(SesamCoreContext);
  }

  /// <summary>
  /// Cut overload for a section that enters the element on lineA and leaves on lineB. The line
  /// codes tell whether each end sits at a node, on a line, parallel to a line or on a diagonal.
  /// </summary>
  public override IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material,
    List<Point> points, ElementLine lineA, ElementLine lineB,
    ElementLineCode lineCodeA, ElementLineCode lineCodeB, ElementSide side,
    ElementLineStressOption stressOption, double[] localDisplacements)
  {
    // Example: T[0]=200 and T[1]=60 give PoissonRatio 0.3 and YoungsModulus 200*(1-0.09)=182. The
    // ThreadLocal keeps concurrent calls from overwriting each other's values before they are
    // pinned.
    _material.Value!.PoissonRatio = material.T[1] / material.T[0];
    _material.Value.YoungsModulus = material.T[0] * (1.0 - _material.Value.PoissonRatio * _material.Value.PoissonRatio);
    // The same shared zero array fills both four-value slots. The pinned buffers are released when
    // the method returns.
    using var input = new PinnedStressInputDataShellElements(ElementNumber, _material.Value!, _x, _y,
      ZeroArray4, ZeroArray4, NodeThicknesses, localDisplacements);
    using var output = new PinnedStressOutputData(30);
    // The check runs after pinning but before the native call, so an Assembly caller gets an
    // exception and no results.
    if (SesamCoreContext != SesamCoreContext.Global)
      throw new ApplicationException("Fqus.ComputeTheFiniteElementStresses -- Unknown SesamCoreContext = " +
                                     SesamCoreContext);
    EllibCpp.fqus32Hub(input.GetData(), output.GetData());
    // Picks the mapping from the number of points and the pair of line codes.
    var sigmaArray = GetSigmaArrayQuad(points, lineA, lineB, lineCodeA, lineCodeB, side, output.GetSigmaArray());
    return EllibElementResultFactory.Create(points, StressComponentSpecification(), sigmaArray);
  }

  /// <summary>
  /// Single-line overload: returns values at the midpoint only, or at both endpoints and the
  /// midpoint, of one element edge.
  /// </summary>
  public override IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material,
    List<Point> points, ElementLine line, ElementSide side, ElementLineStressOption stressOption,
    double[] localDisplacements)
  {
    // Any other option is rejected before any work is done, so the helper's own option check is
    // never reached through this path.
    if (stressOption is not (ElementLineStressOption.MidPoint or ElementLineStressOption.EndPointsAndMidPoint))
      throw new ApplicationException("Fqus.ComputeTheFiniteElementStresses -- Unknown stress point option.");
    // Example: 6 points with SideAMidPoint passes, while 3 points with SideAMidPoint throws.
    // SideBMidPoint accepts only 1 or 3 points.
    if (!((points.Count == 2 || points.Count == 6) && side == ElementSide.SideAMidPoint) &&
        !((points.Count == 1 || points.Count == 3) && side == ElementSide.SideBMidPoint))
      throw new ApplicationException("Fqus.ComputeTheFiniteElementStresses -- Unknown result point and side definition.");
    // Diagonals and other line values are refused here because GetLineResultPoints only knows the
    // four edges.
    if (line is not (ElementLine.Line1 or ElementLine.Line2 or ElementLine.Line3 or ElementLine.Line4))
      throw new ApplicationException("Fqus.ComputeTheFiniteElementStresses -- Unknown line definition.");
    _material.Value!.PoissonRatio = material.T[1] / material.T[0];
    _material.Value.YoungsModulus = material.T[0] * (1.0 - _material.Value.PoissonRatio * _material.Value.PoissonRatio);
    using var input = new PinnedStressInputDataShellElements(ElementNumber, _material.Value!, _x, _y,
      ZeroArray4, ZeroArray4, NodeThicknesses, localDisplacements);
    using var output = new PinnedStressOutputData(30);
    if (SesamCoreContext != SesamCoreContext.Global)
      throw new ApplicationException("Fqus.ComputeTheFiniteElementStresses -- Unknown SesamCoreContext = " +
                                     SesamCoreContext);
    EllibCpp.fqus32Hub(input.GetData(), output.GetData());
    // Only line, side and option select the values; points is used only to label the result.
    var sigmaArray = GetSigmaArrayQuad(line, side, stressOption, output.GetSigmaArray());
    return EllibElementResultFactory.Create(points, StressComponentSpecification(), sigmaArray);
  }

  /// <summary>
  /// Whole-element overload: returns values at a set of points distributed over the element, chosen
  /// by their count.
  /// </summary>
  public override IBasicElementResult ComputeTheFiniteElementStresses(ISesamCoreMaterial material,
    List<Point> points, double[] localDisplacements, bool convertToAreaCoordinates = true)
  {
    _material.Value!.PoissonRatio = material.T[1] / material.T[0];
    _material.Value.YoungsModulus = material.T[0] * (1.0 - _material.Value.PoissonRatio * _material.Value.PoissonRatio);
    using var input = new PinnedStressInputDataShellElements(ElementNumber, _material.Value, _x, _y, ZeroArray4,
      ZeroArray4, NodeThicknesses, localDisplacements);
    using var output = new PinnedStressOutputData(30);
    // Unlike the other overloads, the native call happens before the context check, because
    // Assembly is a valid context here.
    EllibCpp.fqus32Hub(input.GetData(), output.GetData());
    // Assembly returns the raw 30 values labelled with _points, regardless of which points were
    // requested.
    if (SesamCoreContext == SesamCoreContext.Assembly)
      return EllibElementResultFactory.Create(_points, StressComponentSpecification(), output.GetSigmaArray());
    if (SesamCoreContext != SesamCoreContext.Global)
      throw new ApplicationException("Fqus.ComputeTheFiniteElementStresses -- Unknown Context = " +
                                     SesamCoreContext);
    // The count of the requested points selects the layout, while the Ids of _points decide where
    // each native triple lands.
    var sigmaArray = GetSigmaArrayQuad(points, _points, output.GetSigmaArray());
    return EllibElementResultFactory.Create(points, StressComponentSpecification(), sigmaArray);
  }

  /// <summary>
  /// Entry for cut sections. Three points mean start, middle and end of a cut. One point means a
  /// single node value.
  /// </summary>
  public static double[] GetSigmaArrayQuad(List<Point> points, ElementLine lineA, ElementLine lineB,
    ElementLineCode lineCodeA, ElementLineCode lineCodeB, ElementSide side, double[] sigma)
  {
    if (points.Count == 3)
    {
      // Both ends are parallel to the same edge, so the cut runs between that edge's two corner
      // nodes.
      if (lineCodeA == ElementLineCode.Parallel && lineCodeB == ElementLineCode.Parallel)
        return GetSigmaArrayParallelQuad(points, lineA, lineB, side, sigma);
      // The start is at a node of lineA, and the end lies somewhere inside lineB.
      if ((lineCodeA == ElementLineCode.SplitNode12 || lineCodeA == ElementLineCode.SplitNode23) &&
          (lineCodeB == ElementLineCode.TriNodeSplit1 || lineCodeB == ElementLineCode.TriNodeSplit2))
        return GetSigmaArrayNodeDissectedQuad(points, lineA, lineB, lineCodeA, side, sigma);
      if ((lineCodeA == ElementLineCode.TriNodeSplit1 || lineCodeA == ElementLineCode.TriNodeSplit2) &&
          (lineCodeB == ElementLineCode.SplitNode12 || lineCodeB == ElementLineCode.SplitNode23))
        return GetSigmaArrayDissectedNodeQuad(points, lineA, lineB, lineCodeB, side, sigma);
      // Both ends lie inside their lines, so both are interpolated.
      if ((lineCodeA == ElementLineCode.TriNodeSplit1 || lineCodeA == ElementLineCode.TriNodeSplit2) &&
          (lineCodeB == ElementLineCode.TriNodeSplit1 || lineCodeB == ElementLineCode.TriNodeSplit2))
        return GetSigmaArrayDissectedDissectedQuad(points, lineA, lineB, side, sigma);
      if (lineCodeA == ElementLineCode.Diagonal && lineCodeB == ElementLineCode.Diagonal)
        return GetSigmaArrayDiagonalQuad(points, lineA, lineB, side, sigma);
      throw new NotImplementedException(
        $"Fqus.GetSigmaArrayQuad -- Not implemented line code combination, line code A = {lineCodeA}, line code B = {lineCodeB}");
    }

    // For one point only lineA and lineCodeA decide the result, through the node pair of that line
    // end.
    if (points.Count == 1)
      return GetSigmaArrayPoint(GetLineNodeResultPoints(lineA, lineCodeA), side, sigma);
    throw new ApplicationException("Fqus.GetSigmaArrayQuad -- Illegal number of unit result points, Count = " +
                                   points.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
  }

  /// <summary>
  /// The cut coincides with one edge. lineB must equal lineA, and the first point decides which
  /// corner comes first.
  /// </summary>
  private static double[] GetSigmaArrayParallelQuad(List<Point> points, ElementLine lineA, ElementLine lineB,
    ElementSide side, double[] sigma)
  {
    ElementNode node1, node2;
    switch (lineA)
    {
      case ElementLine.Line1:
        (node1, node2) = points[0].X < 0 && points[0].Y < 0 ? (ElementNode.Node1, ElementNode.Node2) : (ElementNode.Node2, ElementNode.Node1);
        if (lineB != ElementLine.Line1)
          throw new ApplicationException("Fqus.GetSigmaArrayParallelQuad -- Illegal element line, Line B 1 = " + lineB);
        break;
      case ElementLine.Line2:
        (node1, node2) = points[0].X > 0 && points[0].Y < 0 ? (ElementNode.Node2, ElementNode.Node3) : (ElementNode.Node3, ElementNode.Node2);
        if (lineB != ElementLine.Line2)
          throw new ApplicationException("Fqus.GetSigmaArrayParallelQuad -- Illegal element line, Line B 2 = " + lineB);
        break;
      case ElementLine.Line3:
        (node1, node2) = points[0].X > 0 && points[0].Y > 0 ? (ElementNode.Node3, ElementNode.Node4) : (ElementNode.Node4, ElementNode.Node3);
        if (lineB != ElementLine.Line3)
          throw new ApplicationException("Fqus.GetSigmaArrayParallelQuad -- Illegal element line, Line B 3 = " + lineB);
        break;
      case ElementLine.Line4:
        (node1, node2) = points[0].X < 0 && points[0].Y > 0 ? (ElementNode.Node4, ElementNode.Node1) : (ElementNode.Node1, ElementNode.Node4);
        if (lineB != ElementLine.Line4)
          throw new ApplicationException("Fqus.GetSigmaArrayParallelQuad -- Illegal element line, Line B 4 = " + lineB);
        break;
      default:
        throw new ApplicationException("Fqus.GetSigmaArrayParallelQuad -- Illegal element line, Line A = " + lineB);
    }

    // Each node contributes its own pair of output points, as listed in the node switch.
    var stress1 = GetSigmaArrayPoint(GetLineNodeResultPoints(node1), side, sigma);
    var stress2 = GetSigmaArrayPoint(GetLineNodeResultPoints(node2), side, sigma);
    // The midpoint is derived from the two end values, not read from the native centre pair.
    var stressMid = GetStressesAtMidPoint(stress1, stress2, side);
    return FinalStresses(stress1, stressMid, stress2);
  }

  /// <summary>
  /// The start is the node of lineA picked by lineCodeA. The end is points[2], interpolated between
  /// lineB's end values.
  /// </summary>
  public static double[] GetSigmaArrayNodeDissectedQuad(List<Point> points, ElementLine lineA, ElementLine lineB,
    ElementLineCode lineCodeA, ElementSide side, double[] sigma)
  {
    var stress1 = GetSigmaArrayPoint(GetLineNodeResultPoints(lineA, lineCodeA), side, sigma);
    var stress2 =
      GetStressesAtPointOnLine(points[2],
        GetSigmaArrayEndPoints(GetLineResultPoints(lineB), side, sigma), lineB, side);
    var stressMid = GetStressesAtMidPoint(stress1, stress2, side);
    return FinalStresses(stress1, stressMid, stress2);
  }

  /// <summary>
  /// Mirror of the node-dissected case: points[0] is interpolated on lineA, and the end is lineB's
  /// node.
  /// </summary>
  public static double[] GetSigmaArrayDissectedNodeQuad(List<Point> points, ElementLine lineA, ElementLine lineB,
    ElementLineCode lineCodeB, ElementSide side, double[] sigma)
  {
    var stress1 =
      GetStressesAtPointOnLine(points[0],
        GetSigmaArrayEndPoints(GetLineResultPoints(lineA), side, sigma), lineA, side);
    var stress2 = GetSigmaArrayPoint(GetLineNodeResultPoints(lineB, lineCodeB), side, sigma);
    var stressMid = GetStressesAtMidPoint(stress1, stress2, side);
    return FinalStresses(stress1, stressMid, stress2);
  }

  /// <summary>
  /// Both ends are interpolated: points[0] along lineA and points[2] along lineB.
  /// </summary>
  public static double[] GetSigmaArrayDissectedDissectedQuad(List<Point> points, ElementLine lineA, ElementLine lineB,
    ElementSide side, double[] sigma)
  {
    var stress1 =
      GetStressesAtPointOnLine(points[0],
        GetSigmaArrayEndPoints(GetLineResultPoints(lineA), side, sigma), lineA, side);
    var stress2 =
      GetStressesAtPointOnLine(points[2],
        GetSigmaArrayEndPoints(GetLineResultPoints(lineB), side, sigma), lineB, side);
    var stressMid = GetStressesAtMidPoint(stress1, stress2, side);
    return FinalStresses(stress1, stressMid, stress2);
  }

  /// <summary>
  /// The cut runs along a diagonal. The first point's quadrant decides which corner comes first.
  /// </summary>
  private static double[] GetSigmaArrayDiagonalQuad(List<Point> points, ElementLine lineA, ElementLine lineB,
    ElementSide side, double[] sigma)
  {
    // This -1 stays in place when lineA is not a diagonal. GetLineNodeResultPoints then throws
    // "Unknown node", so no separate default case is needed.
    var pNode1 = (ElementNode)(-1);
    var pNode2 = (ElementNode)(-1);
    switch (lineA)
    {
      case ElementLine.DiagonalNode13:
        // Example: points[0]=(0.8,0.8) starts at Node3, while any point outside the X>0 and Y>0
        // quadrant starts at Node1.
        switch (points[0].X > 0 && points[0].Y > 0)
        {
          case true:
            pNode1 = ElementNode.Node3;
            pNode2 = ElementNode.Node1;
            break;
          default:
            pNode1 = ElementNode.Node1;
            pNode2 = ElementNode.Node3;
            break;
        }

        // Only the crossing diagonal is refused; any other lineB value passes.
        if (lineB == ElementLine.DiagonalNode24)
          throw new ApplicationException("Fqus.GetSigmaArrayDiagonalQuad -- Illegal element line, Line B = " +
                                          lineB);
        break;
      case ElementLine.DiagonalNode24:
        switch (points[0].X < 0 && points[0].Y > 0)
        {
          case true:
            pNode1 = ElementNode.Node4;
            pNode2 = ElementNode.Node2;
            break;
          default:
            pNode1 = ElementNode.Node2;
            pNode2 = ElementNode.Node4;
            break;
        }

        if (lineB == ElementLine.DiagonalNode13)
          throw new ApplicationException("Fqus.GetSigmaArrayDiagonalQuad -- Illegal element line, Line B = " +
                                          lineB);
        break;
    }

    var pStress1 = GetSigmaArrayPoint(GetLineNodeResultPoints(pNode1), side, sigma);
    var pStress2 = GetSigmaArrayPoint(GetLineNodeResultPoints(pNode2), side, sigma);
    // Unlike the other cut cases, the middle value comes from the native centre pair (8,9) instead
    // of being averaged from the ends.
    var pStressMid =
      GetSigmaArrayPoint(GetLineNodeResultPoints(ElementNode.MidpointNode),
        side, sigma);
    return FinalStresses(pStress1, pStressMid, pStress2);
  }

  /// <summary>
  /// Maps a point in the [-1,1] square to a 0..1 position along the given edge, then interpolates
  /// between that edge's end values.
  /// </summary>
  public static double[] GetStressesAtPointOnLine(Point point, double[] stressesAtLineEndPoints, ElementLine line,
    ElementSide side)
  {
    double localSpatialCoordinate;
    if (line == ElementLine.Line1 || line == ElementLine.Line3)
    {
      // Example on Line1: X=0.5 gives xi=1.5 and a position of 0.75. On Line3 the same X gives
      // 2-1.5=0.5 and a position of 0.25.
      var xi = 1.0 + point.X;
      // Line3 and Line4 run in the negative axis direction, so the position is reversed to count
      // from the line's first node.
      if (line == ElementLine.Line3) xi = 2.0 - xi;
      localSpatialCoordinate = xi / 2.0;
    }
    else if (line == ElementLine.Line2 || line == ElementLine.Line4)
    {
      var eta = 1.0 + point.Y;
      if (line == ElementLine.Line4) eta = 2.0 - eta;
      localSpatialCoordinate = eta / 2.0;
    }
    else
      throw new ApplicationException("Fqus.GetStressesAtPointOnLine -- Illegal element line, Line = " + line);

    return GetStressesAtLocalUnitDomainCoordinate(localSpatialCoordinate, stressesAtLineEndPoints, side,
      "Fqus.GetStressesAtPointOnLine");
  }

  /// <summary>
  /// Selects the single-line extraction. Unknown options throw with the caller's method name in the
  /// message.
  /// </summary>
  private static double[] GetSigmaArrayQuad(ElementLine line, ElementSide side,
    ElementLineStressOption stressOption,
    double[] sigma)
  {
    if (stressOption == ElementLineStressOption.MidPoint) return GetSigmaArrayQuadMidPoint(line, side, sigma);
    if (stressOption == ElementLineStressOption.EndPointsAndMidPoint)
      return GetSigmaArrayQuadEndPointsAndMidPoint(line, side, sigma);
    throw new ApplicationException("Fqus.ComputeTheFiniteElementStresses -- Unknown stress point option.");
  }

  private static double[] GetSigmaArrayQuadMidPoint(ElementLine line, ElementSide side,
    double[] sigma)
  {
    return GetSigmaArrayMidPoint(GetLineResultPoints(line), side, sigma);
  }

  private static double[] GetSigmaArrayQuadEndPointsAndMidPoint(ElementLine line,
    ElementSide side,
    double[] sigma)
  {
    return GetSigmaArrayEndPointsAndMidPoint(GetLineResultPoints(line), side, sigma);
  }

  /// <summary>
  /// Four output indexes per edge: the pair of its first node, then the pair of its second node.
  /// </summary>
  public static (int, int, int, int) GetLineResultPoints(ElementLine line)
  {
    switch (line)
    {
      case ElementLine.Line1:
        return (0, 1, 2, 3);
      case ElementLine.Line2:
        return (2, 3, 4, 5);
      case ElementLine.Line3:
        return (4, 5, 6, 7);
      case ElementLine.Line4:
        // Line4 wraps from node 4, at pair (6,7), back to node 1, at pair (0,1).
        return (6, 7, 0, 1);
      default:
        throw new ApplicationException("Fqus.Unknown line: " + line);
    }
  }

  /// <summary>
  /// SplitNode12 picks the pair of the line's first node; every other code picks its second node.
  /// Example: Line2 with SplitNode23 gives (4,5), the pair of node 3.
  /// </summary>
  public static (int, int) GetLineNodeResultPoints(ElementLine line, ElementLineCode lineCode)
  {
    switch (line)
    {
      case ElementLine.Line1:
        return lineCode == ElementLineCode.SplitNode12 ? (0, 1) : (2, 3);
      case ElementLine.Line2:
        return lineCode == ElementLineCode.SplitNode12 ? (2, 3) : (4, 5);
      case ElementLine.Line3:
        return lineCode == ElementLineCode.SplitNode12 ? (4, 5) : (6, 7);
      case ElementLine.Line4:
        return lineCode == ElementLineCode.SplitNode12 ? (6, 7) : (0, 1);
      default:
        throw new ApplicationException("Fqus.Unknown line: " + line);
    }
  }

  /// <summary>
  /// Each corner owns two consecutive output indexes, and the centre owns (8,9), giving ten points
  /// in all.
  /// </summary>
  private static (int, int) GetLineNodeResultPoints(ElementNode node)
  {
    switch (node)
    {
      case ElementNode.MidpointNode:
        return (8, 9);
      case ElementNode.Node1:
        return (0, 1);
      case ElementNode.Node2:
        return (2, 3);
      case ElementNode.Node3:
        return (4, 5);
      case ElementNode.Node4:
        return (6, 7);
      default: throw new ApplicationException("Fqus.Unknown node: " + node);
    }
  }

  /// <summary>
  /// The counts 10, 8, 5, 2 and 1 select the layout; any other count throws. The requested points
  /// are used only for their count.
  /// </summary>
  private static double[] GetSigmaArrayQuad(List<Point> points, List<Point> sesamPoints,
    double[] sigma)
  {
    if (points.Count == 10)
      return GetSigmaArrayQuad10(sesamPoints, sigma);
    if (points.Count == 8)
      return GetSigmaArrayQuad8(sesamPoints, sigma);
    if (points.Count == 5)
      return GetSigmaArrayQuad5(sesamPoints, sigma);
    if (points.Count == 2)
      return GetSigmaArrayQuad2(sesamPoints, sigma);
    if (points.Count == 1)
      return GetSigmaArrayQuad1(sesamPoints, sigma);
    throw new ApplicationException(
      "Fqus.GetSigmaArrayQuad -- Illegal and not understood result point distribution, number of result points = " +
      points.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
  }

  private static double[] GetSigmaArrayQuad10(List<Point> sesamPoints, double[] sigma)
  {
    return FillSigmaArray(30, sesamPoints, sigma, SortOrderQuad10);
  }

  private static double[] GetSigmaArrayQuad8(List<Point> sesamPoints, double[] sigma)
  {
    // Ids 3 and 8 are missing from this table, so those triples are dropped and the result shrinks
    // to 24 values.
    return FillSigmaArray(24, sesamPoints, sigma, SortOrderQuad8);
  }

  private static double[] GetSigmaArrayQuad5(List<Point> sesamPoints, double[] sigma)
  {
    // Averages each triple of Ids 1 to 5 with the triple of the Id five higher. Example: slot 0 is
    // the mean of sigmaArray10[0] and sigmaArray10[15].
    var sigmaArray10 = GetSigmaArrayQuad10(sesamPoints, sigma);
    return
    [
      (sigmaArray10[0] + sigmaArray10[15]) / 2.0,
      (sigmaArray10[1] + sigmaArray10[16]) / 2.0,
      (sigmaArray10[2] + sigmaArray10[17]) / 2.0,
      (sigmaArray10[3] + sigmaArray10[18]) / 2.0,
      (sigmaArray10[4] + sigmaArray10[19]) / 2.0,
      (sigmaArray10[5] + sigmaArray10[20]) / 2.0,
      (sigmaArray10[6] + sigmaArray10[21]) / 2.0,
      (sigmaArray10[7] + sigmaArray10[22]) / 2.0,
      (sigmaArray10[8] + sigmaArray10[23]) / 2.0,
      (sigmaArray10[9] + sigmaArray10[24]) / 2.0,
      (sigmaArray10[10] + sigmaArray10[25]) / 2.0,
      (sigmaArray10[11] + sigmaArray10[26]) / 2.0,
      (sigmaArray10[12] + sigmaArray10[27]) / 2.0,
      (sigmaArray10[13] + sigmaArray10[28]) / 2.0,
      (sigmaArray10[14] + sigmaArray10[29]) / 2.0
    ];
  }

  private static double[] GetSigmaArrayQuad2(List<Point> sesamPoints, double[] sigma)
  {
    // Keeps only Ids 3 and 8, in that order.
    return FillSigmaArray(6, sesamPoints, sigma, SortOrderQuad2);
  }

  private static double[] GetSigmaArrayQuad1(List<Point> sesamPoints, double[] sigma)
  {
    // Averages the Id 3 triple with the Id 8 triple, giving one point.
    var sigmaArray2 = GetSigmaArrayQuad2(sesamPoints, sigma);
    return
    [
      (sigmaArray2[0] + sigmaArray2[3]) / 2.0,
      (sigmaArray2[1] + sigmaArray2[4]) / 2.0,
      (sigmaArray2[2] + sigmaArray2[5]) / 2.0
    ];
  }

  /// <summary>
  /// The i-th triple of sigma belongs to the i-th point of sesamPoints. The point's Id gives its
  /// start slot, and slots that no point fills stay 0.
  /// </summary>
  private static double[] FillSigmaArray(int size, List<Point> sesamPoints, double[] sigma,
    SortedDictionary<int, int> sortOrder)
  {
    var sigmaArray = new double[size];
    var ii = 0;
    foreach (var point in sesamPoints)
    {
      // A point whose Id is missing from the table is skipped.
      if (sortOrder.TryGetValue(point.Id, out var count))
      {
        sigmaArray[count] = sigma[ii];
        sigmaArray[count + 1] = sigma[ii + 1];
        sigmaArray[count + 2] = sigma[ii + 2];
      }

      // ii advances even for skipped points, so later triples stay aligned with their position in
      // sesamPoints.
      ii += 3;
    }

    return sigmaArray;
  }

  public override List<double> TheRegularIjkPlanesInGlobalCoordinates(List<Point> point)
  {
    // The ten result points are first moved to global coordinates, then packed into the plane
    // layout.
    return SetUpTheRegularIjkPlanes(ComputeResultPointGlobalCoordinates(point));
  }

  private static List<Point> GetTheFqusResultPointOrder(SesamCoreContext sesamCoreContext)
  {
    // The standard points are reordered by index; the list is assumed to hold at least ten
    // entries.
    var points = Rdielcor.GetTheStandardUnitDomainResultPointCoordinatesOfSesamA(SesamFiniteElementType.Fqus,
      sesamCoreContext);
    return
    [
      points[0],
      points[5],
      points[1],
      points[6],
      points[4],
      points[9],
      points[3],
      points[8],
      points[2],
      points[7]
    ];
  }

  /// <summary>
  /// Per point the 1-based Id, then X, Y, Z; a -1 fills each empty slot of the 3 x 3 grid of a
  /// layer, so each five-point layer takes 9 slots. Exactly ten transformed points are required.
  /// </summary>
  private static List<double> SetUpTheRegularIjkPlanes(List<Point> theTransformedResultPointCoordinates)
  {
    // The second layer starts right after point 5's Z, which is why no -1 follows it.
    return
    [
      1.0,
      theTransformedResultPointCoordinates[0].X,
      theTransformedResultPointCoordinates[0].Y,
      theTransformedResultPointCoordinates[0].Z,
      -1.0,
      2.0,
      theTransformedResultPointCoordinates[1].X,
      theTransformedResultPointCoordinates[1].Y,
      theTransformedResultPointCoordinates[1].Z,
      -1.0,
      3.0,
      theTransformedResultPointCoordinates[2].X,
      theTransformedResultPointCoordinates[2].Y,
      theTransformedResultPointCoordinates[2].Z,
      -1.0,
      4.0,
      theTransformedResultPointCoordinates[3].X,
      theTransformedResultPointCoordinates[3].Y,
      theTransformedResultPointCoordinates[3].Z,
      -1.0,
      5.0,
      theTransformedResultPointCoordinates[4].X,
      theTransformedResultPointCoordinates[4].Y,
      theTransformedResultPointCoordinates[4].Z,
      6.0,
      theTransformedResultPointCoordinates[5].X,
      theTransformedResultPointCoordinates[5].Y,
      theTransformedResultPointCoordinates[5].Z,
      -1.0,
      7.0,
      theTransformedResultPointCoordinates[6].X,
      theTransformedResultPointCoordinates[6].Y,
      theTransformedResultPointCoordinates[6].Z,
      -1.0,
      8.0,
      theTransformedResultPointCoordinates[7].X,
      theTransformedResultPointCoordinates[7].Y,
      theTransformedResultPointCoordinates[7].Z,
      -1.0,
      9.0,
      theTransformedResultPointCoordinates[8].X,
      theTransformedResultPointCoordinates[8].Y,
      theTransformedResultPointCoordinates[8].Z,
      -1.0,
      10.0,
      theTransformedResultPointCoordinates[9].X,
      theTransformedResultPointCoordinates[9].Y,
      theTransformedResultPointCoordinates[9].Z
    ];
  }

  /// <summary>
  /// Local X of nodes 1 to 4, passed unchanged to every native call.
  /// </summary>
  private readonly double[] _x;
  private readonly double[] _y;
  private readonly List<Point> _points;
  /// <summary>
  /// Shared and never written, so every instance can pass the same array.
  /// </summary>
  private static readonly double[] ZeroArray4 = new double[4];

  /// <summary>
  /// Each thread gets its own Material, because the stress methods write to it before pinning.
  /// </summary>
  private readonly ThreadLocal<Material> _material =
    new(() => new Material());

  /// <summary>
  /// Maps a point Id to the start slot of its triple. Ids 1 to 10 map to slots 0 to 27 in steps of
  /// 3.
  /// </summary>
  private static readonly SortedDictionary<int, int> SortOrderQuad10 = new()
  {
    { 1, 0 },
    { 2, 3 },
    { 3, 6 },
    { 4, 9 },
    { 5, 12 },
    { 6, 15 },
    { 7, 18 },
    { 8, 21 },
    { 9, 24 },
    { 10, 27 }
  };

  /// <summary>
  /// Same as the ten-point table without Ids 3 and 8; the remaining Ids are packed densely into 24
  /// slots.
  /// </summary>
  private static readonly SortedDictionary<int, int> SortOrderQuad8 = new()
  {
    { 1, 0 },
    { 2, 3 },
    { 4, 6 },
    { 5, 9 },
    { 6, 12 },
    { 7, 15 },
    { 9, 18 },
    { 10, 21 }
  };

  /// <summary>
  /// Keeps only the triples of Ids 3 and 8.
  /// </summary>
  private static readonly SortedDictionary<int, int> SortOrderQuad2 = new()
  {
    { 3, 0 },
    { 8, 3 }
  };
}
