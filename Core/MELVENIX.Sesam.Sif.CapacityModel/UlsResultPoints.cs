/*
 * Turns a nested map of connection segments into a map of the same shape whose leaf lists hold
 * result point records, one record per segment. Compute walks element number, outer index and
 * inner index. It looks up the element specification by the inner index's ThirdIndex and
 * dispatches on each segment's StressExtractionSegmentType to one Handle method. Each Handle
 * method first validates its one or two element records through CheckTheElementInformation, then
 * builds a single point or a list of points numbered 1 to 3, handing triangle, quadrilateral and
 * beam geometry to UlsResultPointsTria, UlsResultPointsQuad and UlsResultPointsBeam. Positions cut
 * from an element line are first turned into length ratios along that record's
 * EndOfLineNodePoints, and any mismatch or unsupported element type throws instead of returning a
 * partial map.
 */
#nullable enable
using System.Globalization;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
namespace MELVENIX.Sesam.Sif.CapacityModel;
using ElementNoToUlsElementUnitDomainResultData           = Dictionary<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>>;
using ElementNoToUlsSegmentData                           = Dictionary<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsSegmentElement>>>>;
public static class UlsResultPoints
{
    /// <summary>
    /// Rebuilds the input nesting key for key: element number, then outer ISifIndex, then inner
    /// ISifIndex, appending one result record per segment in the order the segments are listed. The
    /// specification map must hold every inner index's ThirdIndex, or the lookup throws
    /// KeyNotFoundException. Both id maps are read only to turn internal ids into external ids
    /// inside exception messages. An empty input returns an empty map, an outer entry with no inner
    /// entries still gets an empty SortedDictionary, and an inner index whose segment list is empty
    /// gets no key at all.
    /// </summary>
    public static ElementNoToUlsElementUnitDomainResultData Compute( ElementNoToUlsSegmentData                     connectionSegments
                                                                   , SortedDictionary<int, Gelmnt1>               sortedElementSpecificationsOnInternalIndex
                                                                   , SortedDictionary<int, int>                   internalExternalElementMap
                                                                   , SortedDictionary<int, int>                   internalExternalNodeMap
                                                                   , double                                       tolerance
                                                                   )
    {
        // Filled one element number at a time; each key is added once because the source keys are
        // dictionary keys.
        var elementNoToUlsElementUnitDomainResultData = new ElementNoToUlsElementUnitDomainResultData();
        foreach (var (elementFatigueNo, segmentPerUtilizationPerResultCase) in connectionSegments)
        {
            // A fresh per-element map, so records of different element numbers never share a list.
            var segmentPerUtilizationPerResultCaseResult = new  Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>();
            foreach (var (index, resultCaseIndex ) in segmentPerUtilizationPerResultCase)
            {
                var (firstIndex, secndIndex, thirdIndex) = (index.FirstIndex
                                                           ,index.SecndIndex
                                                           ,index.ThirdIndex);
                // Built per outer index and added only after all its inner segments are processed,
                // so each outer key maps to a complete set of inner lists.
                var resultCaseResult = new SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>();
                foreach (var (index2,    segments            ) in resultCaseIndex)
                {
                    var (firstIndex2, secndIndex2, thirdIndex2) = (index2.FirstIndex, index2.SecndIndex, index2.ThirdIndex);
                    foreach (var segment in segments)
                    {
                        // Only one or two element records are accepted. When a single-record
                        // segment reaches a two-record handler, First and Last return the same
                        // item, so A and B are the same record and the order and equality checks
                        // compare it with itself.
                        var elementsCount = segment.ElementInformation.Count;
                        if (elementsCount is < 1 or > 2) throw new SesamCoreUlsCapacityModelException("UlsResultPoints.ComputeResultPoints -- Illegal count in container = " + segment.ElementInformation.Count.ToString(CultureInfo.InvariantCulture));
                        // The specification is chosen by the inner key's ThirdIndex, not by the
                        // record's ElementId; CheckTheElementInformation later requires the
                        // record's ElementId to equal this spec's Elno.
                        var elementSpec = sortedElementSpecificationsOnInternalIndex[thirdIndex2];
                        // ConnectedToOneNode and ConnectedBetweenTwoNodes work from the first
                        // record alone, while the other cases use the first and last records. Only
                        // the three dissected-line cases take the tolerance, and only
                        // OuterBoundaryLine also gets the node map. An enum value with no case
                        // throws with the value's name.
                        var ulsUnitDomainResultData = segment.StressExtractionSegmentType switch
                                                      { UlsThisModelEnums.UlsElementStressExtractionSegment.ConnectedToOneNode          => HandleConnectedToNode        (segment.ElementInformation                                               , elementSpec , internalExternalElementMap                                                       )
                                                      , UlsThisModelEnums.UlsElementStressExtractionSegment.DissectedLineToNode         => HandleDissectedLineToNode    (segment.ElementInformation                                               , elementSpec , internalExternalElementMap                                        , tolerance )
                                                      , UlsThisModelEnums.UlsElementStressExtractionSegment.NodeToDissectedLine         => HandleNodeToDissectedLine    (segment.ElementInformation                                               , elementSpec , internalExternalElementMap                                        , tolerance )
                                                      , UlsThisModelEnums.UlsElementStressExtractionSegment.DissectedLineToDissectedLine=> HandleDissectedLineToDissectedLine(segment.ElementInformation                                           , elementSpec , internalExternalElementMap                                        , tolerance )
                                                      , UlsThisModelEnums.UlsElementStressExtractionSegment.NodeToNodeDiagonalLine       => HandleNodeToNodeDiagonalLine (segment.ElementInformation                                               , elementSpec , internalExternalElementMap                                                       )
                                                      , UlsThisModelEnums.UlsElementStressExtractionSegment.OuterBoundaryLine          => HandleOuterBoundaryLine      (segment.ElementInformation                                               , elementSpec , internalExternalNodeMap                                           , internalExternalElementMap  )
                                                      , UlsThisModelEnums.UlsElementStressExtractionSegment.ConnectedBetweenTwoNodes    => HandleConnectedBetweenTwoNodes(segment.ElementInformation                                               , elementSpec , internalExternalElementMap                                                       )
                                                      , _ => throw new SesamCoreUlsCapacityModelException("UlsResultPoints.ComputeResultPoints -- StressExtractionSegmentType = " + segment.StressExtractionSegmentType.ToString())
                                                      };
                        // The list for index2 is created on its first segment, so several segments
                        // under one inner key end up in one list in their original order.
                        if (!resultCaseResult.TryGetValue(index2, out var ulsUnitDomainResultDataList))
                        {
                            ulsUnitDomainResultDataList = new List<UlsElementUnitDomainResultData>();
                            resultCaseResult.Add(index2, ulsUnitDomainResultDataList);
                        }
                        ulsUnitDomainResultDataList.Add(ulsUnitDomainResultData);
                    }
                }
                segmentPerUtilizationPerResultCaseResult.Add(index, resultCaseResult);
            }
            elementNoToUlsElementUnitDomainResultData.Add(elementFatigueNo, segmentPerUtilizationPerResultCaseResult);
        }
        return elementNoToUlsElementUnitDomainResultData;
    }
    /// <summary>
    /// Works from the first record alone and checks only that its ElementId equals the spec's Elno.
    /// The single point has id 1 and is placed at the element's local node that matches the
    /// record's StressLinePoint. The same record is stored as both A and B of the result, with
    /// count 1.
    /// </summary>
    static UlsElementUnitDomainResultData HandleConnectedToNode        (List<UlsElementAtPoint> elementInformation , Gelmnt1 elementSpec  , SortedDictionary<int, int> internalExternalElementMap                  )
    {
        var elementInformationA = elementInformation.First();
        CheckTheElementInformation("HandleConnectedToNode"            , elementInformationA, elementInformationA, elementSpec, internalExternalElementMap, 1);
        return new UlsElementUnitDomainResultData(1, elementInformationA, elementInformationA, new List<Point>{ComputeConnectedToNodeResultPoint      (1, elementInformationA                 , elementSpec                 )});
    }
    /// <summary>
    /// Uses the same one-record id check, but the point is the beam mid point from
    /// UlsResultPointsBeam. It does not depend on the record's coordinates, and any non-beam
    /// element throws NotImplementedException.
    /// </summary>
    static UlsElementUnitDomainResultData HandleConnectedBetweenTwoNodes(List<UlsElementAtPoint> elementInformation , Gelmnt1 elementSpec  , SortedDictionary<int, int> internalExternalElementMap                  )
    {
        var elementInformationA = elementInformation.First();
        CheckTheElementInformation("HandleConnectedBetweenTwoNodes"            , elementInformationA, elementInformationA, elementSpec, internalExternalElementMap, 1);
        return new UlsElementUnitDomainResultData(1, elementInformationA, elementInformationA, new List<Point>{ComputeConnectedBetweenTwoNodesResultPoint(1, elementInformationA                 )});
    }
    /// <summary>
    /// Point 1 lies where record A's element line is cut and point 3 at record B's node. Point 2
    /// averages them: triangle points (0.2, 0.3, 0.5) and (1, 0, 0) give (0.6, 0.15, 0.25), while a
    /// quadrilateral averages X and Y and sets Z to 0. The element type is read from A only. Beam
    /// records throw in ComputeDissectedLineResultPoint before the midpoint is reached.
    /// </summary>
    static UlsElementUnitDomainResultData HandleDissectedLineToNode    (List<UlsElementAtPoint> elementInformation , Gelmnt1 elementSpec  , SortedDictionary<int, int> internalExternalElementMap, double tolerance)
    {
        var elementInformationA = elementInformation.First(); 
        var elementInformationB = elementInformation.Last();
        CheckTheElementInformation("HandleDissectedLineToNode"        , elementInformationA, elementInformationB, elementSpec, internalExternalElementMap, 2);
        var resultPoint1 = ComputeDissectedLineResultPoint   (1, elementInformationA        , elementSpec, tolerance);
        var resultPoint3 = ComputeConnectedToNodeResultPoint (3, elementInformationB        , elementSpec                 );
        var resultPoint2 = Gelmnt1.IsElementTria(elementInformationA.ElementType) ?
                           new Point(2, (resultPoint1.X + resultPoint3.X) / 2.0
                                     , (resultPoint1.Y + resultPoint3.Y) / 2.0
                                     , (resultPoint1.Z + resultPoint3.Z) / 2.0
                                     , Point.PointType.SecondOrderElementChordMidIntForTriangle) :

                           Gelmnt1.IsElementQuad(elementInformationA.ElementType) ?
                           new Point(2, (resultPoint1.X + resultPoint3.X) / 2.0
                                     , (resultPoint1.Y + resultPoint3.Y) / 2.0
                                     , 0.0
                                     , Point.PointType.SecondOrderElementChordMidIntForQuadrilateral ) :
                           throw new NotImplementedException("NotImplementedException -- UlsResultPoints.HandleDissectedLineToNode -- " + elementInformationA.ElementType.ToString());
        return new UlsElementUnitDomainResultData(2, elementInformationA, elementInformationB, new List<Point>{resultPoint1, resultPoint2, resultPoint3});
    }
    /// <summary>
    /// Mirrors HandleDissectedLineToNode with the ends swapped: point 1 comes from record A's node
    /// and point 3 from the cut line of record B. The midpoint rule is the same, with Z averaged
    /// for triangles and set to 0 for quadrilaterals.
    /// </summary>
    static UlsElementUnitDomainResultData HandleNodeToDissectedLine    (List<UlsElementAtPoint> elementInformation , Gelmnt1 elementSpec  , SortedDictionary<int, int> internalExternalElementMap, double tolerance)
    {
        var elementInformationA = elementInformation.First(); 
        var elementInformationB = elementInformation.Last();
        CheckTheElementInformation("HandleNodeToDissectedLine"        , elementInformationA, elementInformationB, elementSpec, internalExternalElementMap, 2);
        var resultPoint1 = ComputeConnectedToNodeResultPoint(1, elementInformationA       , elementSpec                 );
        var resultPoint3 = ComputeDissectedLineResultPoint  (3, elementInformationB       , elementSpec, tolerance);
        var resultPoint2 = Gelmnt1.IsElementTria(elementInformationA.ElementType) ?
                           new Point(2, (resultPoint1.X + resultPoint3.X) / 2.0
                                      , (resultPoint1.Y + resultPoint3.Y) / 2.0
                                      , (resultPoint1.Z + resultPoint3.Z) / 2.0
                                      , Point.PointType.SecondOrderElementChordMidIntForTriangle) :

                           Gelmnt1.IsElementQuad(elementInformationA.ElementType) ?
                           new Point(2, (resultPoint1.X + resultPoint3.X) / 2.0
                                      , (resultPoint1.Y + resultPoint3.Y) / 2.0
                                      , 0.0
                                      , Point.PointType.SecondOrderElementChordMidIntForQuadrilateral ) :
                           throw new NotImplementedException("NotImplementedException -- UlsResultPoints.HandleNodeToDissectedLine -- " + elementInformationA.ElementType.ToString());
        return new UlsElementUnitDomainResultData(2, elementInformationA, elementInformationB, new List<Point>{resultPoint1, resultPoint2, resultPoint3});
    }
    /// <summary>
    /// Both ends lie on cut element lines. All three points, including the midpoint, come from the
    /// triangle or quadrilateral helper chosen by record A's type.
    /// </summary>
    static UlsElementUnitDomainResultData HandleDissectedLineToDissectedLine(List<UlsElementAtPoint> elementInformation , Gelmnt1 elementSpec  , SortedDictionary<int, int> internalExternalElementMap, double tolerance)
    {
        var elementInformationA = elementInformation.First(); 
        var elementInformationB = elementInformation.Last();
        CheckTheElementInformation("HandleDissectedLineToDissectedLine", elementInformationA, elementInformationB, elementSpec, internalExternalElementMap, 2);
        var resultPoints = ComputeDissectedLineToDissectedLineResultPoints(elementInformationA, elementInformationB, elementSpec, tolerance);
        return new UlsElementUnitDomainResultData(2, elementInformationA, elementInformationB, resultPoints);
    }
    /// <summary>
    /// Both ends sit at nodes of a quadrilateral. Point 2 is fixed at (0, 0, 0) with the
    /// quadrilateral mid type instead of being averaged from points 1 and 3. The quadrilateral
    /// check runs after CheckTheElementInformation, so records of differing geometry fail there
    /// first.
    /// </summary>
    static UlsElementUnitDomainResultData HandleNodeToNodeDiagonalLine (List<UlsElementAtPoint> elementInformation , Gelmnt1 elementSpec  , SortedDictionary<int, int> internalExternalElementMap                  )
    {
        var elementInformationA = elementInformation.First();
        var elementInformationB = elementInformation.Last();
        CheckTheElementInformation("HandleNodeToNodeDiagonalLine" , elementInformationA                , elementInformationB   , elementSpec, internalExternalElementMap, 2);
        if (!Gelmnt1.IsElementQuad(elementInformationA.ElementType ) || !Gelmnt1.IsElementQuad(elementInformationB.ElementType)) throw new SesamCoreUlsCapacityModelException("UlsResultPoints.HandleNodeToNodeDiagonalLine -- Beams and triangles don't have internal diagonals -- aborts." );
        var resultPoint1 = ComputeConnectedToNodeResultPoint(1, elementInformationA       , elementSpec                 );
        var resultPoint3 = ComputeConnectedToNodeResultPoint(3, elementInformationB       , elementSpec                 );
        var resultPoint2 = new Point(2, 0.0, 0.0, 0.0, Point.PointType.SecondOrderElementChordMidIntForQuadrilateral);
        return new UlsElementUnitDomainResultData(2, elementInformationA, elementInformationB, new List<Point>{resultPoint1, resultPoint2, resultPoint3});
    }
    /// <summary>
    /// The node map is passed on only so that start-node mismatches in
    /// CheckTheElementLineInformation can report external node ids.
    /// </summary>
    static UlsElementUnitDomainResultData HandleOuterBoundaryLine      (List<UlsElementAtPoint> elementInformation , Gelmnt1 elementSpec  , SortedDictionary<int, int> internalExternalNodeMap, SortedDictionary<int, int> internalExternalElementMap)
    {
        var elementInformationA =     elementInformation.First(); 
        var elementInformationB =     elementInformation.Last();
        CheckTheElementInformation("HandleOuterBoundaryLine"          , elementInformationA, elementInformationB, elementSpec, internalExternalElementMap, 2 );
        var resultPoints        =     ComputeOuterBoundaryLineResultPoints(elementInformationA, elementInformationB, elementSpec, internalExternalNodeMap);
        return new UlsElementUnitDomainResultData(2, elementInformationA, elementInformationB, resultPoints);
    }
    /// <summary>
    /// twoItems selects the checks. With 2, it requires A's distance not to exceed B's, the same
    /// element on both sides and matching geometry. With 1, it checks only that A's id equals Elno,
    /// and any other value checks nothing. Equal distances pass: 0.4 and 0.4 pass, but 0.5 followed
    /// by 0.4 throws.
    /// </summary>
    static void CheckTheElementInformation(string method, UlsElementAtPoint elementInformationA, UlsElementAtPoint elementInformationB, Gelmnt1 elementSpec, SortedDictionary<int, int> internalExternalElementMap, int twoItems = 2)
    {
        if (twoItems == 2)
        {
            if (elementInformationA.DistanceFromConnectionAxis > elementInformationB.DistanceFromConnectionAxis)                                                  
                throw new SesamCoreUlsCapacityModelException("UlsResultPoints." + method + " -- Reversed order of container.");
            // This throws when A and B differ or A is not the specified element.
            // Both ids must therefore match Elno. Ids missing from
            // internalExternalElementMap throw KeyNotFoundException while the message is being
            // built.
            if (elementInformationA.ElementId                  != elementInformationB.ElementId || elementInformationA.ElementId != elementSpec.Elno) 
                throw new SesamCoreUlsCapacityModelException("UlsResultPoints." + method + "-- Unequal elements in containers"
                                                              + $", in A: " + internalExternalElementMap[elementInformationA.ElementId].ToString(CultureInfo.InvariantCulture)
                                                              + $", in B: " + internalExternalElementMap[elementInformationB.ElementId].ToString(CultureInfo.InvariantCulture)
                                                              + $", in element spec: "                 + elementSpec.Elno.ToString(CultureInfo.InvariantCulture));
            // Runs after the id check, so a record pair that differs in both id and geometry
            // reports the id mismatch.
            if (!Gelmnt1.AreElementsIntrinsicallyEqual(elementInformationA.ElementType, elementInformationB.ElementType))                                           
                throw new SesamCoreUlsCapacityModelException("UlsResultPoints." + method + " -- Elements are not of equal intrinsic geometry - one is a triangle and the other one is a quadrilateral."); 
            return;
        }
        // The comparison uses internal ids. The message also converts Elno through
        // internalExternalElementMap, so an Elno missing from that map throws KeyNotFoundException
        // while the message is built.
        if (twoItems == 1 && elementInformationA.ElementId != elementSpec.Elno) 
            throw new SesamCoreUlsCapacityModelException("UlsResultPoints." + method + " -- Unequal elements in containers"
                                                         + $", in A: "         + internalExternalElementMap[elementInformationA.ElementId].ToString(CultureInfo.InvariantCulture)
                                                         + $", in element spec: "                               + internalExternalElementMap[elementSpec.Elno].ToString(CultureInfo.InvariantCulture));
    }
    /// <summary>
    /// The local node index is found by matching the StressLinePoint id against the spec, then cast
    /// to ElementNode. Element types are tested in the order triangle, quadrilateral, beam, and the
    /// first match supplies the point.
    /// </summary>
    static Point ComputeConnectedToNodeResultPoint          (int resultPointId, UlsElementAtPoint elementInformation, Gelmnt1 elementSpec)
    {
        var elementNodeIndex = (ElementNode)Gelmnt1.GetLocalNodeIndex(elementInformation.StressLinePoint.Id,elementSpec);
        if( Gelmnt1.IsElementTria(elementInformation.ElementType) ) return UlsResultPointsTria.GetStandardNodeResultPoint(resultPointId, elementNodeIndex, elementInformation);
        if( Gelmnt1.IsElementQuad(elementInformation.ElementType) ) return UlsResultPointsQuad.GetStandardNodeResultPoint(resultPointId, elementNodeIndex, elementInformation);
        if( Gelmnt1.IsElementBeam(elementInformation.ElementType) ) return UlsResultPointsBeam.GetStandardNodeResultPoint(resultPointId, elementNodeIndex, elementInformation);
        
        throw new NotImplementedException("NotImplementedException -- UlsResultPoints.ComputeConnectedToNodeResultPoint -- " + elementInformation.ElementType.ToString());        
    }
    /// <summary>
    /// Only beams are handled. The mid point gets just the id, so no record geometry affects it.
    /// </summary>
    static Point ComputeConnectedBetweenTwoNodesResultPoint (int resultPointId, UlsElementAtPoint elementInformation)
    {
        if( Gelmnt1.IsElementBeam(elementInformation.ElementType) ) return UlsResultPointsBeam.GetStandardMidNodeResultPoint(resultPointId);
        
        throw new NotImplementedException("NotImplementedException -- UlsResultPoints.ComputeConnectedBetweenTwoNodesResultPoint -- " + elementInformation.ElementType.ToString());        
    }
    /// <summary>
    /// Converts the stress point's distance from the line start into a ratio. With a line of length
    /// 4 and a distance of 1, a triangle receives 0.25 (delta over length) and a quadrilateral
    /// receives 0.5 (twice that ratio). The tolerance check inside ComputeUnitDomainLineCoordinate
    /// runs before either division.
    /// </summary>
    static Point ComputeDissectedLineResultPoint            (int resultPointId, UlsElementAtPoint elementInformation, Gelmnt1 elementSpec, double tolerance)
    {
        var (lineLength, deltaLength) = ComputeUnitDomainLineCoordinate(elementInformation, tolerance);
        if( Gelmnt1.IsElementTria(elementInformation.ElementType) ) return ComputeDissectedLinePointForTriangle            (resultPointId, elementInformation, elementSpec, lineLength, deltaLength);
        if( Gelmnt1.IsElementQuad(elementInformation.ElementType) ) return ComputeDissectedLineResultPointForQuadrilateral (resultPointId, elementInformation, elementSpec, lineLength, deltaLength);
            
        throw new NotImplementedException("NotImplementedException -- UlsResultPoints.ComputeDissectedLineResultPoint -- " + elementInformation.ElementType.ToString());        
    }
    /// <summary>
    /// Both lines are measured and validated before the type dispatch, so a line that is too short
    /// throws even for an unsupported element type. The type is taken from record A.
    /// </summary>
    static List<Point>  ComputeDissectedLineToDissectedLineResultPoints(UlsElementAtPoint elementInformationA, UlsElementAtPoint elementInformationB  , Gelmnt1 elementSpec, double tolerance)
    {
        var (lineLengthA, lineLengthB, deltaLengthA, deltaLengthB) = ComputeUnitDomainLineCoordinates(elementInformationA, elementInformationB, tolerance);
        if( Gelmnt1.IsElementTria(elementInformationA.ElementType)) return ComputeDissectedLineToDissectedLineResultPointsForTriangle(elementInformationA, elementInformationB, elementSpec, lineLengthA, lineLengthB, deltaLengthA, deltaLengthB);
        if( Gelmnt1.IsElementQuad(elementInformationA.ElementType)) return ComputeDissectedLineToDissectedLineResultPointsForQuadrilateral(elementInformationA, elementInformationB, elementSpec, lineLengthA, lineLengthB, deltaLengthA, deltaLengthB);
        
        throw new NotImplementedException("NotImplementedException -- UlsResultPoints.ComputeDissectedLineToDissectedLineResultPoints -- " + elementInformationA.ElementType.ToString());
    }
    /// <summary>
    /// Record B is used only for validation: the points come from record A and a direction flag.
    /// Start nodes, element lines and distance order are checked first, so the direction is
    /// computed only for a consistent pair.
    /// </summary>
    static List<Point>  ComputeOuterBoundaryLineResultPoints            (UlsElementAtPoint elementInformationA, UlsElementAtPoint elementInformationB  , Gelmnt1 elementSpec, SortedDictionary<int, int> internalExternalNodeMap)
    {
        var nodeA1InternalId = GetFirstInternalNodeIdAtLine(elementInformationA, elementSpec);
        var nodeB1InternalId = GetFirstInternalNodeIdAtLine(elementInformationB, elementSpec);
        CheckTheElementLineInformation(nodeA1InternalId, nodeB1InternalId, elementInformationA, elementInformationB, internalExternalNodeMap);

        // The flag is the negation of whether A's StressLinePoint is the first node on A's element
        // line, judged against the spec's Nodin list.
        var inNegativeDirection = !Gelmnt1.IsNodeFirstOnElementLine(elementInformationA.StressLinePoint.Id, elementInformationA.ElementType, elementInformationA.ElementLine, elementSpec.Nodin, true);
        if( Gelmnt1.IsElementTria(elementInformationA.ElementType)) return UlsResultPointsTria.GetStandardLineResultPointsTriangle         (elementInformationA, inNegativeDirection);
        if( Gelmnt1.IsElementQuad(elementInformationA.ElementType)) return UlsResultPointsQuad.GetStandardLineResultPointsQuadrilateral    (elementInformationA, inNegativeDirection);
        
        throw new NotImplementedException("NotImplementedException -- UlsResultPoints.ComputeOuterBoundaryLineResultPoints -- " + elementInformationA.ElementType.ToString());
    }
    
    /// <summary>
    /// Both values are straight-line distances: the line runs from the first to the last of
    /// EndOfLineNodePoints, and delta runs from that first point to the StressLinePoint. Delta is
    /// therefore never negative, and the direction is supplied separately. Ends (0,0,0) and (4,0,0)
    /// with a stress point at (1,0,0) give (4, 1). A line shorter than tolerance throws, so callers
    /// never divide by a near-zero length.
    /// </summary>
    static (double lineLength, double deltaLength)  ComputeUnitDomainLineCoordinate                    (UlsElementAtPoint elementInformation , double tolerance )
    {
        var lineStart      = elementInformation.EndOfLineNodePoints.First();
        var lineEnd        = elementInformation.EndOfLineNodePoints.Last();
        var lineLength     = PointAlgorithms.Length(lineStart, lineEnd               );
        var deltaLength    = PointAlgorithms.Length(lineStart, elementInformation.StressLinePoint);
        if( lineLength < tolerance ) throw new SesamCoreUlsCapacityModelException("UlsResultPoints." + nameof(ComputeUnitDomainLineCoordinate) + " -- Element line shorter than the tolerance.");
        return (lineLength, deltaLength);
    }
    /// <summary>
    /// Passes the ratio delta over total, which lies between 0 and 1 when the stress point sits
    /// between the line ends, together with the direction flag from GetStartLinePoint.
    /// </summary>
    static Point ComputeDissectedLinePointForTriangle               (int nodeId, UlsElementAtPoint elementInformation, Gelmnt1 elementSpec, double totalLength, double deltaLength)
    {
        var inPositiveDirection = GetStartLinePoint(elementInformation, elementSpec); 
        return  UlsResultPointsTria.ComputeAllThreeAreaUnitDomainCoordinates(nodeId, elementInformation, deltaLength / totalLength, inPositiveDirection);
    }
    /// <summary>
    /// Passes twice the ratio, between 0 and 2 for a point between the ends, so a point a quarter
    /// of the way along gives 0.5.
    /// </summary>
    static Point ComputeDissectedLineResultPointForQuadrilateral    (int nodeId, UlsElementAtPoint elementInformation, Gelmnt1 elementSpec, double totalLength, double deltaLength)
    {
        var inPositiveDirection = GetStartLinePoint(elementInformation, elementSpec);
        return  UlsResultPointsQuad.ComputeInPlaneCartesianUnitDomainCoordinates(nodeId, elementInformation, 2.0 * deltaLength / totalLength, inPositiveDirection);
    }
    
    /// <summary>
    /// Each record is measured against its own end points. The call throws if either line is
    /// shorter than tolerance, even when the other line is long enough.
    /// </summary>
    static (double lineLengthA, double lineLengthB, double deltaLengthA, double deltaLengthB)  ComputeUnitDomainLineCoordinates(UlsElementAtPoint elementInformationA, UlsElementAtPoint elementInformationB, double tolerance)
    {
        var lineStartA     = elementInformationA.EndOfLineNodePoints.First();
        var lineEndA       = elementInformationA.EndOfLineNodePoints.Last();
        var lineStartB     = elementInformationB.EndOfLineNodePoints.First();
        var lineEndB       = elementInformationB.EndOfLineNodePoints.Last();
        var lineLengthA    = PointAlgorithms.Length(lineStartA, lineEndA              );
        var lineLengthB    = PointAlgorithms.Length(lineStartB, lineEndB              );
        var deltaLengthA   = PointAlgorithms.Length(lineStartA, elementInformationA.StressLinePoint);
        var deltaLengthB   = PointAlgorithms.Length(lineStartB, elementInformationB.StressLinePoint);
        if( lineLengthA < tolerance || lineLengthB < tolerance ) throw new SesamCoreUlsCapacityModelException("UlsResultPoints." + nameof(ComputeUnitDomainLineCoordinates) + " -- Element lines shorter than the tolerance.");
        return (lineLengthA, lineLengthB, deltaLengthA, deltaLengthB);
    }
    /// <summary>
    /// Points 1 and 3 each use their own record's ratio and direction flag. Point 2 averages all
    /// three coordinates of points 1 and 3.
    /// </summary>
    static List<Point> ComputeDissectedLineToDissectedLineResultPointsForTriangle   (UlsElementAtPoint elementInformationA, UlsElementAtPoint elementInformationB, Gelmnt1 elementSpec, double totalLengthA, double totalLengthB, double deltaLengthA, double deltaLengthB)
    {
        var (inPositiveDirection1, inPositiveDirection3) = GetStartLinePoints(elementInformationA, elementInformationB, elementSpec);
        var resultPoint1 = UlsResultPointsTria.ComputeAllThreeAreaUnitDomainCoordinates(1, elementInformationA, deltaLengthA / totalLengthA, inPositiveDirection1);
        var resultPoint3 = UlsResultPointsTria.ComputeAllThreeAreaUnitDomainCoordinates(3, elementInformationB, deltaLengthB / totalLengthB, inPositiveDirection3);
        var resultPoint2 = new Point(2, (resultPoint1.X + resultPoint3.X) / 2.0
                                      , (resultPoint1.Y + resultPoint3.Y) / 2.0
                                      , (resultPoint1.Z + resultPoint3.Z) / 2.0
                                      , Point.PointType.SecondOrderElementChordMidIntForTriangle);
        return new List<Point>{resultPoint1, resultPoint2, resultPoint3};
    }
    /// <summary>
    /// Each ratio is doubled as in the single-line quadrilateral case. Here point 2 averages Z as
    /// well as X and Y.
    /// </summary>
    static List<Point> ComputeDissectedLineToDissectedLineResultPointsForQuadrilateral(UlsElementAtPoint elementInformationA, UlsElementAtPoint elementInformationB, Gelmnt1 elementSpec, double totalLengthA, double totalLengthB, double deltaLengthA, double deltaLengthB)
    {
        var (inPositiveDirection1, inPositiveDirection3) = GetStartLinePoints(elementInformationA, elementInformationB, elementSpec);
        var resultPoint1 = UlsResultPointsQuad.ComputeInPlaneCartesianUnitDomainCoordinates(1, elementInformationA, 2d * deltaLengthA / totalLengthA, inPositiveDirection1);
        var resultPoint3 = UlsResultPointsQuad.ComputeInPlaneCartesianUnitDomainCoordinates(3, elementInformationB, 2d * deltaLengthB / totalLengthB, inPositiveDirection3);
        var resultPoint2 = new Point(2, (resultPoint1.X + resultPoint3.X) / 2.0
                                            , (resultPoint1.Y + resultPoint3.Y) / 2.0
                                            , (resultPoint1.Z + resultPoint3.Z) / 2.0
                                            , Point.PointType.SecondOrderElementChordMidIntForQuadrilateral);
        return new List<Point>{resultPoint1, resultPoint2, resultPoint3};
    }
    
    /// <summary>
    /// Returns a direction flag despite its name. It is true unless the spec's first node of the
    /// record's element line is the last of EndOfLineNodePoints, meaning the end points run against
    /// the element line.
    /// </summary>
    static bool GetStartLinePoint (UlsElementAtPoint elementInformation, Gelmnt1 elementSpec)
    {
        var node1InternalId = GetFirstInternalNodeIdAtLine(elementInformation, elementSpec);
        return WhichNodeIsFirstAtLine(node1InternalId, elementInformation);
    }
    /// <summary>
    /// Evaluates the same direction rule independently for A and B, so the two ends of one segment
    /// may get different flags.
    /// </summary>
    static (bool inPositiveDirection1, bool inPositiveDirection3) GetStartLinePoints(UlsElementAtPoint elementInformationA, UlsElementAtPoint elementInformationB, Gelmnt1 elementSpec)
    {
        var node1InternalIdA = GetFirstInternalNodeIdAtLine(elementInformationA, elementSpec);
        var node1InternalIdB = GetFirstInternalNodeIdAtLine(elementInformationB, elementSpec);
        var inPositiveDirection1 = WhichNodeIsFirstAtLine(node1InternalIdA, elementInformationA);
        var inPositiveDirection3 = WhichNodeIsFirstAtLine(node1InternalIdB, elementInformationB);
        return (inPositiveDirection1, inPositiveDirection3);
    }
    
    /// <summary>
    /// Only the last end point's id is compared, so an id that matches neither end still yields
    /// true. With start node 12, end point ids 12 then 15 give true, while 15 then 12 give false.
    /// </summary>
    static  bool    WhichNodeIsFirstAtLine              (int node1InternalId, UlsElementAtPoint elementInformation)
    {
        if (node1InternalId == elementInformation.EndOfLineNodePoints.Last().Id) return false;
        return true;
    }
    /// <summary>
    /// node1 is used as a one-based position into Nodin, so local node 1 reads Nodin[0]. The other
    /// two values returned by GetElementNodes are discarded.
    /// </summary>
    static  int     GetFirstInternalNodeIdAtLine        (UlsElementAtPoint elementInformation, Gelmnt1 elementSpec)
    {
        var (node1, _, _)          = Gelmnt1.GetElementNodes(elementInformation.ElementType, elementInformation.ElementLine, ulsUsage: true);
        var elementNodesInternal   = elementSpec.Nodin;
        var node1InternalId        = elementNodesInternal[node1 - 1];
        return node1InternalId;
    }
    /// <summary>
    /// Checks, in order, the same start node, the same ElementLine and a non-decreasing distance,
    /// and the first failure throws. Node ids go through internalExternalNodeMap only for the
    /// message, and a missing id throws KeyNotFoundException while the message is built. The
    /// distance rule is also enforced by CheckTheElementInformation, which runs earlier in
    /// HandleOuterBoundaryLine.
    /// </summary>
    static  void    CheckTheElementLineInformation      (int nodeA1InternalId, int nodeB1InternalId, UlsElementAtPoint elementInformationA, UlsElementAtPoint elementInformationB, SortedDictionary<int, int> internalExternalNodeMap)
    {
        if (nodeA1InternalId != nodeB1InternalId)                                                                      throw new SesamCoreUlsCapacityModelException($"UlsResultPoints.ComputeOuterBoundaryLineResultPoints -- Unequal line start nodes, NodeA = {internalExternalNodeMap[nodeA1InternalId].ToString(CultureInfo.InvariantCulture)}, NodeB = {internalExternalNodeMap[nodeB1InternalId].ToString(CultureInfo.InvariantCulture)}");
        if (elementInformationA.ElementLine != elementInformationB.ElementLine)                                        throw new SesamCoreUlsCapacityModelException($"UlsResultPoints.ComputeOuterBoundaryLineResultPoints -- Unequal stress lines, StressLineA = {elementInformationA.ElementLine.ToString()}, StressLineB = {elementInformationB.ElementLine.ToString()}");
        if (elementInformationA.DistanceFromConnectionAxis > elementInformationB.DistanceFromConnectionAxis)           throw new SesamCoreUlsCapacityModelException($"UlsResultPoints.ComputeOuterBoundaryLineResultPoints -- Illegal order of the stress points, DistanceFromConnectionAxisA = {elementInformationA.DistanceFromConnectionAxis.ToString(CultureInfo.InvariantCulture)}, DistanceFromConnectionAxisB = {elementInformationB.DistanceFromConnectionAxis.ToString(CultureInfo.InvariantCulture)}");
    }
}
