/*
 * Builds, for each cross-section, ordered stress extraction lines on each axis side. Construct
 * hands every cross-section to ComputeCrossSectionSide, which walks the side's element levels in
 * their stored order. For each level, ComputeStressExtractionLineForElementsInLevel turns each
 * element's line codes into points through GetElementStressExtractionItems, which uses node
 * coordinates or an offset point from GetDissectionPoint and ComputeDissectionPoint. It keys those
 * points by distance from where the previous level ended, and CorrectLengths chains them into
 * running lengths along the line. Construct then numbers the length-sorted groups from zero as
 * connection points and runs NonsenseTestUntilIAmConvinced on each item, which throws when an
 * item's node offsets disagree with its source data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Immutable record of one element in a stress extraction level: its side of the Y axis,
    /// element line, id, and the node ids, node points and node offsets that go with it.
    /// </summary>
    public readonly struct UlsStressExtractionElementLevelItem
    {
        /// <summary>
        /// The three lists are stored by reference, so later changes the caller makes to them are
        /// seen through the properties of this struct.
        /// </summary>
        public UlsStressExtractionElementLevelItem(UlsThisModelEnums.UlsAxisSide elementSideOfYAxis, CoreDefinitions.ElementLine elementLine, int elementId, List<int> elementConnectedNodes, List<Point> elementNodePoints, List<Point> elementNodeDelta)
        {
            this.ElementSideOfTheYAxis = elementSideOfYAxis;
            this.ElementLine           = elementLine;
            this.ElementId             = elementId;

            this.ElementConnectedNodes = elementConnectedNodes; // On-axis nodes
            this.ElementNodePoints     = elementNodePoints;     // On-axis nodes
            this.ElementNodeDelta      = elementNodeDelta;      // User issued nodal offsets from line defined by on-axis nodes
        }

        /// <summary>
        /// Use when only the connected node ids are known; points and offsets start as new empty
        /// lists, so these properties are not null after this constructor.
        /// </summary>
        public UlsStressExtractionElementLevelItem(UlsThisModelEnums.UlsAxisSide elementSideOfYAxis, CoreDefinitions.ElementLine elementLine, int elementId, List<int> elementConnectedNodes)
        {
            this.ElementSideOfTheYAxis = elementSideOfYAxis;
            this.ElementLine           = elementLine;
            this.ElementId             = elementId;

            this.ElementConnectedNodes = elementConnectedNodes; // On-axis nodes
            this.ElementNodePoints     = [];                    // On-axis nodes
            this.ElementNodeDelta      = [];                    // User issued nodal offsets from line defined by on-axis nodes
        }

        /// <summary>
        /// Side of the Y axis as given by the caller; AreEqual compares it together with line and
        /// id.
        /// </summary>
        public UlsThisModelEnums.UlsAxisSide ElementSideOfTheYAxis { get; }

        public CoreDefinitions.ElementLine   ElementLine           { get; }

        public int                           ElementId             { get; }

        public List<int>                     ElementConnectedNodes { get; }

        public List<Point>                   ElementNodePoints     { get; }

        public List<Point>                   ElementNodeDelta      { get; }

        /// <summary>
        /// Builds one line of text ending in Environment.NewLine, with id, element line, side and
        /// the connected node ids separated by commas; numbers use the invariant culture so the
        /// output does not depend on the machine's locale.
        /// </summary>
        public static String ToString(UlsStressExtractionElementLevelItem thisOne)
        {
            String text = String.Empty;

            text += "   StressExtractionElementLevels: ";
            text += "   ElementId: " + thisOne.ElementId.ToString(CultureInfo.InvariantCulture);
            text += ",   ElementLine: " + thisOne.ElementLine.ToString();
            text += ",   ElementSideOfTheAxis: " + thisOne.ElementSideOfTheYAxis.ToString();

            text += ",   ElementConnectedNodes: ";

            foreach (Int32 nodeId in thisOne.ElementConnectedNodes)
            {
                text += nodeId.ToString(CultureInfo.InvariantCulture);

                if (nodeId != thisOne.ElementConnectedNodes.Last())
                    text += ", ";
            }

            text += Environment.NewLine;

            return text;
        } // End: public static String ToString(UlsStressExtractionElementLevelItem thisOne)

        /// <summary>
        /// Equality looks only at side, element line and element id; the node, point and offset
        /// lists are not compared, so two items with different geometry still count as equal.
        /// </summary>
        public static Boolean AreEqual(UlsStressExtractionElementLevelItem thisOne, UlsStressExtractionElementLevelItem other)
        {
            Boolean atSameSide = (thisOne.ElementSideOfTheYAxis == other.ElementSideOfTheYAxis);

            Boolean hasSameId = (thisOne.ElementLine == other.ElementLine);

            Boolean hasSameLine = (thisOne.ElementId == other.ElementId);

            Boolean algorithmResult = atSameSide && hasSameId && hasSameLine;

            return algorithmResult;
        }
    } // End: public readonly struct UlsStressExtractionElementLevelItem

    /// <summary>
    /// Input for one cross-section: per axis side, the data the line is built from. Construct
    /// receives these keyed by cross-section, and ComputeCrossSectionSide walks the side entries.
    /// </summary>
    public readonly struct UlsStressExtractionLineData
    {
        public UlsStressExtractionLineData(Dictionary<UlsThisModelEnums.UlsAxisSide, UlsElementStressExtractionSideData> stressLineConstructionData)
        {
            this.StressLineConstructionData = stressLineConstructionData;
        }

        /// <summary>
        /// The dictionary is shared by reference, and keys are unique by construction, which
        /// Construct relies on when it adds sides with Dictionary.Add.
        /// </summary>
        public Dictionary<UlsThisModelEnums.UlsAxisSide, UlsElementStressExtractionSideData> StressLineConstructionData { get; }
    }

    public static class UlsStressExtractionLines
    {
        /// <summary>
        /// Constructs the lines between cross-section locations as dictionaries of dictionaries of sorted dictionaries.
        ///
        /// The item in sorted dictionary 'UlsElementPointExtractionLine' contains element ids constructed to defined locations
        /// determined from the on-axis nodal points for the elements at the left and right side of the cross-section line and
        /// the coordinates set by the user.
        ///
        /// The order of the Stress extraction lines in the air platform structure as fetched from the Stability model is seen in the dictionaries from
        /// the cross-section nodes. The dictionary array consists of ...,
        ///     [CrossSectionNodeA, UlsStressExtractionLineA],
        ///         [CrossSectionNodeB, UlsStressExtractionLineB]
        ///             [CrossSectionNodeC, UlsStressExtractionLineC]
        ///
        /// In the cross section internal nodes id are sorted in ascending order.Therefore, when looping over all cross-section internal nodes as above and order
        /// of lines will naturally be: UlsStressExtractionLineA, UlsStressExtractionLine B and UlsStressExtractionLine C
        /// </summary>
        /// <param name="stressLineConstructionData">Dictionary containing bow and stern cross-section extraction data</param>
        /// <param name="transformations">SortedDictionary internal node Id => Global to local transformation matrices</param>
        /// <param name="sortedNodeCoordinatesOnInternalIndex">SortedDictionary internal node Id -> Gcoord</param>
        /// <param name="internalExternalNodeMap">SortedDictionary internal node Id  => external node Id</param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        /// <exception cref="SesamCoreUlsCapacityModelException"></exception>
        public static Dictionary<ISifIndex, Dictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<Int32, UlsStressExtractionConnectionPoint>>> Construct(Dictionary<ISifIndex, UlsStressExtractionLineData> stressLineConstructionData,
                                                                                                                                                           SortedDictionary<Int32, Double[]> transformations,
                                                                                                                                                           SortedDictionary<Int32, Gcoord> sortedNodeCoordinatesOnInternalIndex,
                                                                                                                                                           SortedDictionary<Int32, Int32> internalExternalNodeMap, Double tolerance)
        {
            // Result shape: cross-section key, then axis side, then a zero-based position along
            // the line mapped to the connection point at that position.
            Dictionary<ISifIndex, Dictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<Int32, UlsStressExtractionConnectionPoint>>> returnValue =
                        new Dictionary<ISifIndex, Dictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<Int32, UlsStressExtractionConnectionPoint>>>();

            // Cross-sections are handled one at a time and independently; any exception from a
            // side aborts the whole construction with no partial result returned.
            foreach (KeyValuePair<ISifIndex, UlsStressExtractionLineData> crossSection in stressLineConstructionData)
            {
                // Per side, the running lengths along the line in ascending order, each mapped to
                // the extraction items that sit at that length.
                Dictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<Double, List<UlsElementStressExtractionInfoItem>>>  localStressExtractionLine =
                                                            ComputeCrossSectionSide(crossSection, transformations, sortedNodeCoordinatesOnInternalIndex, internalExternalNodeMap, tolerance);

                Dictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<Int32, UlsStressExtractionConnectionPoint>> sideConnectionPointDictionary = [];

                foreach (KeyValuePair<UlsThisModelEnums.UlsAxisSide, SortedDictionary<Double, List<UlsElementStressExtractionInfoItem>>> extractionLine in localStressExtractionLine)
                {
                    // The counter restarts at zero for every side, so positions follow ascending
                    // length; for example, groups at lengths 0.0, 1.2 and 3.7 become entries 0, 1
                    // and 2.
                    Int32 extractionPointCounter = 0;
                    SortedDictionary<Int32, UlsStressExtractionConnectionPoint>  stressExtractionSortedDictionaryConnectionPoints = new SortedDictionary<Int32, UlsStressExtractionConnectionPoint>();

                    foreach (KeyValuePair<Double, List<UlsElementStressExtractionInfoItem>> stressExtractionData in extractionLine.Value)
                    {
                        List<UlsElementAtPoint> stressExtractionConnectionElements = new List<UlsElementAtPoint>();

                        // Each item in a length group becomes one UlsElementAtPoint carrying that
                        // group's length, so elements that meet at the same length share one
                        // connection point.
                        foreach (UlsElementStressExtractionInfoItem point in stressExtractionData.Value)
                        {
                            stressExtractionConnectionElements.Add(new UlsElementAtPoint(point.ElementId,
                                                                                         point.ElementStressExtractionData.ElementType,
                                                                                         point.ElementLine,
                                                                                         point.ElementLineCode,
                                                                                         point.StressLinePoint,
                                                                                         point.ElementNodeDelta,
                                                                                         point.EndOfLineNodePoints,
                                                                                         stressExtractionData.Key));

                            // Cross-checks the item against its element's source extraction data
                            // and throws when the node offsets differ in count, id or type; the
                            // check runs after the item was already added to the local list.
                            NonsenseTestUntilIAmConvinced(point.ElementLine, point.ElementLineCode, point, crossSection, internalExternalNodeMap);
                        }

                        UlsStressExtractionConnectionPoint connectionPoint = new UlsStressExtractionConnectionPoint(
                                                                                                          stressExtractionData.Key,
                                                                                                          stressExtractionConnectionElements);

                        // The counter grows by one per group, so Add never meets an existing key
                        // here.
                        stressExtractionSortedDictionaryConnectionPoints.Add(extractionPointCounter, connectionPoint);

                        extractionPointCounter++;
                    }

                    // Sides come from a dictionary key, so a side cannot appear twice within one
                    // cross-section at this point.
                    sideConnectionPointDictionary.Add(extractionLine.Key, stressExtractionSortedDictionaryConnectionPoints);
                }

                returnValue.Add(crossSection.Key, sideConnectionPointDictionary);
            }

            return returnValue;
        } // End: public static Dictionary<ISifIndex, Dictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<Int32, UlsStressExtractionConnectionPoint>>> Construct

        /// <summary>
        /// Builds the line for each side of one cross-section. Each side starts at its
        /// cross-section point with length 0; every element level is measured from the last point
        /// of the line built so far, so keys become running lengths. A side whose first level
        /// yields no points throws; a side with no levels at all is stored as an empty line.
        /// </summary>
        public static Dictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<Double, List<UlsElementStressExtractionInfoItem>>>

                ComputeCrossSectionSide(KeyValuePair<ISifIndex, UlsStressExtractionLineData> crossSection,
                                        SortedDictionary<Int32, Double[]>                     transformations,
                                        SortedDictionary<Int32, Gcoord>                       sortedNodeCoordinatesOnInternalIndex,
                                        SortedDictionary<Int32, Int32>                        internalExternalNodeMap, Double tolerance)
        {
            Dictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<Double, List<UlsElementStressExtractionInfoItem>>> returnValue = new Dictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<Double, List<UlsElementStressExtractionInfoItem>>>();

            // The global-to-local matrix is looked up by the cross-section's SecndIndex; a missing
            // entry makes the SortedDictionary indexer throw KeyNotFoundException before any side
            // is processed.
            Double[] globalToLocalTransformation = transformations[crossSection.Key.SecndIndex];

            foreach (KeyValuePair<UlsThisModelEnums.UlsAxisSide, UlsElementStressExtractionSideData> lineData in crossSection.Value.StressLineConstructionData)
            {
                UlsElementStressExtractionSideData lineAnchorNodeData = lineData.Value;

                Point stressExtractionPoint = lineAnchorNodeData.CrossSectionPoint;

                Double                                                               lengthPreviousPoint          = 0.0;
                // The side's line compares its keys with a DoubleComparer built from tolerance,
                // whereas the per-level groups are keyed with exact double comparison.
                SortedDictionary<Double, List<UlsElementStressExtractionInfoItem>> localConstructedLine = new SortedDictionary<Double, List<UlsElementStressExtractionInfoItem>>(new DoubleComparer(tolerance));

                lineAnchorNodeData = lineData.Value;

                // Every call adds to localConstructedLine, and the start point and start length
                // are then moved forward, so the order of levels sets the order of lengths along
                // the line.
                foreach (UlsElementStressExtractionLevelData elementStressExtractionLevelData in lineAnchorNodeData.ElementStressExtractionLevels)
                {
                    ComputeStressExtractionLineForElementsInLevel(localConstructedLine, stressExtractionPoint, lengthPreviousPoint, elementStressExtractionLevelData, globalToLocalTransformation, sortedNodeCoordinatesOnInternalIndex, tolerance);

                    // The test is on the whole accumulated line, so it only throws while nothing
                    // has been gathered yet; a later level with no points leaves the line
                    // unchanged, and the next level starts from the same point and length.
                    if (localConstructedLine.Count > 0)
                    {
                        // Last() of a SortedDictionary is the entry with the largest key. For
                        // example, if the line ends at key 6.0 with point P, the next level's
                        // points are keyed 6.0 plus their distance from P.
                        KeyValuePair<Double, List<UlsElementStressExtractionInfoItem>> lastPoint = localConstructedLine.Last();

                        lengthPreviousPoint = lastPoint.Key;

                        // Within the largest group, the item added last supplies the new start
                        // point; when several items share that length, their insertion order
                        // decides which one it is.
                        UlsElementStressExtractionInfoItem lastPointOnList = lastPoint.Value.Last();

                        stressExtractionPoint = lastPointOnList.StressLinePoint;
                    }
                    else
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsStressExtractionLines.ComputeCrossSectionSide -- For on-axis node: " + internalExternalNodeMap[crossSection.Key.SecndIndex].ToString() + ", at cross-section identifier: " + crossSection.Key.FirstIndex.ToString() +
                                                                     ", for the axis side '" + lineData.Key.ToString() + "' the cross-section line could not be constructed -- aborts.");
                    }
                }

                // Only Left, Right and OnAxis are accepted as sides; any other value throws, and a
                // side repeated within one cross-section also throws because TryAdd refuses a
                // second entry.
                if (lineData.Key is  UlsThisModelEnums.UlsAxisSide.Left  or
                                     UlsThisModelEnums.UlsAxisSide.Right or
                                     UlsThisModelEnums.UlsAxisSide.OnAxis)
                {
                    if(!returnValue.TryAdd(lineData.Key, localConstructedLine))
                        throw new SesamCoreUlsCapacityModelException("UlsStressExtractionLines.ComputeCrossSectionSide -- For on-axis node: " + internalExternalNodeMap[crossSection.Key.SecndIndex].ToString() +
                                                                     ", at cross-section identifier: " + crossSection.Key.FirstIndex.ToString() +
                                                                     ", the axis side " + lineData.Key.ToString() + " is repeated, which is illegal -- aborts.");
                }
                else
                {
                    // Safeguard against any unforeseen axis sides
                    throw new SesamCoreUlsCapacityModelException("UlsStressExtractionLines.ComputeCrossSectionSide -- For on-axis node: " + internalExternalNodeMap[crossSection.Key.SecndIndex].ToString() +
                                                                 ", at cross-section identifier: " + crossSection.Key.FirstIndex.ToString() +
                                                                 ", the axis side = " + lineData.Key.ToString() + ", this is illegal -- aborts.");
                }
            }

            return returnValue;
        } // End: public static Dictionary<UlsThisModelEnums.UlsAxisSide, SortedDictionary<Double, List<UlsElementStressExtractionInfoItem>>> ComputeCrossSectionSide

        /// <summary>
        /// Computes the points of one element level and merges them into constructedLine. Each
        /// point is keyed by previousPointLength plus the length of the vector from previousPoint
        /// to it; points whose keys are exactly equal are grouped in one list. A level that yields
        /// no points leaves constructedLine untouched.
        /// </summary>
        public static void ComputeStressExtractionLineForElementsInLevel(SortedDictionary<Double, List<UlsElementStressExtractionInfoItem>> constructedLine,
                                                                         Point previousPoint,
                                                                         Double                                             previousPointLength,
                                                                         UlsElementStressExtractionLevelData                elementStressExtractionLevelData,
                                                                         Double[] globalToLocalTransformation,
                                                                         SortedDictionary<Int32, Gcoord>                    sortedNodeCoordinatesOnInternalIndex,
                                                                         Double tolerance)
        {
            SortedDictionary<Double, List<UlsElementStressExtractionInfoItem>> localConstructedLine = new SortedDictionary<Double, List<UlsElementStressExtractionInfoItem>>();

            if (localConstructedLine == null)
            {
                throw new SesamCoreUlsCapacityModelException("UlsStressExtractionLines.ComputeStressExtractionLineForElementsInLevel -- Resources exhausted: localConstructedLine");
            }

            // An element can hold several item data entries, and each entry several line and code
            // pairs, so one element can contribute more than one point.
            foreach (UlsElementStressExtractionData elementStressExtractionData in elementStressExtractionLevelData.ElementStressExtractionData)
            {
                foreach (UlsElementStressExtractionItemData extractionData in elementStressExtractionData.ElementStressExtractionItemsData)
                {
                    List<UlsElementStressExtractionInfoItem> elementStressExtractionItems
                                                   = GetElementStressExtractionItems(extractionData, elementStressExtractionData, globalToLocalTransformation, sortedNodeCoordinatesOnInternalIndex, tolerance);

                    foreach (UlsElementStressExtractionInfoItem elementStressExtractionItem in elementStressExtractionItems)
                    {
                        // Worked example: previousPointLength 2.0, previousPoint at (0,0,0), and
                        // an item point at (3,4,0) give a vector of length 5.0, so the key is 7.0.
                        Double lengthFromPreviousPoint = previousPointLength + PointAlgorithms.Length(PointAlgorithms.GetVector(previousPoint, elementStressExtractionItem.StressLinePoint, Point.PointType.OffSet));

                        // Items are grouped only when their keys are exactly equal as doubles;
                        // near-equal lengths stay separate until they reach the tolerant comparer
                        // of constructedLine.
                        if (!localConstructedLine.TryGetValue(lengthFromPreviousPoint, out List<UlsElementStressExtractionInfoItem>? found))
                        {
                            found = [];
                            localConstructedLine[lengthFromPreviousPoint] = found;
                        }

                        found.Add(elementStressExtractionItem);
                    }
                }
            }

            if (localConstructedLine.Count > 0)
            {
                // The raw keys are straight distances from previousPoint; CorrectLengths keeps
                // only the smallest as it is and turns the rest into chained lengths before
                // storing them.
                CorrectLengths(constructedLine, localConstructedLine);
            }
        } // End: public static void ComputeStressExtractionLineForElementsInLevel

        /// <summary>
        /// Places the extraction point for a dissection code between the first two node offset
        /// entries. For EndOfConnectionStress and J25P75, the second entry's X offset is measured
        /// from its node toward the first node; for every other code, the first entry's offset is
        /// measured toward the second. Returns [start node, offset point, end node], with start
        /// being the node the offset is measured from. Needs at least two entries, and both node
        /// ids must be in sortedNodeCoordinatesOnInternalIndex.
        /// </summary>
        public static List<Point> GetDissectionPoint(CoreDefinitions.ElementLineCode dissection, List<Point> extractionPoints, Double[] globalToLocalTransformation, SortedDictionary<Int32, Gcoord> sortedNodeCoordinatesOnInternalIndex, Double tolerance)
        {
            Gcoord coordinatesA, coordinatesB;
            Point  coordinatesC;

            if (dissection is CoreDefinitions.ElementLineCode.EndOfConnectionStress or CoreDefinitions.ElementLineCode.J25P75)
            {
                coordinatesA = sortedNodeCoordinatesOnInternalIndex[extractionPoints[1].Id];
                coordinatesC = extractionPoints[1];
                coordinatesB = sortedNodeCoordinatesOnInternalIndex[extractionPoints[0].Id];
            }
            else
            {
                coordinatesA = sortedNodeCoordinatesOnInternalIndex[extractionPoints[0].Id];
                coordinatesB = sortedNodeCoordinatesOnInternalIndex[extractionPoints[1].Id];
                coordinatesC = extractionPoints[0];
            }

            // Both end points are rebuilt from the node table, so their ids are the Gcoord node
            // numbers and their coordinates are the node positions, not the offset entries.
            Point startNodeGlobalCoordinates = new Point(coordinatesA.Nodeno, coordinatesA.Xcoord, coordinatesA.Ycoord, coordinatesA.Zcoord);
            Point endNodeGlobalCoordinates   = new Point(coordinatesB.Nodeno, coordinatesB.Xcoord, coordinatesB.Ycoord, coordinatesB.Zcoord);

            Point localStressExtractionPoint = ComputeDissectionPoint(startNodeGlobalCoordinates, coordinatesC, endNodeGlobalCoordinates, globalToLocalTransformation, tolerance);

            return [startNodeGlobalCoordinates,
                    localStressExtractionPoint,
                    endNodeGlobalCoordinates];
        }

        // start node and end node in global coordinates --

        public static Point ComputeDissectionPoint(Point startNodeGlobalCoordinates, Point startNodeDelta, Point endNodeGlobalCoordinates, Double[] globalToLocalTransformation, Double tolerance)
        {
            // Convert global line coordinates to members local coordinates
            Double[] localA = MatVecOps.MatrixVectorMultiply(3, globalToLocalTransformation, [startNodeGlobalCoordinates.X, startNodeGlobalCoordinates.Y, startNodeGlobalCoordinates.Z], 0);
            // Both nodes are now expressed in the member's local axes, so the offset can be laid
            // out along local x.
            Double[] localB = MatVecOps.MatrixVectorMultiply(3, globalToLocalTransformation, [endNodeGlobalCoordinates.X, endNodeGlobalCoordinates.Y, endNodeGlobalCoordinates.Z], 0);

            // Only the span in local x counts as the length; for example, local x values 1.0 and
            // 11.0 give 10.0 whatever y and z are. If the nodes differ by less than tolerance in
            // local x, the method throws.
            Double lengthMembersCoordinateSystemLineAB = Math.Abs(localB[0] - localA[0]);

            if (lengthMembersCoordinateSystemLineAB < tolerance)
            {
                throw new SesamCoreUlsCapacityModelException("UlsStressExtractionLines.ComputeDissectionPoint -- Error");
            }

            // The user offset is taken as an unsigned distance, so the point is always placed
            // from node A toward node B in local x, whatever the sign of the given X. Only the X part of
            // the offset is read here.
            Double ratio = Math.Abs(startNodeDelta.X) / lengthMembersCoordinateSystemLineAB;

            // y and z are interpolated with the same ratio, so the point stays on the straight
            // line AB. Example: localA (0,0,0), localB (10,2,-4) and an offset X of -2.5 give
            // ratio 0.25 and a local point (2.5, 0.5, -1.0). The ratio is not clamped, so an
            // offset longer than the span places the point beyond B.
            Double ydelta = (localB[1] - localA[1]) * ratio;
            Double zdelta = (localB[2] - localA[2]) * ratio;

            // The sign of xB minus xA sets the direction; when B lies at lower local x than A, the
            // point moves toward negative x by the same distance.
            Double[] localC = [localA[0] + Math.Sign(localB[0] - localA[0]) * Math.Abs(startNodeDelta.X), localA[1] + ydelta, localA[2] + zdelta];

            // The point is mapped back to global axes with the transposed matrix, which undoes the
            // first mapping when the matrix is a pure rotation; the result keeps node A's id and
            // is typed OffSet.
            Double[] lnlg = MatVecOps.MatrixVectorMultiplyTransA(3, globalToLocalTransformation, localC, 0);

            return new Point(startNodeGlobalCoordinates.Id, lnlg[0], lnlg[1], lnlg[2], Point.PointType.OffSet);
        }

        /// <summary>
        /// Turns one item data entry into info items for its element, one pass per line and code
        /// pair. Dissection codes give one computed point, end codes give one node point, and
        /// tangent and parallel codes give two node points. Any other code throws. Every item
        /// refers to the same element and to this entry's node offsets.
        /// </summary>
        private static List<UlsElementStressExtractionInfoItem> GetElementStressExtractionItems(UlsElementStressExtractionItemData stressExtractionItem, UlsElementStressExtractionData element, Double[] globalToLocalTransformation, SortedDictionary<Int32, Gcoord> sortedNodeCoordinatesOnInternalIndex, Double tolerance)
        {
            List<UlsElementStressExtractionInfoItem> returnValue = new List<UlsElementStressExtractionInfoItem>();

            foreach ((CoreDefinitions.ElementLine elementLine, CoreDefinitions.ElementLineCode sortedByCode) in stressExtractionItem.ElementLineAndCode)
            {
                CoreDefinitions.ElementLine     requestedElementLabel        = elementLine;
                CoreDefinitions.ElementLineCode requestedExtractionDirection = sortedByCode;

                switch (requestedExtractionDirection)
                {
                    case CoreDefinitions.ElementLineCode.Midline or CoreDefinitions.ElementLineCode.EndOfConnectionStress or CoreDefinitions.ElementLineCode.Retained05 or CoreDefinitions.ElementLineCode.Retained08 or CoreDefinitions.ElementLineCode.LeftDissectedElementLine or CoreDefinitions.ElementLineCode.RightDissectedElementLine or CoreDefinitions.ElementLineCode.I25P75 or CoreDefinitions.ElementLineCode.J25P75:
                    {
                        // The middle entry of the result is the stress line point, and the two
                        // outer entries become the end-of-line points.
                        List<Point> extractedPoints = GetDissectionPoint(requestedExtractionDirection,
                                                                         stressExtractionItem.ElementNodeDelta,
                                                                         globalToLocalTransformation,
                                                                         sortedNodeCoordinatesOnInternalIndex, tolerance);

                        returnValue.Add(new UlsElementStressExtractionInfoItem(
                                                                  element.ElementId,
                                                                  requestedElementLabel,
                                                                  requestedExtractionDirection,
                                                                  extractedPoints[1],
                                                                  element,
                                                                  stressExtractionItem.ElementNodeDelta,
                                                                  [extractedPoints[0], extractedPoints[2]]));
                        break;
                    }

                    case CoreDefinitions.ElementLineCode.BowToStern or CoreDefinitions.ElementLineCode.SternToBow or CoreDefinitions.ElementLineCode.IJ or CoreDefinitions.ElementLineCode.JI or CoreDefinitions.ElementLineCode.ConnectedToLowerNode or CoreDefinitions.ElementLineCode.ConnectedToUpperNode:
                    {
                        // These are the node positions of every offset entry, in order; the
                        // offsets' own coordinates are not applied for these codes.
                        List<Point> allPoints = GetGlobalCoordinates(stressExtractionItem.ElementNodeDelta, sortedNodeCoordinatesOnInternalIndex);

                        // For 1D elements, BowToStern and IJ take the first node, while
                        // SternToBow, JI, ConnectedToLowerNode and ConnectedToUpperNode take the
                        // second, which needs at least two entries. For other element types, all
                        // six codes take the first node.
                        if (Gelmnt1.Is1DElement(element.ElementType))
                        {
                            if (requestedExtractionDirection is CoreDefinitions.ElementLineCode.BowToStern or CoreDefinitions.ElementLineCode.IJ)
                            {
                                returnValue.Add(new UlsElementStressExtractionInfoItem(
                                                                          element.ElementId,
                                                                          requestedElementLabel,
                                                                          requestedExtractionDirection,
                                                                          allPoints[0],
                                                                          element,
                                                                          stressExtractionItem.ElementNodeDelta,
                                                                          allPoints));
                            }
                            else
                            {
                                returnValue.Add(new UlsElementStressExtractionInfoItem(
                                                                          element.ElementId,
                                                                          requestedElementLabel,
                                                                          requestedExtractionDirection,
                                                                          allPoints[1],
                                                                          element,
                                                                          stressExtractionItem.ElementNodeDelta,
                                                                          allPoints));
                            }
                        }
                        else
                        {
                            returnValue.Add(new UlsElementStressExtractionInfoItem(
                                                                      element.ElementId,
                                                                      requestedElementLabel,
                                                                      requestedExtractionDirection,
                                                                      allPoints[0],
                                                                      element,
                                                                      stressExtractionItem.ElementNodeDelta,
                                                                      allPoints));
                        }

                        break;
                    }

                    case CoreDefinitions.ElementLineCode.UpperTangent or CoreDefinitions.ElementLineCode.ParallelElementLine or CoreDefinitions.ElementLineCode.ParallelElementDiagonal:
                    {
                        // Both of the first two nodes are added as separate items with the same
                        // element and code, so the element contributes both ends to the line,
                        // which may fall into different length groups.
                        List<Point> allPoints = GetGlobalCoordinates(stressExtractionItem.ElementNodeDelta, sortedNodeCoordinatesOnInternalIndex);

                        returnValue.Add(new UlsElementStressExtractionInfoItem(
                                                                  element.ElementId,
                                                                  requestedElementLabel,
                                                                  requestedExtractionDirection,
                                                                  allPoints[0],
                                                                  element,
                                                                  stressExtractionItem.ElementNodeDelta,
                                                                  allPoints));

                        returnValue.Add(new UlsElementStressExtractionInfoItem(
                                                                  element.ElementId,
                                                                  requestedElementLabel,
                                                                  requestedExtractionDirection,
                                                                  allPoints[1],
                                                                  element,
                                                                  stressExtractionItem.ElementNodeDelta,
                                                                  allPoints));

                        break;
                    }

                    case CoreDefinitions.ElementLineCode.LowerTangent:
                    {
                        // LowerTangent produces the same pair of items as the tangent and parallel
                        // codes above.
                        List<Point> allPoints = GetGlobalCoordinates(stressExtractionItem.ElementNodeDelta, sortedNodeCoordinatesOnInternalIndex);

                        returnValue.Add(new UlsElementStressExtractionInfoItem(
                                                                  element.ElementId,
                                                                  requestedElementLabel,
                                                                  requestedExtractionDirection,
                                                                  allPoints[0],
                                                                  element,
                                                                  stressExtractionItem.ElementNodeDelta,
                                                                  allPoints));

                        returnValue.Add(new UlsElementStressExtractionInfoItem(
                                                                  element.ElementId,
                                                                  requestedElementLabel,
                                                                  requestedExtractionDirection,
                                                                  allPoints[1],
                                                                  element,
                                                                  stressExtractionItem.ElementNodeDelta,
                                                                  allPoints));

                        break;
                    }

                    // Reached by any code not listed above, including values the enum may gain
                    // later; nothing is added for the element before the throw.
                    default:
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsStressExtractionLines.GetElementStressExtractionItems -- At this point an illegal element line code = " + requestedExtractionDirection.ToString());
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Merges one level's groups into the side's line. The smallest raw key is kept and joined
        /// with any group already stored there. Each later group is stored at the previous group's
        /// corrected key plus the distance between the last points of the two groups, so the level
        /// becomes a chain of point-to-point lengths. A single group is merged or added unchanged.
        /// </summary>
        private static void CorrectLengths(SortedDictionary<Double, List<UlsElementStressExtractionInfoItem>> constructedLine, SortedDictionary<Double, List<UlsElementStressExtractionInfoItem>> localConstructedLine)
        {
            if (localConstructedLine.Count > 1)
            {
                // The keys are copied in ascending order so they can be read by index while
                // constructedLine is changed.
                Double[] localLine = localConstructedLine.Keys.ToArray();

                // The first group may fall on a length already reached by an earlier level, such
                // as a node shared between levels, so its items are appended rather than rejected.
                if(constructedLine.TryGetValue(localLine[0], out List<UlsElementStressExtractionInfoItem>? existingStressLine))
                {
                    existingStressLine.AddRange(localConstructedLine[localLine[0]]);
                }
                else
                {
                    constructedLine[localLine[0]] = localConstructedLine[localLine[0]];
                }

                Double previousKey = localLine[0];

                for (Int32 index = 0; index < localConstructedLine.Count - 1; index++)
                {
                    Double offSet = localLine[index];

                    Double nextOffSet = localLine[index + 1];

                    List<UlsElementStressExtractionInfoItem> localOne = localConstructedLine[offSet];
                    List<UlsElementStressExtractionInfoItem> localTwo = localConstructedLine[nextOffSet];

                    Point last       = localOne.Last().StressLinePoint;  // These are in global coordinate system by now
                    Point secondLast = localTwo.Last().StressLinePoint;

                    // The new key is the current group's corrected key plus the distance between the last
                    // points of this group and the next. For example, with groups at 3.0 and 5.0
                    // whose last points are 1.5 apart, the second group is stored at 4.5.
                    Double previousOnY      = previousKey;
                    Double lengthOffSetFrom = PointAlgorithms.Length(PointAlgorithms.GetVector(last, secondLast, Point.PointType.OffSet));
                    Double key              = previousOnY + lengthOffSetFrom;

                    // Chained groups must land on new keys; a key already present under
                    // constructedLine's comparer throws. For example, two consecutive groups whose
                    // last points coincide produce the same key as the previous group.
                    if(!constructedLine.TryAdd(key, localTwo))
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsStressExtractionLines.CorrectLengths A -- Key already added = " + key.ToString(CultureInfo.InvariantCulture));
                    }

                    // The next group is measured from this corrected key, not from its raw
                    // distance to the level's start point.
                    previousKey = key;
                }
            }
            else if (localConstructedLine.Count == 1)
            {
                 // A single group needs no chaining; its raw key is already its distance along the
                 // line.
                 var keyValue = localConstructedLine.First();

                if (constructedLine.TryGetValue(keyValue.Key, out List<UlsElementStressExtractionInfoItem>? stressLine))
                {
                    stressLine.AddRange(localConstructedLine[keyValue.Key]);
                }
                else
                {
                    constructedLine.Add(keyValue.Key, keyValue.Value);
                }
            }
        }

        /// <summary>
        /// Returns the global coordinates of the nodes referenced by the extraction points.
        /// </summary>
        /// <param name="extractionPoints"></param>
        /// <param name="sortedNodeCoordinatesOnInternalIndex"></param>
        /// <returns></returns>
        private static List<Point> GetGlobalCoordinates(List<Point> extractionPoints, SortedDictionary<Int32, Gcoord> sortedNodeCoordinatesOnInternalIndex)
        {
            // Each entry is replaced by its node's global position, and the entry's own
            // coordinates are ignored; order is kept and the id comes from the Gcoord node number.
            // An id missing from the table throws KeyNotFoundException.
            List<Point> returnValue = [];

            foreach (Point point in extractionPoints)
            {
                Gcoord gcoord = sortedNodeCoordinatesOnInternalIndex[point.Id];

                returnValue.Add(new Point(gcoord.Nodeno, gcoord.Xcoord, gcoord.Ycoord, gcoord.Zcoord));
            }

            return returnValue;
        }

        /// <summary>
        /// Finds the first item data of the info item's element that lists the same line and code
        /// pair, and requires its offset list to match the info item's offsets in count and,
        /// position by position, in Id and Type; coordinates are not compared. Any mismatch throws,
        /// and the message includes the external node id of the cross-section.
        /// </summary>
        public static void NonsenseTestUntilIAmConvinced(CoreDefinitions.ElementLine elementLine,
                                                         CoreDefinitions.ElementLineCode elementCode,
                                                         UlsElementStressExtractionInfoItem elementStressExtractionInfoItem,
                                                         KeyValuePair<ISifIndex, UlsStressExtractionLineData> crossSection,
                                                         SortedDictionary<Int32, Int32> internalExternalNodeMap)
        {
            List<Point> endOfLineNodeDelta = [];

            Boolean pointsFound = false;

            foreach (UlsElementStressExtractionItemData stressExtractionItem in elementStressExtractionInfoItem.ElementStressExtractionData.ElementStressExtractionItemsData)
            {
                // This foreach has no braces, so its body is the if statement below; that break
                // leaves only the inner loop, and pointsFound then ends the outer loop.
                foreach ((CoreDefinitions.ElementLine sourceLine, CoreDefinitions.ElementLineCode sourceCode) in stressExtractionItem.ElementLineAndCode)

                if(sourceLine == elementLine && sourceCode == elementCode)
                {
                    endOfLineNodeDelta.AddRange(stressExtractionItem.ElementNodeDelta);

                    pointsFound = true;

                    break;
                }

                if(pointsFound)
                {
                    break;
                }
            }

            // If no entry lists the pair, endOfLineNodeDelta stays empty, and the check passes
            // only when the info item has no offsets either.
            if (elementStressExtractionInfoItem.ElementNodeDelta.Count == endOfLineNodeDelta.Count)
            {
                for (Int32 index = 0; index < endOfLineNodeDelta.Count; index++)
                {
                    Point pointA = endOfLineNodeDelta[index];
                    Point pointB = elementStressExtractionInfoItem.ElementNodeDelta[index];

                    if (pointA.Id != pointB.Id || pointA.Type != pointB.Type)
                    {
                        throw new SesamCoreUlsCapacityModelException("UlsStressExtractionLines.ConstructStressExtractionLine -- For on-axis node: " + internalExternalNodeMap[crossSection.Key.SecndIndex].ToString() + ", at cross-section identifier: " + crossSection.Key.FirstIndex.ToString() + ". " +
                                                                     "Difference in point id or type -- " +
                                                                     "pointA.Id = " + pointA.Id.ToString() + ", pointB.Id = " + pointB.Id.ToString() + ", " +
                                                                     "pointA.Type = " + pointA.Type.ToString() + ", pointB.Type = " + pointB.Type.ToString() + ", " +
                                                                     "which is illegal -- aborts.");
                    }
                }
            }
            else
            {
                throw new SesamCoreUlsCapacityModelException("UlsStressExtractionLines.ConstructStressExtractionLine -- For on-axis node: " + internalExternalNodeMap[crossSection.Key.SecndIndex].ToString() + ", at cross-section identifier: " + crossSection.Key.FirstIndex.ToString() + ". " +
                                                             "Difference in container count -- " +
                                                             "endOfLineNodeDelta.Count = " + endOfLineNodeDelta.Count.ToString() + ", point.EndOfNodeDelta.Count = " + elementStressExtractionInfoItem.ElementNodeDelta.Count.ToString() + ", " +
                                                             "which is illegal -- aborts.");
            }
        }
    }
}
