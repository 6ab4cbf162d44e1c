/*
 * Splits the stress extraction points of cross-section lines into segments between neighbouring
 * stress levels, and gives each element that crosses a segment one segment code. Compute first
 * calls InitializeCrossSectionSegments, which walks groups, module references and axis sides. For
 * each axis side, ComputeListOfSegmentEntries pairs neighbouring stress levels, and
 * AddSingletonsToLastIndex then folds elements that first appear at the last level into the final
 * segment. Three scratch containers (element counts, connection points per element, and a set of
 * marked element ids) are passed down and reused, so the order in which they are cleared matters.
 * Compute then reshapes the result and enforces one code per (begin, end, element) key, raising
 * SesamCoreUlsCapacityModelException on any inconsistency.
 */
#nullable enable

using System.Collections.Generic;
using System.Linq;
using CoreDefinitions = MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.Core;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Stateless static class whose one public method is Compute. Compute returns, per external
    /// group id and per (module first index, module second index, axis side) key, a sorted map from
    /// (segment begin, segment end, internal element id) to that element's classified segment.
    /// </summary>
    public static class UlsCrossSectionSegments
    {

        #region Computation of cross-section segment definitions


        // Variable: crossSectionSegments
        public static Dictionary<int, // 1. externalObbeBexGroupId
                                 Dictionary<ISifIndex,  // 2. (module FirstIndex, module SecndIndex, axisSide)
                                            SortedDictionary<ISifIndex, // 3. (segment begin, segment end, elementInternalElementId)
                                                             List<UlsSegmentElement>>>> 
            Compute(Dictionary<int, // 1. externalObbeBexGroupId
                               Dictionary<ISifIndex, // 2. i anel, module number and x2 elementId
                                          Dictionary<UlsThisModelEnums.UlsAxisSide, 
                                                     SortedDictionary<int, // 3. ki = primary stress level key = 0, 1, 2, ...
                                                                      UlsStressExtractionConnectionPoint>>>> stressExtractionLines,
                    SortedDictionary<int, int> internalExternalElementMap)
        {

            // First initialisation pass
            Dictionary<int, // 1. externalObbeBexGroupId
                       
                       Dictionary<ISifIndex,
                                           
                                  Dictionary<UlsThisModelEnums.UlsAxisSide, 
                                             Dictionary<ISifIndex, // Element
                                                        SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment, 
                                                                         Dictionary<int, // 5. elementInternalElementId
                                                                                    List<UlsElementAtPoint>>>>>>>
                resultInit = InitializeCrossSectionSegments(stressExtractionLines, internalExternalElementMap); // Needs to be computed before the second pass

            // Second compute pass
            Dictionary<int, 
                       Dictionary<ISifIndex, 
                                  SortedDictionary<ISifIndex, 
                                                   List<UlsSegmentElement>>>> 
                result = new();

            // Second pass: this loop only reshapes and validates resultInit and assigns no new
            // codes. A new segment kind must therefore be produced in ComputeSegmentCodes or
            // ComputeSegmentCodesForStressPointPairs before it can appear in the output.
            foreach ((int externalObbeBexGroupId, 
                      Dictionary<ISifIndex, 
                                 Dictionary<UlsThisModelEnums.UlsAxisSide,
                                            Dictionary<ISifIndex, 
                                                       SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment, 
                                                                        Dictionary<int,
                                                                                   List<UlsElementAtPoint>>>>>> resultEachObbeBexGroupId) 
                in resultInit)
            {

                // resultEachModule merges two levels of resultInit, module reference and axis
                // side, into one dictionary level keyed by a combined three-part index.
                Dictionary<ISifIndex,  
                           SortedDictionary<ISifIndex, 
                                            List<UlsSegmentElement>>> 
                    resultEachModule = new();

                // 2 levels of indices: The first refers to the moduleId, the second one to the axis side
                foreach ((ISifIndex jModuleReference,
                           Dictionary<UlsThisModelEnums.UlsAxisSide, 
                                      Dictionary<ISifIndex, 
                                                 SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment, 
                                                                  Dictionary<int,
                                                                             List<UlsElementAtPoint>>>>> jModuleAxisSide)
                    in resultEachObbeBexGroupId)
                {
                    // Per axis side of one module reference. The key below keeps FirstIndex and
                    // SecndIndex of jModuleReference and puts the numeric value of kAxisSide in
                    // the third position. Two module references with equal first and second
                    // indices on the same axis side therefore map to the same key, and the TryAdd
                    // further down rejects the second one with an exception.
                    foreach ((UlsThisModelEnums.UlsAxisSide kAxisSide,
                               Dictionary<ISifIndex, 
                                          SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment, 
                                                           Dictionary<int,
                                                                      List<UlsElementAtPoint>>>> segments) 
                        in jModuleAxisSide)
                    {
                        // Key = (jModuleReference.FirstIndex, jModuleReference.SecndIndex, kAxisSide)
                        ISifIndex kSegmentToAppend = SifIndexFactory.Create(jModuleReference.FirstIndex, jModuleReference.SecndIndex, 
                                                                            (int)kAxisSide);

                        // Collects, per (begin, end, element id) key, the points of that element
                        // across all segment codes of the segment. It is created anew for each
                        // axis side, so entries of one side cannot mix with those of another.
                        SortedDictionary<ISifIndex, List<UlsElementAtPoint>> mergedResults = new();
                        // Runs in parallel with mergedResults: one code is appended for every code
                        // under which the element was found. Its Count therefore tells how many
                        // different codes claim the same element in the same segment.
                        SortedDictionary<ISifIndex, List<UlsThisModelEnums.UlsElementStressExtractionSegment>> codesOfSingletonElement = new();

                        // Assigned after the scan below. A fresh instance per axis side is needed
                        // because the instance itself, not a copy, is stored in resultEachModule.
                        SortedDictionary<ISifIndex, List<UlsSegmentElement>> resultSingletonsOfThisObbeBexGroupId;

                        // .. loop over the set {UlsElementStressExtractionSegment.ConnectedToOneNode, 
                        //                       UlsElementStressExtractionSegment.ConnectedBetweenTwoNodes, 
                        //                       UlsElementStressExtractionSegment.NodeToNodeDiagonalLine, 
                        //                       UlsElementStressExtractionSegment.DissectedLineToDissectedLine, 
                        //                       UlsElementStressExtractionSegment.DissectedLineToNode, 
                        //                       UlsElementStressExtractionSegment.NodeToDissectedLine, 
                        //                       UlsElementStressExtractionSegment.OuterBoundaryLine}
                        foreach (KeyValuePair<ISifIndex,
                                              SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment, 
                                                               Dictionary<int, List<UlsElementAtPoint>>>> segmentsAll
                            in segments)
                        {
                            // Walks the codes of one segment. Within one code the element ids are
                            // dictionary keys, so an element can contribute at most once per code
                            // and at most once per code to codesOfSingletonElement.
                            foreach (KeyValuePair<UlsThisModelEnums.UlsElementStressExtractionSegment, 
                                                  Dictionary<int, List<UlsElementAtPoint>>> segmentsOfCode 
                                in segmentsAll.Value)
                            {
                                // The element key combines the segment's begin and end stress
                                // level keys with the element id. For example, segment (3, 4) and
                                // element 17 give the key (3, 4, 17), which sorts with the other
                                // keys in the SortedDictionary.
                                foreach ((int kElementId, List<UlsElementAtPoint> elementListOfThisElementId) 
                                    in segmentsOfCode.Value)
                                {
                                    // In the form of (segment begin, segment end, kElementId)
                                    ISifIndex elementCode = SifIndexFactory.Create(
                                        segmentsAll.Key.FirstIndex, segmentsAll.Key.SecndIndex, kElementId);

                                    // Add the respective element index to the result
                                    if (!mergedResults.TryGetValue(elementCode, out List<UlsElementAtPoint>? resultOfElements))
                                    {
                                        // Construct if element is not found
                                        resultOfElements = new List<UlsElementAtPoint>();
                                        // The new list is stored in mergedResults before it is
                                        // filled, so the AddRange further down writes into the
                                        // stored instance.
                                        mergedResults.Add(elementCode, resultOfElements);
                                    }

                                    // Collect the codes of the element
                                    if (!codesOfSingletonElement.TryGetValue(elementCode, out List<UlsThisModelEnums.UlsElementStressExtractionSegment>? codesOfModules))
                                    {
                                        // Created together with the mergedResults entry, so both
                                        // dictionaries end up with exactly the same set of keys,
                                        // which the lookup in the next loop depends on.
                                        codesOfModules = new List<UlsThisModelEnums.UlsElementStressExtractionSegment>();
                                        codesOfSingletonElement.Add(elementCode, codesOfModules);
                                    }

                                    // Points are appended in the sorted order of the codes. For an
                                    // element with a single code, this is just the one point or
                                    // the begin-end pair stored by the classification step.
                                    resultOfElements.AddRange(elementListOfThisElementId);
                                    // Example: element 17 found under both ConnectedToOneNode and
                                    // DissectedLineToNode in segment (3, 4) ends with two codes
                                    // here, and the count check below then throws.
                                    codesOfModules.Add(segmentsOfCode.Key);
                                }
                            }
                        }

                        // Merged code of singletons
                        resultSingletonsOfThisObbeBexGroupId = new();

                        // Turns the merged point lists into UlsSegmentElement entries, visiting
                        // the (begin, end, element) keys in sorted order.
                        foreach (KeyValuePair<ISifIndex, List<UlsElementAtPoint>> mergedResultsForElement in mergedResults)
                        {
                            ISifIndex ijkIndex; // (segment begin, segment end, kElementId)
                            List<UlsElementAtPoint> eachError; // All list entries for the segment of stress points in the ki-range
                            mergedResultsForElement.Deconstruct(out ijkIndex, out eachError);

                            // This lookup cannot miss, because both dictionaries received the same
                            // keys in the same loop above.
                            List<UlsThisModelEnums.UlsElementStressExtractionSegment> codes = codesOfSingletonElement[ijkIndex];

                            // Exactly one code is required. Zero codes cannot occur, since a key
                            // is created together with its first code, so the else branch handles
                            // two or more codes.
                            if (codes.Count == 1)
                            {
                                /* Assume that there are exactly one code (singleton) */

                                if (!resultSingletonsOfThisObbeBexGroupId.TryGetValue(ijkIndex, 
                                                                                  out List<UlsSegmentElement>? resultSingletonsForElementId))
                                {
                                    // Construct if element is not found
                                    resultSingletonsForElementId = new List<UlsSegmentElement>();
                                    // ijkIndex comes from the keys of mergedResults, which are
                                    // unique, and this dictionary is new for the axis side. The
                                    // list created here therefore receives exactly one
                                    // UlsSegmentElement.
                                    resultSingletonsOfThisObbeBexGroupId.Add(ijkIndex, resultSingletonsForElementId);
                                }

                                // codes.First() is the single code. The point list passed on is
                                // the same list instance held in mergedResults.
                                resultSingletonsForElementId.Add(new UlsSegmentElement(codes.First(), eachError));
                            }
                            else
                            {
                                // The message reports how many codes were found for the element.
                                // Once this is thrown, no partial result leaves Compute.
                                throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeResultPoints -- Pathological case, wrong number of "
                                    + "entries in container = " + codes.Count.ToString(CultureInfo.InvariantCulture));
                            }
                        }

                        // TryAdd returns false when the combined key already exists, i.e. when two
                        // module references share first and second index for the same axis side.
                        if (!resultEachModule.TryAdd(kSegmentToAppend, resultSingletonsOfThisObbeBexGroupId))
                        {
                            // Prints the three parts of the clashing key with invariant culture
                            // formatting.
                            throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeResultPoints -- Pathological case, index already "
                                + $"loaded to container = ({kSegmentToAppend.FirstIndex.ToString(CultureInfo.InvariantCulture)}, "
                                + $"{kSegmentToAppend.SecndIndex.ToString(CultureInfo.InvariantCulture)}, "
                                + $"{kSegmentToAppend.ThirdIndex.ToString(CultureInfo.InvariantCulture)})");
                        }
                    }

                }

                // Store group result
                result.Add(externalObbeBexGroupId, resultEachModule);
            }

            // The result has one entry per group in stressExtractionLines. A group with no module
            // references still yields an entry holding an empty dictionary.
            return result;

        }


        // Variable: crossSectionSegments
        private static Dictionary<int, // 1. externalObbeBexGroupId
                                 Dictionary<ISifIndex,  // 2. i anel
                                            Dictionary<UlsThisModelEnums.UlsAxisSide, // 3. axisSide
                                                       Dictionary<ISifIndex, SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment,  // 4. code = (segment, 0)
                                                                                              Dictionary<int, // 5. elementInternalElementId
                                                                                                         List<UlsElementAtPoint>>>>>>> 
            InitializeCrossSectionSegments(Dictionary<int, // 1. externalObbeBexGroupId
                                                       Dictionary<ISifIndex, // 2. i anel, module number and x2 elementId
                                                                  Dictionary<UlsThisModelEnums.UlsAxisSide, 
                                                                             SortedDictionary<int, // 3. ki = primary stress level key = 0, 1, 2, ...
                                                                                              UlsStressExtractionConnectionPoint>>>> stressExtractionLines,
                                            SortedDictionary<int, int> internalExternalElementMap)
        {

            // Variable: lineAxisElements
            Dictionary<int, // 1. externalObbeBexGroupId
                       Dictionary<ISifIndex,  // 2. i anel, module number and x2 elementId
                                  Dictionary<UlsThisModelEnums.UlsAxisSide, // 3. axisSide
                                             Dictionary<ISifIndex, SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment, // 4. code = (segment, 0)
                                                                                    Dictionary<int, // 5. elementInternalElementId
                                                                                               List<UlsElementAtPoint>>>>>>> 
                lineAxisElements = new();

            // First pass. For each group and module reference it replaces the per-axis-side
            // sequences of stress points with maps of segments to codes and elements. A module
            // reference whose axis-side dictionary is empty gets an empty entry rather than an
            // error.
            foreach ((int jExternalObbeBexGroupId, 
                       Dictionary<ISifIndex,  
                                  Dictionary<UlsThisModelEnums.UlsAxisSide, 
                                             SortedDictionary<int, // 3. ki = primary stress level key = 0, 1, 2, ...
                                                              UlsStressExtractionConnectionPoint>>> resultOfSingleObbeBexGroup) in stressExtractionLines)
            {
                // Same shape as resultOfSingleObbeBexGroup, with the point sequences of each axis
                // side replaced by segment maps.
                Dictionary<ISifIndex, Dictionary<UlsThisModelEnums.UlsAxisSide,
                                                 Dictionary<ISifIndex, 
                                                            SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment, 
                                                                             Dictionary<int, // 5. elementInternalElementId
                                                                                        List<UlsElementAtPoint>>>>>> resultOfSingleObbeBexGroupAdjusted =
                    new ();

                // Per module reference. The scratch containers below are created here, so they are
                // shared across the axis sides of this module but not between modules.
                foreach ((ISifIndex jModuleReference, Dictionary<UlsThisModelEnums.UlsAxisSide, 
                                                                 SortedDictionary<int, // 3. ki = primary stress level key = 0, 1, 2, ...
                                UlsStressExtractionConnectionPoint>> points) 
                    in resultOfSingleObbeBexGroup)
                {

                    // elementCount maps element id to how many of the current segment's two levels
                    // the element was found at (1 or 2). The helpers clear it, together with
                    // elementConnectionPoints, before each use.
                    SortedDictionary<int, int> elementCount = new(); // Key = elementId, second count number
                    // Each list holds the element's point at the segment begin and, if present,
                    // its point at the segment end, in that order.
                    // ComputeSegmentCodesForStressPointPairs relies on this order to tell
                    // direction.
                    SortedDictionary<int, List<UlsElementAtPoint> > elementConnectionPoints = // Key = elementId, Value = connection point pair (hence .Count <= 2)
                            new SortedDictionary<int, List<UlsElementAtPoint>>();
                    // Holds the ids already placed in a segment of the current axis side. Such ids
                    // are ignored at later stress levels, so one element lands in at most one
                    // segment per axis side.
                    SortedSet<int> elementMarker = new(); 

                    // Variable: lineAxisElements
                    Dictionary<UlsThisModelEnums.UlsAxisSide,
                               Dictionary<ISifIndex, SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment, // 3. code = (segment, 0)
                                                                      Dictionary<int, // 4. elementInternalElementId
                                                                                 List<UlsElementAtPoint>>>>> 
                        jModuleSegementsAxisSide = new();

                    foreach ((UlsThisModelEnums.UlsAxisSide jAxisSide, SortedDictionary<int, // 3. ki = primary stress level key = 0, 1, 2, ...
                                                                 UlsStressExtractionConnectionPoint> axisSidePoints) 
                        in points)
                    {
                        // An axis side without any stress points is treated as a processing
                        // failure instead of being skipped.
                        if (axisSidePoints.Count > 0)
                        {

                            // Clearing the marker per axis side lets the same element id be placed
                            // again on the other side of the axis.
                            elementMarker.Clear();
                            // Keys and values come out in the same sorted order. The helpers index
                            // stressPointData by a key value, not by position, so the keys must
                            // run 0, 1, 2, ... without gaps. For example, keys {0, 1, 2} address
                            // positions 0, 1 and 2, whereas a key 5 in a three-entry map would
                            // point past the array.
                            int[] stressPointKeys = axisSidePoints.Keys.ToArray();
                            UlsStressExtractionConnectionPoint[] stressPointData = axisSidePoints.Values.ToArray();

                            // jModuleSegementsAxisSide is new per module and its source is itself
                            // keyed by axis side, so Add receives distinct keys here.
                            jModuleSegementsAxisSide.Add(jAxisSide, 
                                                        ComputeListOfAxisSideSegments(stressPointKeys, stressPointData, 
                                                                                      elementCount, elementConnectionPoints, 
                                                                                      elementMarker, internalExternalElementMap));
                        }
                        else
                        {
                            // Reports the point count of the empty axis side; the module is not
                            // stored once this is thrown.
                            throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ConstructCrossSectionSegments -- Pathological case, number "
                                + "of segment entries = " + axisSidePoints.Count.ToString(CultureInfo.InvariantCulture));
                        }
                    }

                    // Stores the axis-side map of this module; the next module reference gets its
                    // own new map.
                    resultOfSingleObbeBexGroupAdjusted.Add(jModuleReference, jModuleSegementsAxisSide);

                }

                // The group's map is stored after all of its module references are processed.
                lineAxisElements.Add(jExternalObbeBexGroupId, resultOfSingleObbeBexGroupAdjusted);

            }
            return lineAxisElements;
        }


        // Here, the axis side is constant.
        private static 
            Dictionary<ISifIndex, SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment,  // 4. code = (segment, 0)                            
                                                  Dictionary<int, // 5. elementInternalElementId
                                                             List<UlsElementAtPoint>>>> 
                ComputeListOfAxisSideSegments(
                                              int[] stressPointKeys, UlsStressExtractionConnectionPoint[] stressPointData, 
                                              SortedDictionary<int, int> elementCount, 
                                              SortedDictionary<int, // key = elementId
                                                               List<UlsElementAtPoint>> elementConnectionPoints, // Value = connection point pair (hence .Count <= 2)
                                              SortedSet<int> elementMarker, // key = elementId
                                              SortedDictionary<int, int> internalExternalElementMap)
        {

            // Variable: lineAxisElements
            Dictionary<ISifIndex, // Key = (stressPointKeys[j], stressPointKeys[j + 1])
                       SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment, // 4. code = (segment, 0)                            
                                        Dictionary<int, // 5. elementInternalElementId
                                                   List<UlsElementAtPoint>>>> segmentEntries;

            // The order of the two calls is required. ComputeListOfSegmentEntries fills
            // elementMarker with every element it places in a segment, and
            // AddSingletonsToLastIndex uses that marker to pick out the last-level elements no
            // segment has taken.
            segmentEntries = ComputeListOfSegmentEntries(stressPointKeys, stressPointData, 
                                                        elementCount, elementConnectionPoints, elementMarker, 
                                                        internalExternalElementMap);


            // Writes into the last entry of segmentEntries and returns nothing; the scratch
            // containers keep whatever state it leaves behind.
            AddSingletonsToLastIndex(segmentEntries, stressPointKeys, stressPointData, 
                                    elementCount, elementConnectionPoints, elementMarker, 
                                    internalExternalElementMap); // Mutates segmentEntries 

            return segmentEntries;

        }


        /// <summary>
        /// Builds one entry per pair of neighbouring stress levels, keyed by (key j, key j + 1). At
        /// the begin level an element is counted if not yet marked. At the end level it is counted
        /// only when it already began in this segment, so an element first seen at an end level is
        /// left for the next segment. Example with levels 0, 1, 2: A at 0 and 1 gets count 2 in (0,
        /// 1); B at 1 and 2 is skipped in (0, 1) and gets count 2 in (1, 2); C at 1 alone gets
        /// count 1 in (1, 2).
        /// </summary>
        private static Dictionary<ISifIndex, // Key = (stressPointKeys[j], stressPointKeys[j + 1])
                                  SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment, // 4. code = (segment, 0)                            
                                                  Dictionary<int, // 5. elementInternalElementId
                                                             List<UlsElementAtPoint>>>> 
            ComputeListOfSegmentEntries(int[] stressPointKeys, 
                                        UlsStressExtractionConnectionPoint[] stressPointData, 
                                        SortedDictionary<int, int> elementCount, // Key = elementId
                                        SortedDictionary<int, List<UlsElementAtPoint>> elementConnectionPoints,  
                                        SortedSet<int> elementMarker, 
                                        SortedDictionary<int, int> internalExternalElementMap)
        {

            Dictionary<ISifIndex,
                       SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment, // 4. code = (segment, 0)                            
                                        Dictionary<int, // 5. elementInternalElementId
                                                   List<UlsElementAtPoint>>>> 
                segmentEntries = new();

            // With two or more levels the loop yields Length − 1 segments, for example four levels
            // give three entries.
            if (stressPointKeys.Length > 1)
            {

                // One entry is special -- lacks closing code and segments
                for (int j = 0; j < stressPointKeys.Length - 1; j++)
                {
                    // Both containers are emptied per segment so that counts and points of the
                    // previous segment do not carry over. elementMarker is kept on purpose, since
                    // it carries the placement across segments.
                    elementCount.Clear();
                    elementConnectionPoints.Clear();
                    // Begin must run before end: ContributionsSegmentEnd only raises counts that
                    // ContributionsSegmentBegin created for this segment.
                    ContributionsSegmentBegin(stressPointData[stressPointKeys[j]], 
                                              elementCount, elementConnectionPoints, 
                                              elementMarker, 
                                              internalExternalElementMap);
                    // The end level is the next key in sorted order. Like the begin level, it is
                    // read from stressPointData by key value.
                    ContributionsSegmentEnd(stressPointData[stressPointKeys[j + 1]], 
                                          elementCount, elementConnectionPoints, 
                                          elementMarker, 
                                                     internalExternalElementMap);

                    // Mark all elements detected thus far. This will reduce the extent of closing codes to be processed.
                    foreach ((int elementId, int _) in elementCount)
                    {
                        // Marking happens after both contributions, so every element counted in
                        // this segment, whether or not it reached the end level, is excluded from
                        // the begin of the next one. An element present at levels 0, 1 and 2 is
                        // placed in (0, 1), and its point at level 2 is not used.
                        elementMarker.Add(elementId);
                    }

                    // Variable: segmentEntries
                    segmentEntries.Add(SifIndexFactory.Create(stressPointKeys[j], stressPointKeys[j + 1]),
                                       ComputeSegmentEntries(elementCount, elementConnectionPoints, internalExternalElementMap));
                }
            }
            else if (stressPointKeys.Length == 1)
            {
                // Single-level case: there is no end level, so every unmarked element gets count 1
                // and the entry is keyed (key 0, key 0).
                elementCount.Clear();
                elementConnectionPoints.Clear();
                ContributionsSegmentBegin(stressPointData[stressPointKeys[0]], 
                                        elementCount, elementConnectionPoints, 
                                        elementMarker, 
                                        internalExternalElementMap);

                // Mark all elements detected thus far. This will reduce the extent of closing codes to be processed.
                foreach ((int elementId, int _) in elementCount)
                {
                    // Every element at the single level is marked here. AddSingletonsToLastIndex
                    // then finds an empty count and never forms its key from position Length − 2,
                    // which does not exist for one level.
                    elementMarker.Add(elementId);
                }

                // Variable: segmentEntries
                segmentEntries.Add(SifIndexFactory.Create(stressPointKeys[0], stressPointKeys[0]),
                                   ComputeSegmentEntries(elementCount, elementConnectionPoints, internalExternalElementMap));
            }

            // An empty key array falls through both branches and returns an empty dictionary; the
            // caller throws before that case is reached.
            return segmentEntries;


        }

        /// <summary>
        /// Collects the elements at the last stress level that no segment has taken, which are
        /// those first appearing there, and classifies them as one-point elements. It then merges
        /// them into the entry of the final segment (key n − 2, key n − 1). Example with levels 0,
        /// 1, 2: element D found only at level 2 is ignored as an end contribution in (1, 2) and is
        /// added here to (1, 2) under ConnectedToOneNode or ConnectedBetweenTwoNodes, according to
        /// its line code.
        /// </summary>
        private static void AddSingletonsToLastIndex(Dictionary<ISifIndex,
                                             SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment, // 4. code = (segment, 0)                            
                                                              Dictionary<int, // 5. elementInternalElementId
                                                                         List<UlsElementAtPoint>>>> listOfSegmentEntries,
                int[] stressPointKeys, // ascending order
                UlsStressExtractionConnectionPoint[] stressPointData,


                // Intermediate variables kept outside for performance
                SortedDictionary<int, int> elementCount, // Key = elementId
                SortedDictionary<int, List<UlsElementAtPoint>> elementConnectionPoints,
                SortedSet<int> elementMarker,
                SortedDictionary<int, int> internalExternalElementMap)
        {

            // The containers still hold the counts of the final segment, so they must be cleared
            // before the last level is scanned again.
            elementCount.Clear();
            elementConnectionPoints.Clear();

            int iStressPointKeysLength = stressPointKeys.Length;
            // Needs at least one key; the caller throws on axis sides without points, so the array
            // is not empty here.
            int lastStressPointKeys = stressPointKeys[iStressPointKeysLength - 1];

            // Only unmarked elements of the last level are counted, each with count 1, because no
            // end contribution follows.
            ContributionsSegmentBegin(stressPointData[lastStressPointKeys], elementCount, 
                                      elementConnectionPoints, elementMarker, internalExternalElementMap);

            // Nothing is merged when every element of the last level was already placed. This is
            // also the path taken with a single level, so the previous key is only looked up when
            // at least two levels exist.
            if (elementCount.Count > 0)
            {

                // Compute codes
                SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment,  // 4. code = (segment, 0)
                                 Dictionary<int, // 5. elementInternalElementId
                                            List<UlsElementAtPoint>>> 
                    segmentCodes = new();

                // Codes go into a fresh dictionary first, so they can be merged code by code into
                // the existing final entry instead of replacing it.
                ComputeSegmentCodes(elementCount, elementConnectionPoints, segmentCodes, internalExternalElementMap);

                // Add all connections at the last connection point as singleton 
                // Write a singleton element length to a key in the form (stressPointKeys[maxIndex - 1], stressPointKeys[maxIndex]))
                if (listOfSegmentEntries.TryGetValue(
                    SifIndexFactory.Create(stressPointKeys[iStressPointKeysLength - 2], lastStressPointKeys),
                    out SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment,  // 4. code = (segment, 0)
                                         Dictionary<int, // 5. elementInternalElementId
                                                    List<UlsElementAtPoint>>>? segmentEntriesLast))
                {
                    // Merge singletons into the last stress level
                    foreach ((UlsThisModelEnums.UlsElementStressExtractionSegment code, 
                               Dictionary<int, // 5. elementInternalElementId
                                          List<UlsElementAtPoint>>
                                                 segmentEntriesThisCode) in segmentCodes) {

                        // Codes
                        if (!segmentEntriesLast.TryGetValue(code,
                            out Dictionary<int, // 5. elementInternalElementId
                                           List<UlsElementAtPoint>>? segmentEntriesCode))
                        {
                            // Add missing code, else merge the elements below
                            segmentEntriesCode = new Dictionary<int, 
                                                               List<UlsElementAtPoint>>();
                            // The new code dictionary is registered in the final entry before
                            // elements are added to it.
                            segmentEntriesLast.Add(code, segmentEntriesCode);
                        }

                        // Elements
                        foreach ((int internalElementId, List<UlsElementAtPoint> elementEntriesThisCodeElement) in segmentEntriesThisCode)
                        {

                            // The final entry so far holds elements marked while segmenting, while
                            // the ones added here are unmarked. A clash under the same code
                            // therefore means the scratch state is inconsistent, and it is
                            // reported with the external element id.
                            if (segmentEntriesCode.ContainsKey(internalElementId))
                            {
                                // Pathological processing failure
                                throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.AddSingletonsToLastIndex -- "
                                    + "The element is already added, ElementId = " + internalExternalElementMap[internalElementId].ToString(
                                        CultureInfo.InvariantCulture));
                            }

                            // Merge elements into existing dictionary
                            segmentEntriesCode.Add(internalElementId, elementEntriesThisCodeElement);
                        }
                    }
                }
                else
                {
                    // Thrown when no entry is keyed by the last two stress level keys, so the
                    // singletons have no segment to join.
                    throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.AddSingletonsToLastIndex "
                        + "-- Pathological case, the last segment is undefined.");
                }
            }
        }


        #endregion

        #region First elementwise segment scan -- scanning contiguous intervals   


        // Mutates elementCount and elementConnectionPoints
        private static void ContributionsSegmentBegin(UlsStressExtractionConnectionPoint stressPointSegmentBegin, 
                                                      SortedDictionary<int, int> elementCount, // Key = elementId
                                                      SortedDictionary<int, List<UlsElementAtPoint>> elementConnectionPoints, 
                                                      SortedSet<int> elementMarker, 
                                                      SortedDictionary<int, int> internalExternalElementMap)
        {
            // Loop the outer level sets to determine the contributions at begin of the stress level segment
            foreach (UlsElementAtPoint stressExtractionPointElement0 in stressPointSegmentBegin.ElementsAtPoint)
            {
                // Some elements have been removed
                int elementId = stressExtractionPointElement0.ElementId;

                // A marked element already belongs to an earlier segment of this axis side and is
                // skipped.
                if (!elementMarker.Contains(elementId))
                {
                    // The caller clears elementCount before every begin call, so TryAdd fails only
                    // when the same element id occurs twice at this one point.
                    if (!elementCount.TryAdd(elementId, 1))
                    {
                        // The error names the external element id looked up in
                        // internalExternalElementMap, which assumes the internal id is a key of
                        // that map.
                        throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ContributionsSegmentBegin -- Element appears more "
                            + "than once in a stress point, elementId = " 
                            + internalExternalElementMap[elementId].ToString(CultureInfo.InvariantCulture));
                    }

                    // The indexer replaces any stale list. The new list starts with the begin
                    // point, so an end point appended later lands at index 1.
                    elementConnectionPoints[elementId] = new List<UlsElementAtPoint> { stressExtractionPointElement0 };
                }
            }

        }


        // Mutates elementCount and elementConnectionPoints
        private static void ContributionsSegmentEnd(UlsStressExtractionConnectionPoint stressPointSegmentEnd, 
                                                    SortedDictionary<int, int> elementCount, // Key = elementId
                                                    SortedDictionary<int, List<UlsElementAtPoint>> elementConnectionPoints, 
                                                    SortedSet<int> elementMarker, 
                                                    SortedDictionary<int, int> internalExternalElementMap)
        {
            // Loop the outer level sets to determine the contributions at end of the stress level segment
            foreach (UlsElementAtPoint stressExtractionPointElement0 in stressPointSegmentEnd.ElementsAtPoint)
            {
                // Some elements may have been removed
                int elementId = stressExtractionPointElement0.ElementId;

                // Marked elements belong to an earlier segment and are ignored at the end level as
                // well.
                if (!elementMarker.Contains(elementId))
                {
                    // Duplicate key is rejected by ContributionsSegmentBegin(...)
                    if (elementCount.ContainsKey(elementId))
                    {
                        // Only elements that began in this segment are counted. Others present at
                        // the end level stay uncounted here and are handled by the next segment or
                        // by AddSingletonsToLastIndex.
                        elementCount[elementId]++;

                        // A count above 2 means the element occurs more than once at the end
                        // point: begin gives 1, the first end entry 2, a second end entry 3.
                        if (elementCount[elementId] > 2)
                        {
                            throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ContributionsSegmentEnd -- "
                                + "Element appears more than twice in a stress point segment, elementId = " 
                                + internalExternalElementMap[elementId].ToString(CultureInfo.InvariantCulture));
                        }

                        // Add element
                        if (elementConnectionPoints.TryGetValue(elementId, out List<UlsElementAtPoint>? elementConnectionPoint))
                        {
                            // The end point becomes the second list entry, keeping the begin-end
                            // order that the pair classification reads.
                            elementConnectionPoint.Add(stressExtractionPointElement0);
                        }
                        else
                        {
                            // Pathological processing failure
                            throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ContributionsSegmentEnd -- Element "
                                + "list not found, elementId = " + internalExternalElementMap[elementId].ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

        }

        // No repeated loop over the elements, but centralize the construction of the Dictionary
        private static SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment,  // 4. code = (segment, 0)
                                        Dictionary<int, // 5. elementInternalElementId
                                                   List<UlsElementAtPoint>>> 
            ComputeSegmentEntries(SortedDictionary<int, int> elementCount, // Key = elementId
                                  SortedDictionary<int, List<UlsElementAtPoint>> elementConnectionPoints, 
                                  SortedDictionary<int, int> internalExternalElementMap)
        {

            // A fresh dictionary per segment, so codes of one segment never mix with those of
            // another; ComputeSegmentCodes fills it in place.
            SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment,  // 4. code = (segment, 0)
                             Dictionary<int, // 5. elementInternalElementId
                                        List<UlsElementAtPoint>>> 
                segmentEntries = new();
            ComputeSegmentCodes(elementCount, elementConnectionPoints, segmentEntries, internalExternalElementMap);

            return segmentEntries;

        }


        /// <summary>
        /// Classifies each counted element by how many of the segment's two levels it touches: with
        /// count 1 the line code of its one point decides, with count 2 the ordered pair is passed
        /// on. Other counts do not arise, since a count starts at 1 and ContributionsSegmentEnd
        /// throws above 2.
        /// </summary>
        private static void ComputeSegmentCodes(SortedDictionary<int, int> elementCount, // Key = elementId
                                                SortedDictionary<int, List<UlsElementAtPoint>> elementConnectionPoints, 
                                                SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment, // 4. code = (segment, 0)                                             
                                                                 Dictionary<int, // 5. elementInternalElementId
                                                                            List<UlsElementAtPoint>>> segmentEntries, 
                                                SortedDictionary<int, int> internalExternalElementMap)
        {
            // Find closing segments, first loop over the set of elements
            foreach ((int internalElementId, int elementCountThisElementId) in elementCount)
            {
                // One-point elements: the element occurs at the begin level only, so its code
                // comes from that single point.
                if (elementCountThisElementId == 1)
                {
                    // Compute segment entries for inner segment involving elements connected to one node
                    UlsElementAtPoint stressPointElement = elementConnectionPoints[internalElementId][0];

                    // These line codes mark an element attached at a single node.
                    if (stressPointElement.ElementLineCode is
                        CoreDefinitions.ElementLineCode.ConnectedToLowerNode or CoreDefinitions.ElementLineCode.IJ or
                        CoreDefinitions.ElementLineCode.ConnectedToUpperNode or CoreDefinitions.ElementLineCode.JI)
                    {
                        // The code dictionary is created lazily, so a code with no elements never
                        // becomes a key, and Compute only sees codes holding at least one element.
                        if (!segmentEntries.TryGetValue(UlsThisModelEnums.UlsElementStressExtractionSegment.ConnectedToOneNode,
                                                        out Dictionary<int, // 5. elementInternalElementId
                                                                       List<UlsElementAtPoint>>? codesOfElements))
                        {
                            codesOfElements = new Dictionary<int, List<UlsElementAtPoint>>();
                            segmentEntries.Add(UlsThisModelEnums.UlsElementStressExtractionSegment.ConnectedToOneNode, codesOfElements);
                        }

                        // The check uses the dictionary key while the Add uses
                        // stressPointElement.ElementId. Both are equal, because
                        // elementConnectionPoints is keyed by ElementId in the contribution
                        // methods.
                        if (!codesOfElements.ContainsKey(internalElementId))
                        {
                            // A one-point element is stored with a list of exactly one point.
                            codesOfElements.Add(stressPointElement.ElementId, new List<UlsElementAtPoint> { stressPointElement });
                        }
                        else
                        {
                            // The error reports the external id of an element already present
                            // under ConnectedToOneNode in this segment.
                            throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodes -- Element is already added "
                                    + "to segment = " + internalExternalElementMap[stressPointElement.ElementId].ToString(CultureInfo.InvariantCulture));
                        }
                    }
                    else if (stressPointElement.ElementLineCode is 
                        CoreDefinitions.ElementLineCode.I25P75 or 
                        CoreDefinitions.ElementLineCode.J25P75)
                    {
                        // Compute segment entries for the edge element; connected beam to both nodes in segment
                        // UlsElementStressExtractionSegment.ConnectedBetweenTwoNodes
                        if (!segmentEntries.TryGetValue(UlsThisModelEnums.UlsElementStressExtractionSegment.ConnectedBetweenTwoNodes,
                                                        out Dictionary<int, // 5. elementInternalElementId
                                                                       List<UlsElementAtPoint>>? codesOfElements))
                        {
                            // I25P75 and J25P75 give ConnectedBetweenTwoNodes although only one
                            // point was found; any other line code with count 1 throws below.
                            codesOfElements = new Dictionary<int, List<UlsElementAtPoint>>();
                            segmentEntries.Add(UlsThisModelEnums.UlsElementStressExtractionSegment.ConnectedBetweenTwoNodes, codesOfElements);
                        }

                        // Same key check as for one-node elements; internalElementId and ElementId
                        // are the same value.
                        if (!codesOfElements.ContainsKey(internalElementId))
                        {
                            // Stored with its single point, like the one-node case.
                            codesOfElements.Add(stressPointElement.ElementId, new List<UlsElementAtPoint> { stressPointElement });
                        }
                        else
                        {
                            // The error reports the external id of an element already present
                            // under ConnectedBetweenTwoNodes.
                            throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodes -- Element is already added "
                                    + "to segment = " + internalExternalElementMap[stressPointElement.ElementId].ToString(CultureInfo.InvariantCulture));
                        }

                    }
                    else
                    {
                        // Pathological processing failure
                        throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodes -- Element connection is "
                                                                    + "illegal = "
                                                                    + stressPointElement.ElementLineCode.ToString() + ", Element Id = "
                                                                    + internalExternalElementMap[stressPointElement.ElementId].ToString(CultureInfo.InvariantCulture));
                    }

                }
                else if (elementCountThisElementId == 2)
                {
                    // Compute segment entries for the inner segments
                    ComputeSegmentCodesForStressPointPairs(
                                                           elementConnectionPoints[internalElementId][0], 
                                                           elementConnectionPoints[internalElementId][1], 
                                                           segmentEntries, 
                                                           internalExternalElementMap);
                }

            } // End loop all stress points at the same geometric points

        }


        // Write a stress point code = (UlsElementStressExtractionSegment segment, 0) 
        private static void ComputeSegmentCodesForStressPointPairs(UlsElementAtPoint stressPointElement1, UlsElementAtPoint stressPointElement2,
                    SortedDictionary<UlsThisModelEnums.UlsElementStressExtractionSegment, // 4. code = (segment, 0)                            
                                     Dictionary<int, // 5. elementInternalElementId
                                                List<UlsElementAtPoint>>> segmentEntries, 
                    SortedDictionary<int, int> internalExternalElementMap)
        {

            // First condition the body of the node
            if (stressPointElement1.ElementLineCode == CoreDefinitions.ElementLineCode.ParallelElementDiagonal)
            {
                // The pair is ordered (begin point, end point), so the code depends on direction.
                // A line connected to a node at begin with a dissected line at end gives NodeToDissectedLine, and the
                // reverse gives DissectedLineToNode. Left and right dissected lines in either order give
                // DissectedLineToDissectedLine. Both on a diagonal gives NodeToNodeDiagonalLine, and both
                // on an element edge gives OuterBoundaryLine. Every other combination throws. The entry is keyed
                // by the first point's ElementId and stores both points in begin-end order.
                if (stressPointElement2.ElementLineCode == CoreDefinitions.ElementLineCode.ParallelElementDiagonal)
                {
                    // Type (A): 6 - 6 -- UlsElementStressExtractionSegment.NodeToNodeDiagonalLine, (covers both inner and edge cases)

                    if (!segmentEntries.TryGetValue(UlsThisModelEnums.UlsElementStressExtractionSegment.NodeToNodeDiagonalLine,
                                                    out Dictionary<int, // 5. elementInternalElementId
                                                                   List<UlsElementAtPoint>>? codesOfElementsA))
                    {
                        // Diagonal begin and diagonal end: the NodeToNodeDiagonalLine dictionary
                        // is created on first use in this segment.
                        codesOfElementsA = new Dictionary<int, List<UlsElementAtPoint>>();
                        segmentEntries.Add(UlsThisModelEnums.UlsElementStressExtractionSegment.NodeToNodeDiagonalLine, codesOfElementsA);
                    }

                    // The entry is keyed by the begin point's ElementId, which equals the end
                    // point's, since both were collected under one element key.
                    if (!codesOfElementsA.ContainsKey(stressPointElement1.ElementId))
                    {
                        // Both points are stored, begin first, so later stages can tell the
                        // direction of the pair.
                        codesOfElementsA.Add(stressPointElement1.ElementId, new List<UlsElementAtPoint>
                        {
                            stressPointElement1,
                            stressPointElement2
                        });
                    }
                    else
                    {
                        // Reports the external id of an element already stored as a diagonal pair.
                        throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodesForStressPointPairs -- A: Element is already added = "
                                + internalExternalElementMap[stressPointElement1.ElementId].ToString(CultureInfo.InvariantCulture));
                    }

                }
                else
                {
                    // A diagonal begin needs a diagonal end; any other end code, such as a
                    // dissected line or a node code, throws here.
                    throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodesForStressPointPairs -- A: Illegal element code = "
                            + stressPointElement2.ElementLineCode.ToString());
                }

            }
            else if (stressPointElement1.ElementLineCode == CoreDefinitions.ElementLineCode.LeftDissectedElementLine)
            {
                // A left dissected line followed by another is not accepted and falls through to the
                // illegal-code error.
                if (stressPointElement2.ElementLineCode == CoreDefinitions.ElementLineCode.RightDissectedElementLine)
                {
                    // Type (B): 5 - 5, UlsElementStressExtractionSegment.DissectedLineToDissectedLine
                    if (!segmentEntries.TryGetValue(UlsThisModelEnums.UlsElementStressExtractionSegment.DissectedLineToDissectedLine,
                                                    out Dictionary<int, // 5. elementInternalElementId
                                                                   List<UlsElementAtPoint>>? codesOfElementsB))
                    {
                        // Left dissected line at begin and right at end; the
                        // DissectedLineToDissectedLine dictionary is created on first use.
                        codesOfElementsB = new Dictionary<int, List<UlsElementAtPoint>>();
                        segmentEntries.Add(UlsThisModelEnums.UlsElementStressExtractionSegment.DissectedLineToDissectedLine, codesOfElementsB);
                    }

                    // Keyed by the begin point's element id, as in the other pair branches.
                    if (!codesOfElementsB.ContainsKey(stressPointElement1.ElementId))
                    {
                        // The pair is stored begin first, so a left-right pair can still be told
                        // apart from a right-left pair, which shares this code.
                        codesOfElementsB.Add(stressPointElement1.ElementId, new List<UlsElementAtPoint>
                        {
                            stressPointElement1,
                            stressPointElement2
                        });
                    }
                    else
                    {
                        // Reports the external id of an element already stored as a dissected
                        // pair.
                        throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodesForStressPointPairs -- B1: Element is already added = "
                                + internalExternalElementMap[stressPointElement1.ElementId].ToString(CultureInfo.InvariantCulture));
                    }
                }
                else if (stressPointElement2.ElementLineCode is // Stiffening line
                    CoreDefinitions.ElementLineCode.ConnectedToLowerNode or CoreDefinitions.ElementLineCode.IJ or 
                    CoreDefinitions.ElementLineCode.ConnectedToUpperNode or CoreDefinitions.ElementLineCode.JI)
                {
                    // Type (B): 5 - 2/7, UlsElementStressExtractionSegment.DissectedLineToNode
                    if (!segmentEntries.TryGetValue(UlsThisModelEnums.UlsElementStressExtractionSegment.DissectedLineToNode,
                                                    out Dictionary<int, // 5. elementInternalElementId
                                                                   List<UlsElementAtPoint>>? codesOfElementsB))
                    {
                        // Left dissected line at begin and a node code at end gives
                        // DissectedLineToNode.
                        codesOfElementsB = new Dictionary<int, List<UlsElementAtPoint>>();
                        segmentEntries.Add(UlsThisModelEnums.UlsElementStressExtractionSegment.DissectedLineToNode, codesOfElementsB);
                    }

                    // Same key rule: the begin point's element id.
                    if (!codesOfElementsB.ContainsKey(stressPointElement1.ElementId))
                    {
                        // Stored begin first, the dissected point before the node point.
                        codesOfElementsB.Add(stressPointElement1.ElementId, new List<UlsElementAtPoint>
                        {
                            stressPointElement1,
                            stressPointElement2
                        });
                    }
                    else
                    {
                        // Reports the external id of an element already stored under
                        // DissectedLineToNode.
                        throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodesForStressPointPairs -- B2: Element is already added = "
                                + internalExternalElementMap[stressPointElement1.ElementId].ToString(CultureInfo.InvariantCulture));
                    }
                }
                else
                {
                    // A left dissected begin followed by a diagonal, parallel, I25P75 or J25P75
                    // end throws here.
                    throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodesForStressPointPairs -- B: Illegal element code = "
                            + stressPointElement2.ElementLineCode.ToString());
                }

            }
            else if (stressPointElement1.ElementLineCode == CoreDefinitions.ElementLineCode.RightDissectedElementLine)
            {
                // A right dissected line followed by another is not accepted and falls through to the
                // illegal-code error.
                if (stressPointElement2.ElementLineCode == CoreDefinitions.ElementLineCode.LeftDissectedElementLine)
                {
                    // Type (C): 5s - 5c, UlsElementStressExtractionSegment.DissectedLineToDissectedLine
                    if (!segmentEntries.TryGetValue(UlsThisModelEnums.UlsElementStressExtractionSegment.DissectedLineToDissectedLine,
                                                    out Dictionary<int, // 5. elementInternalElementId
                                                                   List<UlsElementAtPoint>>? codesOfElementsC))
                    {
                        // Right then left yields the same code as left then right, so the side
                        // order of a dissected pair survives only in the stored point order.
                        codesOfElementsC = new Dictionary<int, List<UlsElementAtPoint>>();
                        segmentEntries.Add(UlsThisModelEnums.UlsElementStressExtractionSegment.DissectedLineToDissectedLine, codesOfElementsC);
                    }

                    // Same key rule: the begin point's element id.
                    if (!codesOfElementsC.ContainsKey(stressPointElement1.ElementId))
                    {
                        // Stored begin first, the right dissected point before the left one.
                        codesOfElementsC.Add(stressPointElement1.ElementId, new List<UlsElementAtPoint>
                        {
                            stressPointElement1,
                            stressPointElement2
                        });
                    }
                    else
                    {
                        // Reports the external id of an element already stored as a dissected
                        // pair.
                        throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodesForStressPointPairs -- C1: Element is already added = "
                                + internalExternalElementMap[stressPointElement1.ElementId].ToString(CultureInfo.InvariantCulture));
                    }

                }
                else if (stressPointElement2.ElementLineCode is 
                    CoreDefinitions.ElementLineCode.ConnectedToLowerNode or CoreDefinitions.ElementLineCode.IJ or 
                    CoreDefinitions.ElementLineCode.ConnectedToUpperNode or CoreDefinitions.ElementLineCode.JI)
                {
                    // Type (C): 5 - 2c/5c, UlsElementStressExtractionSegment.DissectedLineToNode
                    if (!segmentEntries.TryGetValue(UlsThisModelEnums.UlsElementStressExtractionSegment.DissectedLineToNode,
                                                    out Dictionary<int, // 5. elementInternalElementId
                                                                   List<UlsElementAtPoint>>? codesOfElementsC))
                    {
                        // A right dissected begin with a node end shares DissectedLineToNode with
                        // the left dissected case.
                        codesOfElementsC = new Dictionary<int, List<UlsElementAtPoint>>();
                        segmentEntries.Add(UlsThisModelEnums.UlsElementStressExtractionSegment.DissectedLineToNode, codesOfElementsC);
                    }

                    // Same key rule: the begin point's element id.
                    if (!codesOfElementsC.ContainsKey(stressPointElement1.ElementId))
                    {
                        // Stored begin first, the dissected point before the node point.
                        codesOfElementsC.Add(stressPointElement1.ElementId, new List<UlsElementAtPoint>
                        {
                            stressPointElement1,
                            stressPointElement2
                        });
                    }
                    else
                    {
                        // Reports the external id of an element already stored under
                        // DissectedLineToNode.
                        throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodesForStressPointPairs -- C2: Element is already added = "
                                + internalExternalElementMap[stressPointElement1.ElementId].ToString(CultureInfo.InvariantCulture));
                    }
                }
                else
                {
                    // A right dissected begin followed by a diagonal, parallel, I25P75 or J25P75
                    // end throws here.
                    throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodesForStressPointPairs -- C: Illegal element code = "
                            + stressPointElement2.ElementLineCode.ToString());
                }

            }
            // Beam ends -- "metallic" elements
            else if (stressPointElement1.ElementLineCode is 
                CoreDefinitions.ElementLineCode.ConnectedToLowerNode or CoreDefinitions.ElementLineCode.IJ or
                CoreDefinitions.ElementLineCode.ConnectedToUpperNode or CoreDefinitions.ElementLineCode.JI)
            {
                // Here a left or right dissected line at the end point gives NodeToDissectedLine.
                if (stressPointElement2.ElementLineCode == CoreDefinitions.ElementLineCode.LeftDissectedElementLine)
                {
                    // Type (D): 7/2 - 5, UlsElementStressExtractionSegment.NodeToDissectedLine
                    if (!segmentEntries.TryGetValue(UlsThisModelEnums.UlsElementStressExtractionSegment.NodeToDissectedLine,
                                                    out Dictionary<int, // 5. elementInternalElementId
                                                                   List<UlsElementAtPoint>>? codesOfElementsD))
                    {
                        // Node code at begin and left dissected line at end gives
                        // NodeToDissectedLine.
                        codesOfElementsD = new Dictionary<int, List<UlsElementAtPoint>>();
                        segmentEntries.Add(UlsThisModelEnums.UlsElementStressExtractionSegment.NodeToDissectedLine, codesOfElementsD);
                    }

                    // Same key rule: the begin point's element id.
                    if (!codesOfElementsD.ContainsKey(stressPointElement1.ElementId))
                    {
                        // Stored begin first, the node point before the dissected point.
                        codesOfElementsD.Add(stressPointElement1.ElementId, new List<UlsElementAtPoint> 
                        { 
                            stressPointElement1, 
                            stressPointElement2 
                        });
                    }
                    else
                    {
                        // Reports the external id of an element already stored under
                        // NodeToDissectedLine.
                        throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodesForStressPointPairs -- D1: Element is already added = "
                                + internalExternalElementMap[stressPointElement1.ElementId].ToString(CultureInfo.InvariantCulture));
                    }

                }
                else if (stressPointElement2.ElementLineCode == CoreDefinitions.ElementLineCode.RightDissectedElementLine)
                {
                    // Type (D): 7/2 - 5, UlsElementStressExtractionSegment.NodeToDissectedLine
                    if (!segmentEntries.TryGetValue(UlsThisModelEnums.UlsElementStressExtractionSegment.NodeToDissectedLine,
                                                    out Dictionary<int, // 5. elementInternalElementId
                                                                   List<UlsElementAtPoint>>? codesOfElementsD))
                    {
                        // Node then right dissected line shares NodeToDissectedLine with node then
                        // left, so the side is kept only in the stored points.
                        codesOfElementsD = new Dictionary<int, List<UlsElementAtPoint>>();
                        segmentEntries.Add(UlsThisModelEnums.UlsElementStressExtractionSegment.NodeToDissectedLine, codesOfElementsD);
                    }

                    // Same key rule: the begin point's element id.
                    if (!codesOfElementsD.ContainsKey(stressPointElement1.ElementId))
                    {
                        // Stored begin first, the node point before the dissected point.
                        codesOfElementsD.Add(stressPointElement1.ElementId, new List<UlsElementAtPoint>
                        {
                            stressPointElement1,
                            stressPointElement2
                        });
                    }
                    else
                    {
                        // Reports the external id of an element already stored under
                        // NodeToDissectedLine.
                        throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodesForStressPointPairs -- D2: Element is already added = "
                                + internalExternalElementMap[stressPointElement1.ElementId].ToString(CultureInfo.InvariantCulture));
                    }

                }
                else
                {
                    // A node code at both begin and end, for example IJ followed by JI, is not
                    // accepted and throws, as does a node followed by a diagonal or parallel code.
                    throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodesForStressPointPairs -- D: Illegal element code = "
                            + stressPointElement2.ElementLineCode.ToString());
                }

            }
            // Edge
            else if (stressPointElement1.ElementLineCode == CoreDefinitions.ElementLineCode.ParallelElementLine)
            {
                // An edge pair needs ParallelElementLine at both points. A begin point with I25P75
                // or J25P75 and two points matches no branch and ends in the final error.
                if (stressPointElement2.ElementLineCode == CoreDefinitions.ElementLineCode.ParallelElementLine)
                {
                    // Type (G): 7 - 7, UlsElementStressExtractionSegment.OuterBoundaryLine
                    if (!segmentEntries.TryGetValue(UlsThisModelEnums.UlsElementStressExtractionSegment.OuterBoundaryLine,
                                                    out Dictionary<int, // 5. elementInternalElementId
                                                                   List<UlsElementAtPoint>>? codesOfElementsG))
                    {
                        // The OuterBoundaryLine dictionary is created on first use in this
                        // segment.
                        codesOfElementsG = new Dictionary<int, List<UlsElementAtPoint>>();
                        segmentEntries.Add(UlsThisModelEnums.UlsElementStressExtractionSegment.OuterBoundaryLine, codesOfElementsG);
                    }

                    // Same key rule: the begin point's element id.
                    if (!codesOfElementsG.ContainsKey(stressPointElement1.ElementId))
                    {
                        // Stored begin first, as in the other pair branches.
                        codesOfElementsG.Add(stressPointElement1.ElementId, new List<UlsElementAtPoint>
                        {
                            stressPointElement1,
                            stressPointElement2
                        });
                    }
                    else
                    {
                        // Reports the external id of an element already stored under
                        // OuterBoundaryLine.
                        throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodesForStressPointPairs -- G: Element is already added = "
                                + internalExternalElementMap[stressPointElement1.ElementId].ToString(CultureInfo.InvariantCulture));
                    }

                }
                else
                {
                    // A parallel edge begin followed by any other end code throws with that end
                    // code in the message.
                    throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodesForStressPointPairs -- G: Illegal element code = "
                            + stressPointElement2.ElementLineCode.ToString());
                }

            }
            else
            {
                // Pathological processing failure
                throw new SesamCoreUlsCapacityModelException("UlsCrossSectionSegments.ComputeSegmentCodesForStressPointPairs -- "
                        + "Oops: Forgotten element code = " + stressPointElement1.ElementLineCode.ToString());
            }
        }
        #endregion
    }

}
