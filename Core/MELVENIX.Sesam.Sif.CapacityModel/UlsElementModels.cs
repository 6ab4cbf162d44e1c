/*
 * Value types here carry per-element data used along stress lines: an element found at a point,
 * the lines and line codes along which stresses are extracted, the stresses found per line, and
 * the points of a unit-domain result. Each constructor only stores its arguments, so lists are
 * held by reference and shared with the caller. Several types offer a static ToString(value) that
 * builds indented multi-line text, and these nest: UlsElementUnitDomainResultData prints two
 * UlsElementAtPoint values, UlsElementStressLinesData prints UlsElementStressLineData, which
 * prints UlsElementStressLineCoreData, and UlsElementStressExtractionData prints its item data and
 * reuses WriteElementNodeDelta.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using DataTypes = MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Describes one element met at a point of a stress line: its id and type, which element line and
/// line code, the stress line point, the node delta and end-of-line node points, and a distance.
/// </summary>
public readonly struct UlsElementAtPoint
{
    public UlsElementAtPoint(int elementId,
        CoreDefinitions.SesamFiniteElementType elementType,
        CoreDefinitions.ElementLine elementLine,
        CoreDefinitions.ElementLineCode elementLineCode,
        Point stressLinePoint,
        List<Point> elementNodeDelta,
        List<Point> endOfLineNodePoints,
        double distanceFromCrossSection)
    {
        ElementId = elementId;
        ElementType = elementType;
        ElementLine = elementLine;
        ElementLineCode = elementLineCode;
        StressLinePoint = stressLinePoint;
        ElementNodeDelta = elementNodeDelta;
        // The constructor argument named distanceFromCrossSection is stored as
        // DistanceFromConnectionAxis, so callers pass this value under the first name.
        DistanceFromConnectionAxis = distanceFromCrossSection;
        EndOfLineNodePoints = endOfLineNodePoints;
    }

    public int ElementId { get; }
    public CoreDefinitions.SesamFiniteElementType ElementType { get; }
    public CoreDefinitions.ElementLine ElementLine { get; }
    public CoreDefinitions.ElementLineCode ElementLineCode { get; }
    public Point StressLinePoint { get; }
    public List<Point> ElementNodeDelta { get; }
    public List<Point> EndOfLineNodePoints { get; }
    public double DistanceFromConnectionAxis { get; }

    /// <summary>
    /// Static rather than an override, so it is called as UlsElementAtPoint.ToString(value, map).
    /// Each field goes on its own line, starting with a newline and three spaces; ids and the
    /// distance use invariant culture so the output does not vary by locale.
    /// </summary>
    public static string ToString(UlsElementAtPoint thisOne, SortedDictionary<int, int>? internalExternalElementMap = null)
    {
        var writeThis = string.Empty;
        writeThis += Environment.NewLine + "   Internal ElementId: " + thisOne.ElementId
            .ToString(CultureInfo.InvariantCulture);
        // When a map is given it must contain the internal element id, since the SortedDictionary
        // indexer throws KeyNotFoundException for a missing key; with no map only the internal id
        // is written.
        if (internalExternalElementMap != null)
            writeThis += ", External element Id: " + internalExternalElementMap[thisOne.ElementId]
                .ToString(CultureInfo.InvariantCulture);
        writeThis += Environment.NewLine + "   ElementType: " + thisOne.ElementType;
        writeThis += Environment.NewLine + "   ElementLine: " + thisOne.ElementLine;
        writeThis += Environment.NewLine + "   ElementLineCode: " + thisOne.ElementLineCode;
        writeThis += Environment.NewLine + "   StressLinePoint: " + Point.ToString(thisOne.StressLinePoint) +
                     Environment.NewLine;

        writeThis += Environment.NewLine + "   EndOfLineNodeDelta: " + Environment.NewLine;
        // Last() is only reached inside the loop, so an empty list writes just the heading. A line
        // break separates entries, and none follows an entry that compares equal to the last one,
        // so the block has no trailing break of its own.
        foreach (var ele in thisOne.ElementNodeDelta)
        {
            writeThis += UlsRowElementDefinition.ToStringUls(ele);
            if (ele != thisOne.ElementNodeDelta.Last())
                writeThis += Environment.NewLine;
        }
        writeThis += Environment.NewLine + "   EndOfLineNodePoints: " + Environment.NewLine;
        foreach (var ele in thisOne.EndOfLineNodePoints)
        {
            writeThis += Point.ToString(ele);
            if (ele != thisOne.EndOfLineNodePoints.Last())
                writeThis += Environment.NewLine;
        }
        writeThis += Environment.NewLine + "   DistanceFromConnectionAxis: " + thisOne.DistanceFromConnectionAxis
            .ToString(CultureInfo.InvariantCulture);
        
        return writeThis;
    }
}

/// <summary>
/// Holds the two end node ids of an element line with the stresses and forces found on it and the
/// element line and type entries that share it. Unlike its neighbours it is not a readonly struct,
/// though its properties are get-only.
/// </summary>
public struct UlsElementLineStresses
{
    public UlsElementLineStresses(int nodeA, int nodeB,
        List<IElementStressAndForce> stresses,
        List<UlsElementLineAndType> elementLineAndTypes)
    {
        NodeA = nodeA;
        NodeB = nodeB;
        Stresses = stresses;
        ElementLineAndTypes = elementLineAndTypes;
    }

    public int NodeA { get; }
    public int NodeB { get; }

    public List<IElementStressAndForce> Stresses { get; }
    
    public List<UlsElementLineAndType> ElementLineAndTypes { get; }
}

/// <summary>
/// One element's entry on a line: element id, which element line, thickness and Sesam element type;
/// the type is what OnlyFirstOrderElements inspects.
/// </summary>
public struct UlsElementLineAndType
{
    public UlsElementLineAndType(int elementIds,
        CoreDefinitions.ElementLine line,
        double thickness,
        CoreDefinitions.SesamFiniteElementType type)
    {
        ElementId = elementIds;
        Line = line;
        Thickness = thickness;
        Type = type;
    }

    public int ElementId { get; }
    public double Thickness { get; }
    
    public CoreDefinitions.ElementLine Line { get; }
    public CoreDefinitions.SesamFiniteElementType Type { get; }
}

public static class UlsElementLineAndTypeStatic
{
    /// <summary>
    /// Checks the Sesam element types and returns true if all of them are first order elements else return false.
    /// </summary>
    /// <param name="elementLineAndType"></param>
    /// <returns></returns>
    public static bool OnlyFirstOrderElements(List<UlsElementLineAndType> elementLineAndType)
    {
        // Stops at the first element whose type Gelmnt1.IsElementFirstOrder rejects. An empty list
        // returns true, since no element fails the check; a null list throws when the loop starts.
        foreach (var uls in elementLineAndType)
            if (!DataTypes.Gelmnt1.IsElementFirstOrder(uls.Type))
                return false;

        return true;
    }
}

/// <summary>
/// Extraction data for one element on one axis side; the node delta passed in is stored as
/// ElementNodeDeltaTruncated.
/// </summary>
public readonly struct UlsElementStressExtractionData
{
    public UlsElementStressExtractionData(int elementId, UlsThisModelEnums.UlsAxisSide axisSide, 
        CoreDefinitions.SesamFiniteElementType elementType,
        UlsThisModelEnums.UlsElementStressExtraction elementStressExtraction,
        List<UlsElementStressExtractionItemData> elementStressExtractionItemsData, List<Point> elementNodeDelta)
    {
        ElementId = elementId;
        AxisSide = axisSide;
        ElementType = elementType;
        ElementStressExtraction = elementStressExtraction;
        ElementStressExtractionItemsData = elementStressExtractionItemsData;
        ElementNodeDeltaTruncated = elementNodeDelta;
    }

    public int ElementId { get; }
    public UlsThisModelEnums.UlsAxisSide AxisSide { get; }
    public CoreDefinitions.SesamFiniteElementType ElementType { get; }
    public UlsThisModelEnums.UlsElementStressExtraction ElementStressExtraction { get; }
    public List<UlsElementStressExtractionItemData> ElementStressExtractionItemsData { get; }
    public List<Point> ElementNodeDeltaTruncated { get; }

    /// <summary>
    /// Writes the id, axis side, type and extraction mode on one comma-separated line, then each
    /// item's block, then the node delta through UlsElementStressLinesData.WriteElementNodeDelta,
    /// so both types print deltas alike.
    /// </summary>
    public static string ToString(UlsElementStressExtractionData thisOne)
    {
        var writeThis = string.Empty;
        writeThis += "   ElementId: " + thisOne.ElementId.ToString(CultureInfo.InvariantCulture);
        writeThis += ",   AxisSide: " + thisOne.AxisSide;
        writeThis += ",   ElementType: " + thisOne.ElementType;
        writeThis += ",   ElementStressExtraction: " + thisOne.ElementStressExtraction + Environment.NewLine;
        foreach (var ele in thisOne.ElementStressExtractionItemsData)
            writeThis += UlsElementStressExtractionItemData.ToString(ele);
        writeThis += Environment.NewLine;
        writeThis += UlsElementStressLinesData.WriteElementNodeDelta(thisOne.ElementNodeDeltaTruncated);
        
        return writeThis;
    }
}

/// <summary>
/// Ties one element line and line code of an element to its stress line point, the extraction data
/// chosen for it, and the node delta and end points.
/// </summary>
public readonly struct UlsElementStressExtractionInfoItem
{
    public UlsElementStressExtractionInfoItem(int elementId,
        CoreDefinitions.ElementLine elementLine, CoreDefinitions.ElementLineCode elementLineCode,
        Point stressLinePoint,
        UlsElementStressExtractionData elementStressExtractionData,
        List<Point> elementNodeDelta, List<Point> endOfLineNodePoints)
    {
        ElementId = elementId;
        ElementLine = elementLine;
        ElementLineCode = elementLineCode;
        StressLinePoint = stressLinePoint;
        ElementStressExtractionData = elementStressExtractionData;
        ElementNodeDelta = elementNodeDelta;
        EndOfLineNodePoints = endOfLineNodePoints;
    }

    public int ElementId { get; }
    public CoreDefinitions.ElementLine ElementLine { get; }
    public CoreDefinitions.ElementLineCode ElementLineCode { get; }
    public Point StressLinePoint { get; }
    public UlsElementStressExtractionData
        ElementStressExtractionData { get; }
    public List<Point> ElementNodeDelta { get; }
    public List<Point> EndOfLineNodePoints { get; }
}

/// <summary>
/// Lists the element line and line code pairs of an item as tuples, with the node delta used for
/// them.
/// </summary>
public readonly struct UlsElementStressExtractionItemData
{
    public UlsElementStressExtractionItemData(List<(
        CoreDefinitions.ElementLine, CoreDefinitions.ElementLineCode)> elementLineAndCode, List<Point> elementNodeDelta)
    {
        ElementLineAndCode = elementLineAndCode;
        ElementNodeDelta = elementNodeDelta;
    }

    public List<(CoreDefinitions.ElementLine, CoreDefinitions.ElementLineCode)> ElementLineAndCode { get; }
    public List<Point> ElementNodeDelta { get; }

    public static string ToString(UlsElementStressExtractionItemData thisOne)
    {
        var writeThis = string.Empty;
        writeThis += Environment.NewLine + "   ElementLineAndCode: ";
        // Counts pairs written so far; every pair after the first is padded with spaces so it
        // lines up under the first, which sits on the heading line. For three pairs: the first on
        // the heading line, the second and third indented on their own lines.
        var first = 0;
        foreach (var ele in thisOne.ElementLineAndCode)
        {
            if (first > 0)
                writeThis += "                       ";
            // Each pair ends in its own line break, so with an empty list the heading is followed
            // directly by the delta block.
            writeThis += ele.Item1 + ", " + ele.Item2 + Environment.NewLine;
            first++;
        }
        writeThis += Environment.NewLine + "   EndOfLineNodeDelta: " + Environment.NewLine;
        foreach (var ele in thisOne.ElementNodeDelta)
            writeThis += UlsRowElementDefinition.ToStringUls(ele) + Environment.NewLine;
        
        return writeThis;
    }
}

/// <summary>
/// One level of extraction: the data for each element at that level.
/// </summary>
public readonly struct UlsElementStressExtractionLevelData
{
    public UlsElementStressExtractionLevelData(List<UlsElementStressExtractionData> elementStressExtractionData)
    {
        ElementStressExtractionData = elementStressExtractionData;
    }

    public List<UlsElementStressExtractionData> ElementStressExtractionData { get; }
}

/// <summary>
/// Groups levels under the cross-section point they belong to; with the level type this gives the
/// nesting side, level, element, item.
/// </summary>
public readonly struct UlsElementStressExtractionSideData
{
    public UlsElementStressExtractionSideData(Point crossSectionPoint,
        List<UlsElementStressExtractionLevelData> elementStressExtractionLevels)
    {
        CrossSectionPoint = crossSectionPoint;
        ElementStressExtractionLevels = elementStressExtractionLevels;
    }
    public Point CrossSectionPoint { get; }
    public List<UlsElementStressExtractionLevelData>
        ElementStressExtractionLevels { get; }
}

/// <summary>
/// Geometry of one stress line of an element: its two end points, which element line it is, and the
/// axis side.
/// </summary>
public readonly struct UlsElementStressLineCoreData
{
    public UlsElementStressLineCoreData(Point nodeA, Point nodeB, CoreDefinitions.ElementLine lineId,
        UlsThisModelEnums.UlsAxisSide axisSide)
    {
        NodeA = nodeA;
        NodeB = nodeB;
        LineId = lineId;
        AxisSide = axisSide;
    }

    public UlsThisModelEnums.UlsAxisSide AxisSide { get; }
    public CoreDefinitions.ElementLine LineId { get; }
    public Point NodeA { get; }
    public Point NodeB { get; }

    /// <summary>
    /// These shorthands read only X and Y of the stored end points, so no other coordinate is
    /// reached through them.
    /// </summary>
    public double NodeADeltaX => NodeA.X;
    public double NodeADeltaY => NodeA.Y;
    public double NodeBDeltaX => NodeB.X;
    public double NodeBDeltaY => NodeB.Y;

    public static string ToString(UlsElementStressLineCoreData thisOne)
    {
        var writeThis = string.Empty;
        writeThis += "   AxisSide: " + thisOne.AxisSide + Environment.NewLine;
        writeThis += "   LineId: " + thisOne.LineId + Environment.NewLine;
        writeThis += "   NodeA: " + UlsRowElementDefinition.ToStringUls(thisOne.NodeA) + Environment.NewLine;
        writeThis += "   NodeB: " + UlsRowElementDefinition.ToStringUls(thisOne.NodeB) + Environment.NewLine;
        
        return writeThis;
    }
}

/// <summary>
/// Pairs a line code with the line geometry; UlsElementStressLinesData keys these by element line.
/// </summary>
public readonly struct UlsElementStressLineData
{
    public UlsElementStressLineData(CoreDefinitions.ElementLineCode elementLineCode, UlsElementStressLineCoreData elementStressLineData)
    {
        ElementLineCode = elementLineCode;
        ElementStressLineCoreData = elementStressLineData;
    }

    public CoreDefinitions.ElementLineCode ElementLineCode { get; }
    public UlsElementStressLineCoreData ElementStressLineCoreData { get; }

    public static string ToString(UlsElementStressLineData thisOne)
    {
        var writeThis = string.Empty;
        writeThis += "   ElementLineCode: " + thisOne.ElementLineCode + Environment.NewLine;
        writeThis += UlsElementStressLineCoreData.ToString(thisOne.ElementStressLineCoreData);
        writeThis += Environment.NewLine;
        
        return writeThis;
    }
}

/// <summary>
/// All stress lines of one element for one axis side and dissection, keyed by element line, so each
/// element line has at most one entry.
/// </summary>
public readonly struct UlsElementStressLinesData
{
    public UlsElementStressLinesData(int elementId,
        CoreDefinitions.SesamFiniteElementType elementType,
        UlsThisModelEnums.UlsAxisSide axisSide,
        UlsThisModelEnums.UlsElementDissection elementDissection,
        Dictionary<CoreDefinitions.ElementLine, 
        UlsElementStressLineData> stressLines,
        List<Point> elementNodeDelta)
    {
        ElementId = elementId;
        ElementType = elementType;
        AxisSide = axisSide;
        ElementDissection = elementDissection;
        StressLines = stressLines;
        ElementNodeDelta = elementNodeDelta;
    }

    public int ElementId { get; }
    public CoreDefinitions.SesamFiniteElementType ElementType { get; }
    
    public UlsThisModelEnums.UlsAxisSide AxisSide { get; }
    public UlsThisModelEnums.UlsElementDissection ElementDissection { get; }

    public Dictionary<CoreDefinitions.ElementLine,
        UlsElementStressLineData> StressLines { get; }

    public List<Point> ElementNodeDelta { get; }

    public static string ToString(UlsElementStressLinesData thisOne, SortedDictionary<int, int> internalExternalElementMap)
    {
        var writeThis = string.Empty;
        writeThis += "   Internal ElementId: " + thisOne.ElementId.ToString(CultureInfo.InvariantCulture) + Environment.NewLine;
        // The map parameter is not marked nullable, but null is still checked; when present it
        // must hold the element id or the indexer throws.
        if(internalExternalElementMap != null) 
            writeThis += "   External element Id: " + internalExternalElementMap[thisOne.ElementId].ToString(CultureInfo.InvariantCulture) +
                     Environment.NewLine;
        writeThis += "   ElementType: " + thisOne.ElementType + Environment.NewLine;
        writeThis += "   AxisSide: " + thisOne.AxisSide + Environment.NewLine + " " + Environment.NewLine;
        writeThis += "   ElementDissection: " + thisOne.ElementDissection + Environment.NewLine + " " + Environment.NewLine;
        // Dictionary enumeration order is not guaranteed, so line blocks may not appear in element
        // line order.
        foreach (var ele in thisOne.StressLines)
        {
            writeThis += "   StressLine: " + ele.Key + Environment.NewLine;
            writeThis += UlsElementStressLineData.ToString(ele.Value);
        }
        writeThis += WriteElementNodeDelta(thisOne.ElementNodeDelta);
        
        return writeThis;
    }

    /// <summary>
    /// Public static so UlsElementStressExtractionData.ToString can reuse it; writes a heading then
    /// one line per point, and an empty list gives the heading alone.
    /// </summary>
    public static string WriteElementNodeDelta(List<Point> elementNodeDelta)
    {
        var writeThis = string.Empty;
        writeThis += "   ElementNodeDelta: " + Environment.NewLine;
        foreach (var ele in elementNodeDelta)
            writeThis += UlsRowElementDefinition.ToStringUls(ele) + Environment.NewLine;

        return writeThis;
    } 
}

/// <summary>
/// Result on a unit domain: how many elements were found at the points, the element data at point A
/// and point B, and the result points.
/// </summary>
public readonly struct UlsElementUnitDomainResultData
{
    public UlsElementUnitDomainResultData(
        int numberOfElementsAtPoints,
        UlsElementAtPoint elementAtPointA,
        UlsElementAtPoint elementAtPointB,
        List<Point> unitDomainResultPoints)
    {
        NumberOfElementsAtPoints = numberOfElementsAtPoints;
        ElementAtPointA = elementAtPointA;
        ElementAtPointB = elementAtPointB;
        UnitDomainResultPoints = unitDomainResultPoints;
        // Taken once from the list's count at construction; points added to or removed from the
        // shared list later do not change it, and a null list throws here.
        NumberOfStressPoints = UnitDomainResultPoints.Count;
    }

    public int NumberOfElementsAtPoints { get; }
    public int NumberOfStressPoints { get; }
    public UlsElementAtPoint ElementAtPointA { get; }
    public UlsElementAtPoint ElementAtPointB { get; }
    public List<Point> UnitDomainResultPoints { get; }

    public static string ToString(UlsElementUnitDomainResultData thisOne, SortedDictionary<int, int>? internalExternalElementMap = null)
    {
        var writeThis = string.Empty;
        writeThis += Environment.NewLine + "   NumberOfElementsAtPoints: " + thisOne.NumberOfElementsAtPoints;
        writeThis += Environment.NewLine + "   NumberOfStressPoints: " + thisOne.NumberOfStressPoints;
        writeThis += Environment.NewLine + " " + Environment.NewLine;
        writeThis += "   ElementInformationAtPointA: " + Environment.NewLine;
        writeThis += UlsElementAtPoint.ToString(thisOne.ElementAtPointA, internalExternalElementMap) + Environment.NewLine;
        // Point B is written only when exactly two elements are recorded; for 1, or any other
        // count, only point A appears, even though ElementAtPointB is always stored.
        if (thisOne.NumberOfElementsAtPoints == 2)
        {
            writeThis += Environment.NewLine + " " + Environment.NewLine;
            writeThis += "   ElementInformationAtPointB: " + Environment.NewLine;
            writeThis += UlsElementAtPoint.ToString(thisOne.ElementAtPointB, internalExternalElementMap) + Environment.NewLine;
        }
        writeThis += Environment.NewLine + "   UnitDomainResultPoints: " + Environment.NewLine;
        foreach (var ele in thisOne.UnitDomainResultPoints)
            writeThis += Point.ToString(ele) + Environment.NewLine;
        
        return writeThis;
    }
}
