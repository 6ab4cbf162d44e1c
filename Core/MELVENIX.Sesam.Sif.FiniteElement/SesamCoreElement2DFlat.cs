using System;
using System.Collections.Generic;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.Sif.FiniteElement.Data;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// Represents a two-dimensional flat finite element (such as MITC4 shell elements) and provides functionality for stress computation,
/// transformation, and result extraction in 2D results coordinate systems.
/// </summary>
/// <remarks>SesamCoreElement2DFlat extends SesamCoreElement to support flat (planar) elements, enabling computation
/// and manipulation of stresses in 2D domains. It offers methods to select and extract stress components relevant to
/// shell and plane stress elements, supporting both local and global coordinate systems. This class is typically used
/// in analysis workflows that require post-processing of stress results for structural elements aligned in a
/// plane.</remarks>
public class SesamCoreElement2DFlat : SesamCoreElement
{
  /// <summary>
  /// The same static array instance is returned on every call, so callers share it and a change to
  /// one element's result would be seen by all flat elements.
  /// </summary>
  private static readonly RdstressCompRef[] StressComponentSpecification2DFlat = [RdstressCompRef.Sigxx, RdstressCompRef.Sigyy, RdstressCompRef.Tauxy];

  /// <summary>
  /// Initializes a new instance of the SesamCoreElement2DFlat class with the specified element type, node
  /// coordinates, node thicknesses, and core context.
  /// </summary>
  /// <param name="elementType">The type of finite element to create. Specifies the element's formulation and behavior.</param>
  /// <param name="nodeCoordinates">A list of points representing the coordinates of each node in the element.</param>
  /// <param name="nodeThicknesses">A list of thickness values corresponding to each node in the element. The order of thicknesses should match the
  /// order of node coordinates.</param>
  /// <param name="sesamCoreContext">The core context that provides context and services for the finite element during construction and analysis.</param>
  public SesamCoreElement2DFlat(SesamFiniteElementType elementType, List<Point> nodeCoordinates, List<double> nodeThicknesses, SesamCoreContext sesamCoreContext) : base(elementType, nodeCoordinates, nodeThicknesses, true, sesamCoreContext)
  { }

  /// <summary>
  /// Initializes a new instance of the SesamCoreElement2DFlat class with the specified element type, node
  /// thicknesses, and core context, without assigning node coordinates.
  /// </summary>
  /// <param name="elementType">The type of finite element to create. Specifies the element's formulation and behavior.</param>
  /// <param name="nodeThicknesses">A list of thickness values corresponding to each node in the element.</param>
  /// <param name="sesamCoreContext">The core context that provides context and services for the finite element during construction and analysis.</param>
  public SesamCoreElement2DFlat(SesamFiniteElementType elementType, List<double> nodeThicknesses, SesamCoreContext sesamCoreContext) : base(elementType, nodeThicknesses, true, sesamCoreContext)
  { }


  /// <inheritdoc />
  public override List<TransformationMatrix> NodalTransformationMatrices()
  {
    // The cached list is returned on every later call, so the matrix reflects the node coordinates
    // present at the first call.
    if (AreNodalTransformationMatricesComputed)
    {
      return NodalTransformationMatricesBackingField!;
    }
    else if (AreNodalCoordinatesAssigned)
    {
      // A flat element has one local frame shared by all nodes, so the list always holds a single
      // matrix; CoordinatesInAPlane and the local displacement and coordinate methods index it
      // with [0] and rely on that.
      NodalTransformationMatricesBackingField = [SesamCoreElementStatic.ComputeLocalToGlobalTransformation(NodeCoordinates!)];
      // The flag is set only after the backing field is filled, so a later call never returns an
      // unassigned list.
      AreNodalTransformationMatricesComputed = true;
      return NodalTransformationMatricesBackingField;
    }
    else
    {
      // Elements built through the constructor without coordinates reach this branch until
      // coordinates are assigned.
      throw new ApplicationException("SesamCoreElement2DFlat.NodalTransformationMatrices -- nodal coordinates are not assigned");
    }
  }

  /// <inheritdoc />
  public override List<TransformationMatrix> ResultPointTransformationMatrices(List<Point> points)
  {
    // Once computed, the cached list is returned whatever points are passed on later calls.
    if (AreResultPointTransformationMatricesComputed)
    {
      return ResultPointTransformationMatricesBackingField!;
    }
    else
    {
      // The points argument is not used: on a flat element every result point shares the nodal
      // frame, so the same single matrix serves them all.
      ResultPointTransformationMatricesBackingField = [NodalTransformationMatrices()[0]];
      AreResultPointTransformationMatricesComputed = true;
      return ResultPointTransformationMatricesBackingField;
    }
  }

  /// <inheritdoc />
  public override double[] ComputeTheLocalDisplacementVector(double[] globalDisplacements)
  {
    // All nodes are transformed with the one element frame, so the global vector is taken to hold
    // the nodes in element order.
    return SesamCoreElementStatic.ComputeLocalDisplacements(globalDisplacements, NodalTransformationMatrices()[0]);
  }

  /// <summary>
  /// Returns the stress reference components that define how stress values are referenced for 2D flat elements.
  /// </summary>
  /// <returns>An array of RdstressCompRef values representing the stress reference components used for two-dimensional flat
  /// elements. Each value specifies a particular stress direction or type applicable to the element's formulation.
  /// The array is empty if no reference components are defined.</returns>
  public override RdstressCompRef[] StressComponentSpecification() => StressComponentSpecification2DFlat;

  /// <inheritdoc />
  protected override List<Point> GetLocalNodeCoordinates()
  {
    if (AreLocalNodalCoordinatesComputed)
    {
      return LocalNodeCoordinates!;
    }
    if (AreNodalCoordinatesAssigned)
    {
      // Local coordinates are expressed in the same single frame used for displacements, so both
      // stay consistent.
      LocalNodeCoordinates = SesamCoreElementStatic.ComputeLocalNodeCoordinates(NodeCoordinates!, NodalTransformationMatrices()[0]);
      return LocalNodeCoordinates;
    }
    else
    {
      throw new ApplicationException("SesamCoreElement2DFlat.GetLocalNodeCoordinates -- nodal coordinates are not assigned");
    }
  }

  /// <inheritdoc />
  protected override List<Point> CoordinatesInAPlane(double zeta, List<TransformationMatrix> nodalTransformationMatrices)
  {
    // A flat element carries exactly one transformation matrix, as built in
    // NodalTransformationMatrices; any other count means the list did not come from this class.
    if (nodalTransformationMatrices.Count == 1)
    {
      // we are here if we are in a 2d flat element
      List<Point> points = [];
      // zeta runs from -1 at the lower surface to +1 at the upper surface, so halving it turns a
      // node thickness into an offset from the mid-plane. Example: zeta = 1 and thickness 0.02
      // give an offset of 0.01 along the normal; zeta = 0 returns the nodes unchanged.
      double factor = zeta / 2; // t*zeta/2 is the step size in the normal direction, where t is the thickness of the element, and zeta is the local coordinate in the normal direction
      for (int i = 0; i < NodeCoordinates!.Count; i++)
      {
        double normalDisplacement = factor * NodeThicknesses[i];
        // Entries 6 to 8 of T are used here as the element normal, so every node is shifted along
        // the same direction, which holds only because a flat element has a single frame.
        double x = NodeCoordinates[i].X + normalDisplacement * nodalTransformationMatrices[0].T[6];
        double y = NodeCoordinates[i].Y + normalDisplacement * nodalTransformationMatrices[0].T[7];
        double z = NodeCoordinates[i].Z + normalDisplacement * nodalTransformationMatrices[0].T[8];
        points.Add(new Point(x, y, z));
      }
      return points;
    }
    else
    {
      throw new ApplicationException("SesamCoreElement.CoordinatesInAPlane -- the number nodal transformation matrices is not one.");
    }
  }

  /// <summary>
  /// Retrieves the stress components associated with a specific result point from the provided stress data array.
  /// </summary>
  /// <remarks>The method slices the input array to extract the relevant stress values for the specified point.
  /// For arrays with three, five, or six components, the corresponding stress components are returned directly. For
  /// other component counts, the method returns a copy of the relevant segment of the array.</remarks>
  /// <param name="resultPoint">The zero-based index of the result point for which to retrieve stress components.</param>
  /// <param name="sigma">A read-only list containing stress components for all result points, stored sequentially. The length must be at
  /// least (resultPoint + 1) * numberOfStressStateComponents.</param>
  /// <param name="numberOfStressStateComponents">The number of stress components expected for each result point. Typical values are 3, 5, or 6; other
  /// positive values are also supported.</param>
  /// <returns>An array of double values representing the stress components for the specified result point. The order and
  /// meaning of the components depend on the numberOfStressStateComponents parameter.</returns>
  public static double[] GetStressAtGivenPoint(int resultPoint, IReadOnlyList<double> sigma, int numberOfStressStateComponents)
  {
    // sigma is stored point by point with a fixed block size. Example: resultPoint 2 with 3
    // components starts at index 6 and reads indices 6, 7 and 8.
    int startPosition = resultPoint * numberOfStressStateComponents;
    // The 3, 5 and 6 cases give the same result as the loop in the default branch; they differ
    // only in how the array is filled.
    switch (numberOfStressStateComponents)
    {
      case 3:
        {
          return [sigma[startPosition], sigma[startPosition + 1], sigma[startPosition + 2]];
        }
      case 5:
        {
          return [sigma[startPosition], sigma[startPosition + 1], sigma[startPosition + 2], sigma[startPosition + 3], sigma[startPosition + 4]];
        }
      case 6:
        {
          return [sigma[startPosition], sigma[startPosition + 1], sigma[startPosition + 2], sigma[startPosition + 3], sigma[startPosition + 4], sigma[startPosition + 5]];
        }
      default:
        {
          double[] result = new double[numberOfStressStateComponents];
          for (int i = 0; i < numberOfStressStateComponents; i++)
          {
            result[i] = sigma[startPosition + i];
          }
          return result;
        }
    }
  }

  /// <summary>
  /// Computes the average stress components at the exact half-point along the line connecting two specified result
  /// points.
  /// </summary>
  /// <remarks>The method averages each stress component between the two specified points, regardless of the
  /// number of stress state components. The order of the returned components matches the order in the input
  /// array.</remarks>
  /// <param name="resultPointA">The zero-based index of the first result point.</param>
  /// <param name="resultPointB">The zero-based index of the second result point.</param>
  /// <param name="sigma">A read-only list containing stress components for all result points. The length must be at least sufficient to
  /// accommodate all result points and their corresponding stress state components.</param>
  /// <param name="numberOfStressStateComponents">The number of stress components per result point. For example, 3 for planar stress, 6 for full stress state.
  /// Must be a positive integer.</param>
  /// <returns>An array of double values representing the average stress components at the exact half-point between the
  /// two specified result points.</returns>
  protected static double[] GetAverageAtHalfPointAlongLine(int resultPointA, int resultPointB, IReadOnlyList<double> sigma, int numberOfStressStateComponents)
  {
    // Both points use the same block layout. Example: points 0 and 3 with 3 components average
    // index 0 with 9, 1 with 10 and 2 with 11.
    int startPosition = resultPointA * numberOfStressStateComponents;
    int endPosition = resultPointB * numberOfStressStateComponents;
    switch (numberOfStressStateComponents)
    {
      case 3:
        {
          // Each component is the plain mean. Example: 10 and 20 give 15.
          return
          [
            (sigma[startPosition] + sigma[endPosition]) * 0.5,
            (sigma[startPosition + 1] + sigma[endPosition + 1]) * 0.5,
            (sigma[startPosition + 2] + sigma[endPosition + 2]) * 0.5
          ];
        }
      case 5:
        {
          return
          [
            (sigma[startPosition] + sigma[endPosition]) * 0.5,
            (sigma[startPosition + 1] + sigma[endPosition + 1]) * 0.5,
            (sigma[startPosition + 2] + sigma[endPosition + 2]) * 0.5,
            (sigma[startPosition + 3] + sigma[endPosition + 3]) * 0.5,
            (sigma[startPosition + 4] + sigma[endPosition + 4]) * 0.5
          ];
        }
      case 6:
        {
          return
          [
            (sigma[startPosition] + sigma[endPosition]) * 0.5,
            (sigma[startPosition + 1] + sigma[endPosition + 1]) * 0.5,
            (sigma[startPosition + 2] + sigma[endPosition + 2]) * 0.5,
            (sigma[startPosition + 3] + sigma[endPosition + 3]) * 0.5,
            (sigma[startPosition + 4] + sigma[endPosition + 4]) * 0.5,
            (sigma[startPosition + 5] + sigma[endPosition + 5]) * 0.5
          ];
        }
      default:
        {
          double[] result = new double[numberOfStressStateComponents];
          for (int i = 0; i < numberOfStressStateComponents; i++)
          {
            result[i] = (sigma[startPosition + i] + sigma[endPosition + i]) * 0.5;
          }
          return result;
        }
    }
  }

  /// <summary>
  /// Computes the stress components at the mid-plane by averaging the stresses at the lower and upper surfaces.
  /// </summary>
  /// <remarks>The method averages corresponding stress components from both surfaces, supporting common
  /// stress state formats such as one-dimensional, two-dimensional, and three-dimensional stress vectors. If an
  /// unsupported number of components is specified, the method falls back to a generic averaging
  /// approach.</remarks>
  /// <param name="stressesLower">A read-only list containing the stress components at the lower surface. The list must contain at least as many
  /// elements as specified by numberOfStressStateComponents.</param>
  /// <param name="stressesUpper">A read-only list containing the stress components at the upper surface. The list must contain at least as many
  /// elements as specified by numberOfStressStateComponents.</param>
  /// <param name="numberOfStressStateComponents">The number of stress components to average. This value determines how many corresponding components are
  /// taken from each input list.</param>
  /// <returns>An enumerable collection of doubles representing the averaged stress components at the mid-plane. The number
  /// of elements in the returned collection matches the specified number of stress state components.</returns>
  protected static IEnumerable<double> GetResultAtMiddlePlane(IReadOnlyList<double> stressesLower, IReadOnlyList<double> stressesUpper, int numberOfStressStateComponents)
  {
    // The two lists are averaged component by component from index 0, so each must hold at least
    // numberOfStressStateComponents values; extra values are ignored.
    switch (numberOfStressStateComponents)
    {
      case 3:
        {
          return
          [
            (stressesLower[0] + stressesUpper[0]) * 0.5,
            (stressesLower[1] + stressesUpper[1]) * 0.5,
            (stressesLower[2] + stressesUpper[2]) * 0.5
          ];
        }
      case 5:
        {
          return
          [
            (stressesLower[0] + stressesUpper[0]) * 0.5,
            (stressesLower[1] + stressesUpper[1]) * 0.5,
            (stressesLower[2] + stressesUpper[2]) * 0.5,
            (stressesLower[3] + stressesUpper[3]) * 0.5,
            (stressesLower[4] + stressesUpper[4]) * 0.5
          ];
        }
      case 6:
        {
          return
          [
            (stressesLower[0] + stressesUpper[0]) * 0.5,
            (stressesLower[1] + stressesUpper[1]) * 0.5,
            (stressesLower[2] + stressesUpper[2]) * 0.5,
            (stressesLower[3] + stressesUpper[3]) * 0.5,
            (stressesLower[4] + stressesUpper[4]) * 0.5,
            (stressesLower[5] + stressesUpper[5]) * 0.5
          ];
        }
      default:
        {
          double[] result = new double[numberOfStressStateComponents];
          for (int i = 0; i < numberOfStressStateComponents; i++)
          {
            result[i] = (stressesLower[i] + stressesUpper[i]) * 0.5;
          }
          return result;
        }
    }
  }

  /// <summary>
  /// Computes the stress values at the mid-edge locations given a set of corner node indices and a stress array.
  /// </summary>
  /// <remarks>The returned array is arranged to support averaging methods that evaluate stresses at both the
  /// element side and its opposite. This method is intended for use with iso-parametric elements, where node indices
  /// are specific to the element type being used.</remarks>
  /// <param name="tuple">A tuple containing four integer indices in the order left-bottom, right-bottom, left-top and right-top.
  /// The nodes should be consistently ordered according to the element type and type of numerical integration.</param>
  /// <param name="side">The element side from which the reaction resultants or stresses are extracted.</param>
  /// <param name="sigma">A reference to an array of doubles containing the stress values for the specified points.</param>
  /// <param name="numberOfStressStateComponents"></param>
  /// <returns>An array of doubles holding the stresses at the middle of the left line followed by those at the middle of
  /// the right line; for other sides than the element side, the average of these two.</returns>
  protected static double[] GetSigmaArrayMidPoint((int, int, int, int) tuple, ElementSide side, double[] sigma, int numberOfStressStateComponents = 3)
  {
    // we want the points approximately in the middle on the lines from point 0 to 3 and on the lines from 1 to 2,
    // i.e. point 0-3 and point 1-2 are the extreme points on the corresponding line, and (point 0 + point 3)/2 is
    // the approximate middle point on the line from point 0 to 3.
    // the four points use local iso-parametric coordinates
    (int point0, int point1, int point3, int point2) = tuple;

    // we don't want to extrapolate the stresses to the boundary, but interpolate the stresses to a position that is strictly inside;
    // it is still the case that point0, point1 are the points defining the position at which we want to compute the local stresses (i.e. ze1, ze2 in Basle)
    // but we need to know more to interpolate the stress; i.e. it is not sufficient to request the stresses at ze1, ze2, to define the stress as a function of position, we need one more point.
    // note that it is unnecessary precisely in the case when requesting stress at an existing result point.
    double[] stressValuesAtPointA = GetAverageAtHalfPointAlongLine(point0, point3, sigma, numberOfStressStateComponents);
    // The tuple is deconstructed as (point0, point1, point3, point2), so the third item (left-top)
    // becomes point3 and the fourth (right-top) becomes point2. Point A is therefore the middle of
    // the left line and point B the middle of the right line.
    double[] stressValuesAtPointB = GetAverageAtHalfPointAlongLine(point1, point2, sigma, numberOfStressStateComponents);
    List<double> result = new();
    // because we are inside the domain there is no need to extrapolate
    if (side == ElementSide.Element)
    {
      // For the element side the result holds 2 * numberOfStressStateComponents values, left line
      // first; for any other side it holds one block with the mean of the two lines.
      result.AddRange(stressValuesAtPointA);
      result.AddRange(stressValuesAtPointB);
    }
    else // else interpolate
    {
      // The mean of the left and right midpoints is the centre of the four points. Example: left
      // midpoint 15 and right midpoint 25 give 20.
      result.AddRange(GetResultAtMiddlePlane(stressValuesAtPointA, stressValuesAtPointB, numberOfStressStateComponents));
    }

    return [.. result];
  }

  /// <summary>
  /// Computes the stress lines for a two-dimensional flat element by extracting sigma and tau values at specified
  /// local boundary points.
  /// </summary>
  /// <remarks>For the element side the stresses at the end points and the mid point of the left and the right
  /// line are returned; for other sides the averages of the corresponding left and right values are returned.</remarks>
  /// <param name="tuple">A tuple containing four integers representing the boundary node indices in the following order: Left-bottom,
  /// right-bottom, left-top, and right-top. These indices refer to local element node numbers.</param>
  /// <param name="side">The element side from which the reaction resultants or stresses are extracted.</param>
  /// <param name="sigma">A reference to an array of doubles containing stress values at the specified points. The array must be ordered to
  /// match the tuple indices.</param>
  /// <param name="numberOfStressStateComponents"></param>
  /// <returns>An array of doubles holding, in order, the stresses at the left-bottom point, the left mid point, the left-top
  /// point, the right-bottom point, the right mid point and the right-top point; for other sides than the element side,
  /// the averages of the bottom, mid and top stresses of the two lines.</returns>
  protected static double[] GetSigmaArrayEndPointsAndMidPoint((int, int, int, int) tuple, ElementSide side, double[] sigma, int numberOfStressStateComponents = 3)
  {
    // points 0 and 1 are the end points of the line where we want to compute the stresses
    // and points 2 and 3 are the end points of the line where we want to compute the derivative of the stresses with respect to position
    // we want the points approximately in the middle on the lines from point 0 to 3 and on the lines from 1 to 2,
    // i.e. point 0-1 and point 2-3 are the extreme points on the corresponding line, and (point 0 + point 3)/2 is the approximate middle
    // point on the line from point 0 to 3.
    // the four points use local iso-parametric coordinates;
    // we don't want to extrapolate the stresses to the boundary, but interpolate the stresses to a position that is strictly inside;
    // it is still the case that point0, point1 are the points defining the position at which we want to compute the local stresses (i.e. ze1, ze2 in Basle)
    // but we need to know more to interpolate the stress; i.e. it is not sufficient to request the stresses at ze1, ze2, to define the stress as a function of position, we need one more point.
    // note that it is unnecessary precisely in the case when requesting stress at an existing result point.

    (int point0, int point1, int point3, int point2) = tuple;

    // 0 is at left bottom
    double[] stressValuesAtPoint0 = GetStressAtGivenPoint(point0, sigma, numberOfStressStateComponents);
    // 3 is left top
    double[] stressValuesAtPoint3 = GetStressAtGivenPoint(point3, sigma, numberOfStressStateComponents);
    // 0-3 is 'point a'
    // interpolate the stress to a position that is strictly inside;
    double[] stressValuesAtPointA = GetAverageAtHalfPointAlongLine(point0, point3, sigma, numberOfStressStateComponents);

    // 1 is right bottom
    double[] stressValuesAtPoint1 = GetStressAtGivenPoint(point1, sigma, numberOfStressStateComponents);
    // 2 is right top
    double[] stressValuesAtPoint2 = GetStressAtGivenPoint(point2, sigma, numberOfStressStateComponents);
    // 1-2 is 'point b'
    // interpolate the stress to a position that is strictly inside;
    double[] stressValuesAtPointB = GetAverageAtHalfPointAlongLine(point1, point2, sigma, numberOfStressStateComponents);
    // For the element side the result is six blocks (2 * 3 * numberOfStressStateComponents
    // values); for other sides it is three blocks of left and right means in the order bottom,
    // mid, top.
    List<double> result = new();

    // because we are inside the domain there is no need to extrapolate
    if (side == ElementSide.Element)
    {
      // The order left-bottom, left-mid, left-top, then right-bottom, right-mid, right-top is the
      // layout the callers index into, so it must not be reordered.
      result.AddRange(stressValuesAtPoint0);
      result.AddRange(stressValuesAtPointA);
      result.AddRange(stressValuesAtPoint3);
      result.AddRange(stressValuesAtPoint1);
      result.AddRange(stressValuesAtPointB);
      result.AddRange(stressValuesAtPoint2);
    }
    else // else interpolate
    {
      // Each pair combines the matching points of the left and right lines, so bottom is paired
      // with bottom and top with top.
      result.AddRange(GetResultAtMiddlePlane(stressValuesAtPoint0, stressValuesAtPoint1, numberOfStressStateComponents));
      result.AddRange(GetResultAtMiddlePlane(stressValuesAtPointA, stressValuesAtPointB, numberOfStressStateComponents));
      result.AddRange(GetResultAtMiddlePlane(stressValuesAtPoint3, stressValuesAtPoint2, numberOfStressStateComponents));
    }
    return [.. result];
  }

  /// <summary>
  /// Retrieves the stress values at two specified result points from a given stress array.
  /// </summary>
  /// <remarks>If the requested side is outside the element domain, the method returns values interpolated
  /// at the middle surface using the specified number of stress state components. If the side is inside the element,
  /// the returned array contains the raw stress values at the requested points. This method is typically used for
  /// integration purposes in geometric reconstruction for plates and shells.</remarks>
  /// <param name="tuple">A tuple containing two integers that identify the indices of the result points in the stress array.</param>
  /// <param name="side">The element side from which the reaction resultants or stresses are extracted.</param>
  /// <param name="sigma">An array of stress values corresponding to the result points. The array must be indexed according to the values
  /// provided in the tuple.</param>
  /// <param name="numberOfStressStateComponents"></param>
  /// <returns>An array of doubles containing the stress values at the two specified result points, arranged in the order
  /// of the tuple items.</returns>
  public static double[] GetSigmaArrayPoint((int, int) tuple, ElementSide side, double[] sigma, int numberOfStressStateComponents = 3)
  {
    // points 0 and 1 are the end points of the line where we want to compute the stresses; these are result points (unlike in 'GetSigmaArrayEndPointsAndMidPoint')
    (int point0, int point1) = tuple;

    // Here the tuple items are result points themselves, so no midpoint averaging is needed.
    double[] stressValuesAtPoint0 = GetStressAtGivenPoint(point0, sigma, numberOfStressStateComponents);
    double[] stressValuesAtPoint1 = GetStressAtGivenPoint(point1, sigma, numberOfStressStateComponents);
    List<double> result = new();

    // because it is a result point there is no need to extrapolate even if the side is outside the domain
    if (side == ElementSide.Element)
    {
      // For the element side the output holds two blocks in tuple order; for other sides it holds
      // one block with their mean.
      result.AddRange(stressValuesAtPoint0);
      result.AddRange(stressValuesAtPoint1);
    }
    else // else interpolate
    {
      result.AddRange(GetResultAtMiddlePlane(stressValuesAtPoint0, stressValuesAtPoint1, numberOfStressStateComponents));
    }
    return [.. result];
  }

  /// <summary>
  /// Extracts stress values at four boundary result points from a given stress array for computational mechanics
  /// purposes.
  /// </summary>
  /// <remarks>When side is the element, the stresses at the four points are returned in the order bottom-left,
  /// top-left, bottom-right, top-right. For other sides, the averages of the bottom points and of the top points are
  /// returned.</remarks>
  /// <param name="tuple">A tuple containing four integer indices that identify the result points on the element boundary. The indices
  /// correspond to the bottom-left, bottom-right, top-left, and top-right nodes, respectively.</param>
  /// <param name="side">The element side from which the reaction resultants or stresses are extracted.</param>
  /// <param name="sigma">An array of stress values corresponding to the result points on the element. The array must contain values for
  /// all result points referenced by the indices in the tuple.</param>
  /// <param name="numberOfStressStateComponents"></param>
  /// <returns>An array of doubles containing the stress values at the selected result points, or their averages.</returns>
  public static double[] GetSigmaArrayEndPoints((int, int, int, int) tuple, ElementSide side, double[] sigma, int numberOfStressStateComponents = 3)
  {
    // points 0 and 1 are the end points of the line where we want to compute the stresses
    // and points 2 and 3 are the end points of the line where we want to compute the derivative of the stresses with respect to position
    // we want the points approximately in the middle on the lines from point 0 to 3 and on the lines from 1 to 2,
    // i.e. point 0-1 and point 2-3 are the extreme points on the corresponding line, and (point 0 + point 3)/2 is the approximate middle
    // point on the line from point 0 to 3.
    // the points are always in the order (left-bottom), (right-bottom), (left-top), (right-top)
    (int point0, int point1, int point3, int point2) = tuple;

    // The deconstruction maps the third tuple item to point3 (left-top) and the fourth to point2
    // (right-top).
    double[] stressValuesAtPoint0 = GetStressAtGivenPoint(point0, sigma, numberOfStressStateComponents);
    double[] stressValuesAtPoint3 = GetStressAtGivenPoint(point3, sigma, numberOfStressStateComponents);
    double[] stressValuesAtPoint1 = GetStressAtGivenPoint(point1, sigma, numberOfStressStateComponents);
    double[] stressValuesAtPoint2 = GetStressAtGivenPoint(point2, sigma, numberOfStressStateComponents);
    List<double> result = new();

    // because it is a result point there is no need to extrapolate even if the side is outside the domain
    if (side == ElementSide.Element)
    {
      // The element-side output order is left-bottom, left-top, right-bottom, right-top, which
      // differs from the tuple order.
      result.AddRange(stressValuesAtPoint0);
      result.AddRange(stressValuesAtPoint3);
      result.AddRange(stressValuesAtPoint1);
      result.AddRange(stressValuesAtPoint2);
    }
    else // else interpolate
    {
      // For other sides only two blocks are returned: the mean of the bottom pair, then the mean
      // of the top pair.
      result.AddRange(GetResultAtMiddlePlane(stressValuesAtPoint0, stressValuesAtPoint1, numberOfStressStateComponents));
      result.AddRange(GetResultAtMiddlePlane(stressValuesAtPoint3, stressValuesAtPoint2, numberOfStressStateComponents));
    }
    return [.. result];
  }

  /// <summary>
  /// Computes the stress values at the midpoint between two sets of stress results.
  /// </summary>
  /// <remarks>The method interpolates stresses at the midpoint between two positions, which is useful in
  /// numerical methods such as finite element analysis for post-processing or visualization of stress fields.</remarks>
  /// <param name="stressesAtTargetPointA">An array of stress values at the first target point. Must not be null.</param>
  /// <param name="stressesAtTargetPointB">An array of stress values at the second target point. Must not be null.</param>
  /// <param name="side">The element side from which the reaction resultants or stresses are extracted.</param>
  /// <returns>An array of doubles representing the stress values at the midpoint between the specified target points.</returns>
  public static double[] GetStressesAtMidPoint(double[] stressesAtTargetPointA, double[] stressesAtTargetPointB, ElementSide side)
  {
    // The middle side expects two 3-component inputs and returns 3 values; components beyond index
    // 2 are ignored.
    if (side == ElementSide.Middle)
    {
      return [(stressesAtTargetPointA[0] + stressesAtTargetPointB[0]) * 0.5, (stressesAtTargetPointA[1] + stressesAtTargetPointB[1]) * 0.5, (stressesAtTargetPointA[2] + stressesAtTargetPointB[2]) * 0.5];
    }
    // The element side expects at least six values per input, such as two 3-component blocks, and
    // averages all six. Example: inputs of 6 and 10 at one index give 8.
    if (side == ElementSide.Element)
    {
      return
      [
        (stressesAtTargetPointA[0] + stressesAtTargetPointB[0]) * 0.5,
            (stressesAtTargetPointA[1] + stressesAtTargetPointB[1]) * 0.5,
            (stressesAtTargetPointA[2] + stressesAtTargetPointB[2]) * 0.5,
            (stressesAtTargetPointA[3] + stressesAtTargetPointB[3]) * 0.5,
            (stressesAtTargetPointA[4] + stressesAtTargetPointB[4]) * 0.5,
            (stressesAtTargetPointA[5] + stressesAtTargetPointB[5]) * 0.5
      ];
    }
    else
    {
      // Only the middle and element sides are accepted; every other side ends here.
      throw new ApplicationException($"SesamCoreElement2DFlat.GetStressesAtMidPoint -- Illegal element side, Side = {side}");
    }
  }

  /// <summary>
  /// Interpolates stress values at a specified position along a line defined by two end points on an element.
  /// </summary>
  /// <remarks>This method uses linear interpolation between the stress values at the specified end
  /// points.</remarks>
  /// <param name="factor">A value between 0.0 and 1.0 representing the relative position along the line from the first to the second
  /// end point. A value of 0.0 corresponds to the first end point, and 1.0 corresponds to the second end point.</param>
  /// <param name="stressesAtLineEndPoints">An array containing the stress values at the two end points of the line.</param>
  /// <param name="side">The element side from which the reaction resultants or stresses are extracted.</param>
  /// <param name="caller">The name of the calling method or context, used for error reporting.</param>
  /// <returns>An array of interpolated stress values at the specified position along the line. The returned array contains
  /// three values for the middle side and six values for the element side.</returns>
  public static double[] GetStressesAtLocalUnitDomainCoordinate(double factor, double[] stressesAtLineEndPoints, ElementSide side, string caller)
  {
    // The bounds are inclusive, so 0 returns the first end point and 1 returns the second exactly.
    if (factor < 0 || factor > 1)
    {
      // ReSharper disable once LocalizableElement
      throw new ApplicationException($"{caller}--SesamCoreElement2DFlat.GetStressesAtLocalUnitDomainCoordinate -- Illegal factor, Factor = {factor}");
    }
    // The interpolation is linear with weights that sum to one. Example: factor 0.25 with end
    // values 100 and 200 gives 0.75 * 100 + 0.25 * 200 = 125.
    double invFactor = 1.0 - factor;
    // For the middle side the input holds two 3-component blocks: indices 0 to 2 for the first end
    // point and 3 to 5 for the second.
    if (side == ElementSide.Middle)
    {
      // result is three stress components
      return [invFactor * stressesAtLineEndPoints[0] + factor * stressesAtLineEndPoints[3], invFactor * stressesAtLineEndPoints[1] + factor * stressesAtLineEndPoints[4], invFactor * stressesAtLineEndPoints[2] + factor * stressesAtLineEndPoints[5]];
    }
    // For the element side the input holds two 6-value blocks: indices 0 to 5 for the first end
    // point and 6 to 11 for the second.
    if (side == ElementSide.Element)
    {
      // result is six stress components
      return
      [
        invFactor * stressesAtLineEndPoints[0] + factor * stressesAtLineEndPoints[6],
          invFactor * stressesAtLineEndPoints[1] + factor * stressesAtLineEndPoints[7],
          invFactor * stressesAtLineEndPoints[2] + factor * stressesAtLineEndPoints[8],
          invFactor * stressesAtLineEndPoints[3] + factor * stressesAtLineEndPoints[9],
          invFactor * stressesAtLineEndPoints[4] + factor * stressesAtLineEndPoints[10],
          invFactor * stressesAtLineEndPoints[5] + factor * stressesAtLineEndPoints[11]
      ];
    }
    // ReSharper disable once LocalizableElement
    throw new ApplicationException($"{caller}--SesamCoreElement2DFlat.GetStressesAtLocalUnitDomainCoordinate -- Illegal element side, Side = {side}");
  }

  /// <summary>
  /// Computes the final set of stress values by combining stresses from point A, a mid point, and point B.
  /// </summary>
  /// <param name="stressesAtPointA">An array of stress values at the first point.</param>
  /// <param name="stressesAtMidPoint">An array of stress values at the mid point.</param>
  /// <param name="stressesAtPointB">An array of stress values at the second point.</param>
  /// <returns>An array containing the concatenated stress values from the three input arrays, in order: stressesAtPointA,
  /// stressesAtMidPoint, then stressesAtPointB.</returns>
  protected static double[] FinalStresses(double[] stressesAtPointA, double[] stressesAtMidPoint, double[] stressesAtPointB)
  {
    // The result is sized to hold all three inputs, which may differ in length.
    double[] sigma = new double[stressesAtPointA.Length + stressesAtMidPoint.Length + stressesAtPointB.Length];
    stressesAtPointA.CopyTo(sigma, 0);
    // Each block starts where the previous one ended. Example: lengths 3, 3 and 3 place the blocks
    // at offsets 0, 3 and 6.
    stressesAtMidPoint.CopyTo(sigma, stressesAtPointA.Length);
    stressesAtPointB.CopyTo(sigma, stressesAtPointA.Length + stressesAtMidPoint.Length);
    return sigma;
  }
}
