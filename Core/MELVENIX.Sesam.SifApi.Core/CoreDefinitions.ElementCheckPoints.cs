// Moved from 003_MELVENIXSesamSifApiCore/src/CoreDefinitions.4.cs (an older copy of this class whose files
// stay out of the build): the methods that only that copy holds.
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public partial class CoreDefinitions
{

    /// <summary>
    /// In the current implementation, we use the Ultimate Strength factor from SN-curves (points on S-N-curves) for fatigue calculations
    /// for the following element element check types:
    /// 9, 10, 11 and 12.
    /// This is regardless of if the element is a plate or a shell.
    /// This method simply return true if this is implemented
    /// </summary>
    /// <param name="sesamFatigueElementCheck"></param>
    /// <returns></returns>
    public static bool CheckIfThisIsValidElementCheckForLinearInterpolation(SesamFatigueElementCheck sesamFatigueElementCheck)
    {
        // The check uses an exclusion list, so any enum value not named here returns true,
        // including values added to the enum later. A new check that must not be interpolated has
        // to be added to this pattern.
        return sesamFatigueElementCheck is not (SesamFatigueElementCheck.IntersectionForcesModelLevel or SesamFatigueElementCheck.IntersectionForcesHandbook or SesamFatigueElementCheck.ShellGivenAndLocalForcesModelLevel or SesamFatigueElementCheck.ShearFlowModelLevel);
    }

    /// <summary>
    /// Returns a list of points in unit domain. In this method we take the elements element check point indexing
    /// (NB element check point indexing differ from the nodal indexing (which is used by result service) for Shell elements. 
    /// So for Shell elements - element check point indexing is different from result service -> nodal indexing. Vs for Plate elements this indexing is the same.)
    /// and returns all the corner points. NB only true coordinates from the node, the "return Point" contains only the corner point, 
    /// i.e. the other points in the isoparametric domain are left out NOT accounted for.
    /// </summary>
    /// <param name="elementType"></param>
    /// <returns></returns>
    [Obsolete("This method does not give corner points in the numbering schemes used in SesamCore. Use instead")]
    public static List<Point> ElementCheckPointUnitDomainCorner(SesamFiniteElementType elementType)
    {
        // Each point is built from a check-point index followed by the unit-domain coordinates.
        // Types that are not listed throw instead of returning an empty list.
        switch (elementType)
        {
            case SesamFiniteElementType.CSTA:
            case SesamFiniteElementType.ILST:
            case SesamFiniteElementType.FTRS:
            case SesamFiniteElementType.SCTS:
            case SesamFiniteElementType.FTAS:
            case SesamFiniteElementType.THTS:
                // Triangular types all share one corner set, and the linear triangle CSTA is
                // grouped with the shells.
                return UnitDomainTriangle();
            case SesamFiniteElementType.LQUA:
            case SesamFiniteElementType.FQUS:
            case SesamFiniteElementType.FQAS:
            case SesamFiniteElementType.THQS:
                // For these quadrilaterals the corner points are taken from the nodal corner
                // coordinates. This relies on the check-point indexing matching the nodal indexing
                // for these types.
                return GetNodalPointUnitDomainCornerNodeCoordinates(elementType);
            // IQQE lists its corners counter-clockwise, starting at (1, 1).
            case SesamFiniteElementType.IQQE:
                return new List<Point>
                {
                    new(1, 1, 1, 0),
                    new(2, -1, 1, 0),
                    new(3, -1, -1, 0),
                    new(4, 1, -1, 0)
                };
            // SCQS uses the odd check-point indices 1, 3, 5 and 7 for its corners. The even
            // indices are the mid-side points and are left out. The corners run counter-clockwise
            // from (-1, -1).
            case SesamFiniteElementType.SCQS:
                //true corner points.
                return new List<Point>
                {
                    new(1, -1, -1, 0),
                    new(3, 1, -1, 0),
                    new(5, 1, 1, 0),
                    new(7, -1, 1, 0)
                };
            default:
                throw new NotImplementedException($"CoreDefinitions.ElementCheckPointUnitDomainCorner - unknown element type = {elementType.ToString()}");
        }
    }

    /// <summary>
    /// Returns a list of points in unit domain. In this method we take the elements element check point indexing
    /// (NB element check point indexing differ from the nodal indexing (which is used by result service) for Shell elements. 
    /// So for Shell elements - element check point indexing is different from result service -> nodal indexing. Vs for Plate elements this indexing is the same.)
    /// and returns all the corner points. NB only true coordinates from the node, the "return Point" contains only the corner point, 
    /// i.e. the other points in the isoparametric domain are left out NOT accounted for.
    /// </summary>
    /// <param name="elementType"></param>
    /// <returns></returns>
    public static List<Point> ElementCheckPointUnitDomainCornerCartesian(SesamFiniteElementType elementType)
    {
        // Only shell and plate types with a Cartesian corner set are supported here; CSTA, ILST,
        // LQUA and IQQE throw. The points carry no index, so the order of the list is the only
        // link to a corner.
        switch (elementType)
        {
            case SesamFiniteElementType.FTRS:
            case SesamFiniteElementType.SCTS:
            case SesamFiniteElementType.FTAS:
            case SesamFiniteElementType.THTS:
                return UnitDomainTriaCartesian();
            case SesamFiniteElementType.FQUS:
            case SesamFiniteElementType.SCQS:
            case SesamFiniteElementType.FQAS:
            case SesamFiniteElementType.THQS:
                //true corner points.
                return UnitDomainQuadCartesian();
            default:
                throw new NotImplementedException($"CoreDefinitions.ElementCheckPointUnitDomainCornerCartesian - unknown element type = {elementType.ToString()}");
        }
    }

    /// <summary>
    /// Returns a list of coordinates for corners of a Cartesian FQUS/SCQS/FQAS/THQS domain [-1, 1]^2
    /// </summary>
    /// <returns></returns>
    private static List<Point> UnitDomainQuadCartesian()
    {
        // The corners go counter-clockwise round the boundary from (-1,-1), in the order of the
        // corner nodes: (-1,-1), (1,-1), (1,1), (-1,1).
        return new List<Point>
        {
            new(-1, -1, 0),
            new(1, -1, 0),
            new(1, 1, 0),
            new(-1, 1, 0),
        };
    }
    
    /// <summary>
    /// Returns a list of coordinates for corners of a Cartesian FTRS/SCTS/FTAS/THTS domain
    /// </summary>
    /// <returns></returns>
    private static List<Point> UnitDomainTriaCartesian()
    {
        // The triangle spans the same [-1, 1] range as the quad. It has its base along y = -1 and
        // its apex at (0, 1), rather than using area coordinates.
        return new List<Point>
        {
            new(-1, -1, 0),
            new(1, -1, 0),
            new(0, 1, 0),
        };
    }
}
