/*
 * Classifies one shell element against a stiffener or girder axis, using each node's offset from
 * that axis. The constructor stores the id, the type and both node lists, and works out the mean Y
 * offset once. IsElementDissectedOrConnected sorts the nodes by their X offset into left, right
 * and on-axis counts and maps those counts to a UlsElementDissection.
 * IsElementOnTheLeftOrRightSideOfStiffenerGirderAxis reads only the stored mean Y to pick a side.
 * Both methods take the tolerance on each call, so the same element can be classified with
 * different tolerances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using static MELVENIX.Sesam.Sif.CapacityModel.UlsThisModelEnums;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// UlsRowElement.
/// </summary>
public readonly struct UlsRowElement
{
    /// <summary>
    /// Mean of the Y components of ElementNodeDelta, computed once in the constructor. The list is
    /// held by reference, so later edits to it do not change this value.
    /// </summary>
    private readonly double _averageDeltaY;

    /// <summary>
    /// UlsRowElement constructor
    /// </summary>
    /// <param name="internalElementId"></param>
    /// <param name="elementType"></param>
    /// <param name="elementNodePoints"></param>
    /// <param name="elementNodeDelta"></param>
    public UlsRowElement(int internalElementId,
                         SesamFiniteElementType elementType,
                         List<Point> elementNodePoints,
                         List<Point> elementNodeDelta)
    {
        this.ElementNodePoints = elementNodePoints;
        this.ElementNodeDelta = elementNodeDelta;

        this.InternalElementId = internalElementId;
        this.ElementType = elementType;

        _averageDeltaY = GetAverageDeltaY(elementNodeDelta);
    }

    /// <summary>
    /// Gets internal element id.
    /// </summary>
    public int InternalElementId { get; }
    /// <summary>
    /// Gets element type.
    /// </summary>
    public SesamFiniteElementType ElementType { get; }
    /// <summary>
    /// Gets element node points.
    /// </summary>
    public List<Point> ElementNodePoints { get; }
    /// <summary>
    /// Gets element node delta.
    /// </summary>
    public List<Point> ElementNodeDelta { get; }

    /// <summary>
    /// Gets a value indicating whether is element dissected or connected.
    /// </summary>
    /// <param name="tolerance"></param>
    /// <param name="internalExternalElementMap"></param>
    /// <returns>The requested value.</returns>
    public UlsElementDissection IsElementDissectedOrConnected(double tolerance, SortedDictionary<int,int> internalExternalElementMap)
    {
        // Counters by X offset: index 0 counts nodes within ±tolerance (on the axis), index 1
        // counts nodes below -tolerance (left) and index 2 counts nodes above +tolerance (right).
        // A node exactly at ±tolerance counts as on the axis.
        int[] elementNodeDeltaCount = new int[3] { 0, 0, 0 };

        foreach (var point in ElementNodeDelta)
        {
            if (point.X > tolerance) // connected to the right
            {
                elementNodeDeltaCount[2]++;
            }
            else if (point.X < -tolerance) // connected to the left
            {
                elementNodeDeltaCount[1]++;
            }
            else // on the axis
            {
                elementNodeDeltaCount[0]++;
            }
        }

        // Only right-side and on-axis nodes are present, and the on-axis count picks the variant;
        // for example, counts [2, 0, 2] give ConnectedToTheRightAt2Nodes.
        if (elementNodeDeltaCount[2] > 0 && elementNodeDeltaCount[1] == 0 && elementNodeDeltaCount[0] > 0)
        {
            // connected to the right
            if (elementNodeDeltaCount[0] == 1)
            {
                return UlsElementDissection.ConnectedToTheRightAt1Node;
            }
            else if (elementNodeDeltaCount[0] == 2)
            {
                return UlsElementDissection.ConnectedToTheRightAt2Nodes;
            }
            
            // Reached when three or more nodes are on the axis, for example a quad with counts [3,
            // 0, 1].
            return UlsElementDissection.ConnectedToTheRightAt3Nodes;
        }

        // Same as the right-side case with left and right swapped.
        if (elementNodeDeltaCount[1] > 0 && elementNodeDeltaCount[2] == 0 && elementNodeDeltaCount[0] > 0)
        {
            // connected to the left
            if (elementNodeDeltaCount[0] == 1)
            {
                return UlsElementDissection.ConnectedToTheLeftAt1Node;
            }
            else if (elementNodeDeltaCount[0] == 2)
            {
                return UlsElementDissection.ConnectedToTheLeftAt2Nodes;
            }

            return UlsElementDissection.ConnectedToTheLeftAt3Nodes;
        }

        // Nodes lie on both sides, so only the listed count patterns for quads and triangles are
        // accepted. For example, a quad with X offsets -0.5, -0.2, 0.3, 0.4 and tolerance 0.01
        // counts [0, 2, 2] and is Dissected.
        if (elementNodeDeltaCount[1] > 0 && elementNodeDeltaCount[2] > 0)
        {
            // check quad and tria types
            if (Gelmnt1.IsElementQuad(ElementType))
            {
                if (elementNodeDeltaCount[0] == 0 && elementNodeDeltaCount[1] == 2 && elementNodeDeltaCount[2] == 2)
                {
                    return UlsElementDissection.Dissected;
                }
                else if (elementNodeDeltaCount[0] == 0 && elementNodeDeltaCount[1] == 3 && elementNodeDeltaCount[2] == 1)
                {
                    return UlsElementDissection.Dissected;
                }
                else if (elementNodeDeltaCount[0] == 0 && elementNodeDeltaCount[1] == 1 && elementNodeDeltaCount[2] == 3)
                {
                    return UlsElementDissection.Dissected;
                }
                else if (elementNodeDeltaCount[0] == 1 && elementNodeDeltaCount[1] == 2 && elementNodeDeltaCount[2] == 1)
                {
                    return UlsElementDissection.DissectedAndConnectedToNode;
                }
                else if (elementNodeDeltaCount[0] == 1 && elementNodeDeltaCount[1] == 1 && elementNodeDeltaCount[2] == 2)
                {
                    return UlsElementDissection.DissectedAndConnectedToNode;
                }
                else if (elementNodeDeltaCount[0] == 2 && elementNodeDeltaCount[1] == 1 && elementNodeDeltaCount[2] == 1)
                {
                    // Two on-axis nodes with one node on each side; for example, quad X offsets 0,
                    // -1, 0, 1 give counts [2, 1, 1].
                    return UlsElementDissection.DissectedThroughDiagonal;
                }
            }

            // A quad whose counts matched none of the patterns above also reaches this check.
            if (Gelmnt1.IsElementTria(ElementType))
            {
                if (elementNodeDeltaCount[0] == 0 && elementNodeDeltaCount[1] == 1 && elementNodeDeltaCount[2] == 2)
                {
                    return UlsElementDissection.Dissected;
                }
                else if (elementNodeDeltaCount[0] == 0 && elementNodeDeltaCount[1] == 2 && elementNodeDeltaCount[2] == 1)
                {
                    return UlsElementDissection.Dissected;
                }
                else if (elementNodeDeltaCount[0] == 1 && elementNodeDeltaCount[1] == 1 && elementNodeDeltaCount[2] == 1)
                {
                    return UlsElementDissection.DissectedAndConnectedToNode;
                }
            }

            // Any other mix of left and right nodes, or a type that is neither quad nor triangle,
            // ends here. The message reports the external id looked up in
            // internalExternalElementMap, so the internal id must be a key in that map.
            throw new SesamCoreUlsCapacityModelException($"UlsRowElement.IsElementDissectedOrConnected -- For element with Id = {internalExternalElementMap[InternalElementId].ToString(CultureInfo.InvariantCulture)}, element type is not defined, the element type = {ElementType.ToString()}");
        }

        // Reached when no node lies off the axis (all on the axis, or an empty list), or when
        // nodes lie on one side only with none on the axis.
        return UlsElementDissection.NotDissectedOrConnected;
    }

    /// <summary>
    /// Gets value which describes element is on left or right or axis
    /// </summary>
    /// <param name="tolerance"></param>
    /// <returns>The requested value.</returns>
    public UlsAxisSide IsElementOnTheLeftOrRightSideOfStiffenerGirderAxis(double tolerance)
    {
        // The side comes from the stored mean Y offset, not from X as in the dissection check. A
        // value above +tolerance is Left and a value below -tolerance is Right; for example, a
        // mean of 0.1 with tolerance 0.05 gives Left.
        if (_averageDeltaY > tolerance)
        {
            return UlsAxisSide.Left;
        }

        if (_averageDeltaY < -tolerance)
        {
            return UlsAxisSide.Right;
        }

        return UlsAxisSide.OnAxis;
    }

    /// <summary>
    /// Gets average delta y.
    /// </summary>
    /// <param name="elementNodeDelta"></param>
    /// <returns>The requested value.</returns>
    private static double GetAverageDeltaY(List<Point> elementNodeDelta)
    {
        // Returns 0.0 for an empty list, which classifies as OnAxis for any non-negative
        // tolerance.
        double avgDY = 0.0;

        if (elementNodeDelta.Count > 0)
        {
            avgDY += elementNodeDelta.Sum(component => component.Y);
            // Example: Y offsets 0.2, 0.4 and -0.3 sum to 0.3, giving a mean of 0.1.
            return avgDY / Convert.ToDouble(elementNodeDelta.Count);
        }

        return avgDY;
    }
}
