using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// UlsStartNodeSet
/// </summary>
public readonly struct UlsStartNodeSet
{
    /// <summary>
    /// UlsStartNodeSet constructor
    /// </summary>
    /// <param name="leftNodeDelta"></param>
    /// <param name="centreNodeDelta"></param>
    /// <param name="rightNodeDelta"></param>
    public UlsStartNodeSet(Point leftNodeDelta, Point centreNodeDelta, Point rightNodeDelta)
    {
        this.LeftNodeDelta = leftNodeDelta;
        this.CentreNodeDelta = centreNodeDelta;
        this.RightNodeDelta = rightNodeDelta;

        // Count is the number of the three nodes whose Id is positive. A node with Id 0 or less
        // counts as empty, so Count is between 0 and 3.
        this.Count = 0;

        if (LeftNodeDelta.Id > 0)
        {
            this.Count++;
        }
        if (CentreNodeDelta.Id > 0)
        {
            this.Count++;
        }
        if (RightNodeDelta.Id > 0)
        {
            this.Count++;
        }
    }

    /// <summary>
    /// Gets the LeftNodeDelta value
    /// </summary>
    public Point LeftNodeDelta { get; }
    /// <summary>
    /// Gets the CentreNodeDelta value
    /// </summary>
    public Point CentreNodeDelta { get; }
    /// <summary>
    /// Gets the RightNodeDelta value
    /// </summary>
    public Point RightNodeDelta { get; }
    /// <summary>
    /// Gets the Count value
    /// </summary>
    public int Count { get; }

    /// <summary>
    /// UpdateMarker
    /// </summary>
    /// <param name="marker"></param>
    public void UpdateMarker(SortedSet<int> marker)
    {
        // Only positive ids are added. The set ignores duplicates, so calling this again for the
        // same nodes does not change the marker.
        if (LeftNodeDelta.Id > 0)
        {
            marker.Add(LeftNodeDelta.Id);
        }

        if (CentreNodeDelta.Id > 0)
        {
            marker.Add(CentreNodeDelta.Id);
        }

        if (RightNodeDelta.Id > 0)
        {
            marker.Add(RightNodeDelta.Id);
        }
    }
}
