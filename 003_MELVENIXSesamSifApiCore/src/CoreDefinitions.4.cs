using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Core;

public partial class CoreDefinitions
{
    /// <summary>
    /// True if this is one of the data types that matches:
    /// 1) EVEN data cards
    /// 2) Field 1 and 2 are "REAL Length" & "INTEGER Count"
    /// And thus have a potentially different short name from the corresponding grid record 
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static bool IsLengthFirstDataType(string name)
    {
        // Names are compared upper-cased and right-padded to eight characters, so the NAME
        // constants must be eight characters long and padded with trailing spaces; a shorter or
        // lower-case argument still matches. A name longer than eight characters is left as it is
        // and matches no case. A null name throws before any comparison.
        var nameAdjusted = name.ToUpperInvariant().PadRight(8);

        // Case labels must be compile-time constants, so every NAME constant used here has to be a
        // const string. A duplicate label is a compile error, which keeps the list free of
        // repeats.
        switch (nameAdjusted)
        {
            case NAMEAMATRIX:
            case NAMEAMDACCL:
            case NAMEAMDFREQ:
            case NAMEAMDDAMP:
            case NAMEAMDDISP:
            case NAMEAMDLOAD:
            case NAMEAMDMASS:
            case NAMEAMDSTIFF:
            case NAMEAMDVELO:
            case NAMEGPGBOX:
            case NAMEGPGDOW:
            case NAMEGSETMEMB:
            case NAMEHIERARCH:
            case NAMEHSUPSTAT:
            case NAMEHSUPTRAN:
            case NAMEPDFATPRP:
            case NAMEPDSTRESS:
            case NAMEPVFATDAM:
            case NAMEPVSTRESS:
            case NAMERBLODCMB:
            case NAMERDELLOAD:
            case NAMERDELNFOR:
            case NAMERDFATDMG:
            case NAMERDFORCES:
            case NAMERDIELCOR:
            case NAMERDMLFACT:
            case NAMERDNODBOC:
            case NAMERDNODREA:
            case NAMERDNODRES:
            case NAMERDNODSUM:
            case NAMERDPOINTS:
            case NAMERDRESCMB:
            case NAMERDRESREF:
            case NAMERDSERIES:
            case NAMERDSOIDSP:
            case NAMERDSOILDI:
            case NAMERDSOIPRF:
            case NAMERDSTRAIN:
            case NAMERDSTRESS:
            case NAMERDTRANS:
            case NAMERSUMLOAD:
            case NAMERSUMMASS:
            case NAMERSUMREAC:
            case NAMERSUPTRAN:
            case NAMERVABSCIS:
            case NAMERVELLOAD:
            case NAMERVELNFOR:
            case NAMERVFATDAM:
            case NAMERVFATDMG:
            case NAMERVFATDMH:
            case NAMERVFATPRP:
            case NAMERVFORCES:
            case NAMERVMCCRUN:
            case NAMERVMPCCR:
            case NAMERVMPFOR:
            case NAMERVMPMAP:
            case NAMERVNODACC:
            case NAMERVNODDIS:
            case NAMERVNODREA:
            case NAMERVNODVEL:
            case NAMERVORDINA:
            case NAMERVSERIES:
            case NAMERVSNCURV:
            case NAMERVSOILAY:
            case NAMERVSOILBM:
            case NAMERVSOILBS:
            case NAMERVSOILDM:
            case NAMERVSOILPY:
            case NAMERVSOILQZ:
            case NAMERVSOILTZ:
            case NAMERVSTRAIN:
            case NAMERVSTRESS:
            case NAMESCONCEPT:
            case NAMESCONMESH:
            case NAMESCONPLIS:
            case NAMESPROCODE:
            case NAMESPROECCE:
            case NAMESPROHYDR:
            case NAMESPROMATR:
            case NAMESPROORIE:
            case NAMESPROPILE:
            case NAMESPROSECT:
            case NAMESPROSEGM:
            case NAMESPROSELE:
            case NAMESPROSOIL:
            case NAMETDBODNAM:
            case NAMETDCCNOM:
            case NAMETDCCRUN:
            case NAMETDELEM:
            case NAMETDFATDAM:
            case NAMETDLOAD:
            case NAMETDMATER:
            case NAMETDNODE:
            case NAMETDPVFATD:
            case NAMETDRESREF:
            case NAMETDRSNAM:
            case NAMETDSCONC:
            case NAMETDSECT:
            case NAMETDSERIES:
            case NAMETDSETNAM:
            case NAMETDSNCURV:
            case NAMETDSUPNAM:
            case NAMETSCATTER:
            case NAMETSLAYER:
            case NAMETSOILPRF:
            case NAMEUNITS:
            case NAMEW1ACCELE:
            case NAMEW1EXFORC:
            case NAMEW1MATRIX:
            case NAMEW1MOTION:
            case NAMEW1PANEL:
            case NAMEW1PANPRE:
            case NAMEW1POINT:
            case NAMEW1SEXFRC:
            case NAMEW1SFORCE:
            case NAMEW1VELOCI:
            case NAMEW2EXFDIF:
            case NAMEW2EXFSUM:
            case NAMEW2FLUDIF:
            case NAMEW2FLUSUM:
            case NAMEW2HDRIFT:
            case NAMEW2MDRIFT:
            case NAMEW2WDDMAT:
            case NAMEWBODCON:
            case NAMEWBODY:
            case NAMEWCURRPRF:
            case NAMEWDRESREF:
            case NAMEWDWACHAR:
            case NAMEWFKPOINT:
            case NAMEWFLUIDKN:
            case NAMEWGLOBDEF:
            case NAMEWGRESPON:
            case NAMEWHYCOEL:
            case NAMEWHYPREL:
            case NAMEWINPUT:
            case NAMEWMRPOINT:
            case NAMEWSCATTER:
            case NAMEWSECTION:
            case NAMEWSURFACE:
            case NAMEWWASUMLO:
            case NAMEWWAWIKIN:
            case NAMEWWGTBUOY:
            case NAMEWWINDPRF:
                // Every listed record is one whose even data cards start with a real length
                // followed by an integer count. Any name not listed, including an empty one, falls
                // through to false.
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Only the two plain text records, DATE and TEXT, count as basic text. The name is normalised
    /// to eight upper-case characters first, in the same way as the other checks.
    /// </summary>
    public static bool IsSifBasicTextDataType(string name)
    {
        var nameAdjusted = name.ToUpperInvariant().PadRight(8);
        if (nameAdjusted == NAMEDATE || nameAdjusted == NAMETEXT)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// This covers the text-description records. Every name in this list also appears in the
    /// length-first list, so a name that passes here also passes IsLengthFirstDataType. Adding a
    /// record here without adding it there would break that.
    /// </summary>
    public static bool IsSifTdTextDataType(string name)
    {
        var nameAdjusted = name.ToUpperInvariant().PadRight(8);
        switch (nameAdjusted)
        {
            case NAMETDBODNAM:
            case NAMETDNODE:
            case NAMETDCCNOM:
            case NAMETDRSNAM:
            case NAMETDCCRUN:
            case NAMETDSERIES:
            case NAMETDELEM:
            case NAMETDFATDAM:
            case NAMETDMATER:
            case NAMETDSETNAM:
            case NAMETSCATTER:
            case NAMETDLOAD:
            case NAMETDPVFATD:
            case NAMETDRESREF:
            case NAMETDSCONC:
            case NAMETDSECT:
            case NAMETDSNCURV:
            case NAMETDSUPNAM:
            case NAMETSLAYER:
            case NAMETSOILPRF:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Only these four grid records are treated as ordered on their index. Every other card name,
    /// including unknown ones, returns false.
    /// </summary>
    public static bool IsOrderedOnIndex(string cardName)
    {
        var nameAdjusted = cardName.ToUpperInvariant().PadRight(8);
        if (nameAdjusted == NAMEGCOORD || nameAdjusted == NAMEGELMNT1 || nameAdjusted == NAMEGELREF1 || nameAdjusted == NAMEGNODE)
        {
            return true;
        }

        return false;
    }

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
