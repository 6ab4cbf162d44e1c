using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.CapacityModel;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{

    public class HotSpotCheckPreparationNode : AnalysisNetworkNode
    {
        public TimeHistoryFatigueTime? TimeHistoryDirective { get; }
        public IUnitAdapter UnitAdapter { get; }
        public ISnCurveLibrary SnCurveLibrary { get; }
        public SifHotSpotJson[]? HotSpotModels { get; set; }
        public IEnumerable<HotspotModel>? HotSpots { get; set; }

        ILookup<int, ElementCheckPointInHotspot>? checkPointsByElementId;

        /// <summary>
        /// This method is bridging information between the 2 distinct analysis. It takes in input
        /// the completion message sent out by Sestra. 
        ///
        /// It iterates over all result cases, one after the other, and get all the displacement
        /// in order to compute elastic stresses at all hotSpots.
        ///
        /// Since Node do not know what is the actual computer instance responsible for these operation,
        /// the computer need to be transfered by any means. For this reason, it must be provided prior to
        /// this very call.
        /// </summary>
        public void ProcessCompletionMessage(ElementDisplacementCompletedMessage completionMessage)
        {
            // The order matters: stress ranges and the index both read HotSpots, so it must be
            // built first.
            BuildHotSpots(completionMessage.ElementProperties, completionMessage.DisplacementResultSource);
            CompleteTimeSeries();
            IndexCheckPointElements();
        }

        public void SetElementProperties(SestraElementProperties elementProperties)
        {
        }

        /// <summary>
        /// Similar to the SetElementProperties(), this method is useful for linking elementId with
        /// the hotspotmodels that need to use them.
        /// The term <i>property</i> is technically correct here, since as the name suggest
        /// hotspot check, is preparing check models for later steps. As such, the CheckPointModel
        /// is used by the next algo components and must be get appended with all the extra
        /// <i>properties</i> coming from the bottom layers.
        /// </summary>
        void BuildHotSpots(SestraElementProperties elementProperties,
            IDisplacementResultSource displacementResultSource)
        {
            // Hot spots are built only once. Once set, later completion messages keep the existing
            // models, and the element properties and displacement source are not used here.
            if (HotSpots is not null) return;
            // Throws ArgumentNullException when HotSpotModels is still null at this point. An
            // empty array gives an empty HotSpots sequence.
            HotSpots = (from hsm in HotSpotModels
                        let hsb = new HotSpotBuilder(hsm, SnCurveLibrary, UnitAdapter)
                        where hsb.IsCreated
                        select hsb.HotSpot).ToArray();
        }

        /// <summary>
        /// During the ProcessCompletionMessage(), an instance of the ElementDisplacementCompletedMessage has been
        /// received and some hotSpots have been built. However, since time series are provided in chunk, the current
        /// node might not see at once all the requested data (in time).
        ///
        /// This method perform a perfectly legit TimeSeries that complete the last chunk with the very last Time Step
        /// and allow the HotSpot to complete the stress being computed at this very last step and find the right
        /// point in time to build the very same stress in the chain.
        ///
        /// Failing to complete the HotSpot with this very last time step would results in the last chunk not being
        /// taken into account at all (hence the loss of information concerning the last stress range).
        /// </summary>
        void CompleteTimeSeries()
        {
            // Nothing to complete when no hot spots were built or no time history directive was
            // given.
            if (HotSpots is null) return;
            if (TimeHistoryDirective is null) return;
            var timeStepStart = TimeHistoryDirective.TimeStepStartIndex;
            var timeStepEnd = TimeHistoryDirective.TimeStepEndIndex;
            var timeStepInc = TimeHistoryDirective.TimeStepIncrement;
            // Rounds the end index down to the last index reached from the start in whole
            // increments, e.g. start 2, end 15, increment 4 gives (13/4)*4+2 = 14. An increment of
            // zero throws DivideByZeroException.
            var lastTimeStep = ((timeStepEnd - timeStepStart) / timeStepInc) * timeStepInc + timeStepStart;
            // A single-step series at the last reached index, so each hot spot also builds stress
            // ranges for the final step and the last chunk is not left out.
            TimeSeries timeSeries = new PatternedBlockTimeSeries((lastTimeStep, 1));
            foreach (var hs in HotSpots)
                hs.BuildStressRangesFromResult(timeSeries);
        }

        /// <summary>
        /// Indexing is starting from the hotspot which gets resolved into element ids. The very same
        /// element id might appears multiple time.
        /// </summary>
        void IndexCheckPointElements()
        {
            if (HotSpots is null) return;
            // A lookup keeps every pair when the same element id comes from several hot spots.
            // Looking up an id that is absent gives an empty sequence, not an exception.
            checkPointsByElementId = HotSpots
                .SelectMany(hs => hs.CheckPointElements.Select(cpe => new ElementCheckPointInHotspot(cpe.Key, hs, cpe.Value)))
                .ToLookup(hs => hs.ElementId, hs => hs);
        }

        /// <summary>
        /// Takes the hotspot building ingredients to initialize a HotspotModel.
        ///
        /// The class is not fully auotholnomous in the building process and its building is left pending for the final
        /// update that occurs during UpdateElementProperties() and the building incomplete is captured by the
        /// IsCreated indicator.
        /// </summary>
        private class HotSpotBuilder
        {
            public SifHotSpotJson HotSpotModel { get; }
            /// <summary>
            /// Always true, so the where clause in BuildHotSpots never filters out a builder.
            /// </summary>
            public bool IsCreated => true;
            public HotspotModel HotSpot { get; }

            public HotSpotBuilder(SifHotSpotJson hotSpotModel, ISnCurveLibrary snCurveLibrary,
                IUnitAdapter unitAdapter)
            {
                // These are checked only in debug builds. In release builds a missing NodeId fails
                // later at NodeId!.Value.
                Debug.Assert(hotSpotModel.HotSpotId is not null);
                Debug.Assert(hotSpotModel.Location.NodeId is not null);
                HotSpotModel = hotSpotModel;
                HotSpot = BuildHotSpot(snCurveLibrary, unitAdapter);
            }

            public void UpdateElementProperties(SestraElementProperties elementProperties,
                ConcurrentDictionary<int, ISesamCoreElementStressComputer> stressComputers,
                SesamCoreContext sesamCoreContext, IDisplacementResultSource displacementResultSource)
            {
                var le = GetSortedListOfSifGcoord(GetListOfGelmnt1().ToList(),
                        elementProperties.ShellElementProperties.Nodes);
                var tm = GetListOfElementNodeThicknesses();
                // Keeps an element only when it has a thickness entry and is one of the nodes
                // enclosing a connected section's Gauss point. The per-section hash sets are
                // flattened, so an id shared by two sections appears twice.
                var elementIds = HotSpot.WeldLine.ConnectedSections.SelectMany(
                    _ => le.Where(e => tm.ContainsKey(e.Key) && _.GaussPoint.EnclosingNodes.Any(en => en.ExternalKey == e.Key)).Select(kvp => kvp.Key).ToHashSet(), (_, kvp) => kvp).ToArray();
                // Sorted ids are passed as a span to every AppendElementId call, so each call sees
                // the full ordered set.
                Array.Sort(elementIds);
                var elementIdsSorted = elementIds.AsSpan();
                if (elementIds.Length > 0)
                {
                    foreach (var elementId in elementIds)
                    {
                        // stressComputers must hold an entry for every matched id, or the indexer
                        // throws KeyNotFoundException.
                        HotSpot.AppendConnectedSectionModels(stressComputers[elementId]);
                        HotSpot.AppendElementId(stressComputers[elementId], displacementResultSource, elementIdsSorted);
                    }
                }
                else
                {
                    // With no matched element, a weld normal line built from the weld line itself
                    // is used as both the section model and the element source, and the sorted
                    // span is empty.
                    var weldLine = CreateWeldNormalLine();
                    HotSpot.AppendConnectedSectionModels(weldLine);
                    HotSpot.AppendElementId(weldLine, displacementResultSource, elementIdsSorted);
                }
                HotSpot.AppendSesamCoreContext(sesamCoreContext);
            }
            public void SetInternalNodeId(int internalNodeId)
            {
                HotSpot.AppendInternalNodeId(internalNodeId);
            }

            HotspotModel BuildHotSpot(ISnCurveLibrary snCurveLibrary, IUnitAdapter unitAdapter)
            {
                // The ElementIds will be known only when the UpdateElementProperties is called with the
                // dictionary of elementId to stress computer. As such, this information is not relevant
                // at the building stage
                var location = HotSpotModel.Location.ToSifLocation(HotSpotModel.Location.NodeId!.Value, default);
                // Build load factors
                var loads = HotSpotModel.LoadFactors.Select(l => l.ToStudyCase());
                // The hot spot id picks the model type. Ids 54 and 56 share one type, and 55, 57,
                // 58 and 59 share another. Any other id, including null, throws and stops the
                // whole build.
                return HotSpotModel.HotSpotId switch
                {
                    HotSpotId.ATTRIBUTE53 => new HotspotModel_1(
                        HotSpotModel.HotSpotId.Value,
                        location,
                        loads,
                        snCurveLibrary.GetSnCurve(HotSpotModel.SnCurve!),
                        unitAdapter,
                        LoadLocation.StrgFatigueLocation,
                        Directive.STR,
                        HotSpotModel.Name,
                        HotSpotModel.Id,
                        null,
                        HotSpotModel.AdditionalData),
                    HotSpotId.ATTRIBUTE54 or HotSpotId.ATTRIBUTE56 => new HotspotModel_4_6(
                        HotSpotModel.HotSpotId.Value,
                        location,
                        loads,
                        snCurveLibrary.GetSnCurve(HotSpotModel.SnCurve!),
                        unitAdapter,
                        LoadLocation.StrgFatigueLocation,
                        Directive.STR,
                        HotSpotModel.Name,
                        HotSpotModel.Id,
                        HotSpotModel.AdditionalData),
                    HotSpotId.ATTRIBUTE55 or HotSpotId.ATTRIBUTE57 or HotSpotId.ATTRIBUTE58 or HotSpotId.ATTRIBUTE59 => new HotspotModel_5_7_8_9(
                        HotSpotModel.HotSpotId.Value,
                        location,
                        loads,
                        snCurveLibrary.GetSnCurve(HotSpotModel.SnCurve!),
                        unitAdapter,
                        LoadLocation.StrgFatigueLocation,
                        Directive.STR,
                        HotSpotModel.Name,
                        HotSpotModel.Id,
                        HotSpotModel.AdditionalData),
                    _ => throw new Exception("Unknown or not implemented Hot Spot ID")
                };
            }
            IEnumerable<ISifData> GetListOfGelmnt1()
            {
                // One GELMNT1 record is made per member id, in member order. Later lookups depend
                // on this order matching the record positions.
                foreach (int mid in HotSpot.MemberIds)
                    yield return SifData<int>.Create(RecordNames.GELMNT1, mid);
            }
            SortedDictionary<int,List<double>> GetListOfElementNodeThicknesses()
            {
                Debug.Assert(HotSpotModel is not null);
                var all = from thick in HotSpot.WeldLine.ConnectedSections
                          from track in thick.GaussPoint.EnclosingNodes
                          select (track.ExternalKey, track.Propagated.Item2);
                // Thicknesses are grouped per node key, keeping one value per enclosing
                // occurrence. The sorted dictionary orders them by key.
                return new SortedDictionary<int, List<double>>(all.GroupBy(tr => tr.ExternalKey).ToDictionary(tr => tr.Key, tr => tr.Select(tr => tr.Item2).ToList()));
            }
            SortedDictionary<int, ISifData> GetSortedListOfSifGcoord(List<ISifData> listOfSifGelmnt1,
                Point[] nodes)
            {
                SortedDictionary<int, ISifData> sortedListOfSifGcoord = new();
                // Because of this comparer, nodes count as equal by InternalKey alone, so two
                // nodes with the same key but different coordinates keep only the first.
                HashSet<Point> pointHashSet = new(new PointComparer());
                foreach (Point node in nodes)
                    pointHashSet.Add(node);
                // Builds a point from each GELMNT1 record and keeps it only when a node with the
                // same P, Q and R coordinates exists whose InternalKey is non-zero. With no nodes
                // at all, every point is kept.
                IEnumerable<Point> source = from p in (from p in listOfSifGelmnt1.Select(ss => (ss.RecordType, ss.RecordDefinition, ss.RecordData)).Select(inside => inside.RecordData.GenerateIterator(0,
                                inside.RecordData.Length)) select p(AlgorithmPointCreator.Create(0.0))).ToArray()
                                            from cp in (pointHashSet.Count == 0 ? [p] : pointHashSet.Where(hp => hp.P == p.P && hp.Q == p.Q && hp.R == p.R).Select(n => n.InternalKey != 0 ? n : null)).ToArray()
                                            where cp != null
                                            select p;
                // Without nodes, the keys are the positions 0..n-1. Otherwise each key is the
                // InternalKey of the first node at the same coordinates.
                if (source.Any() || pointHashSet.Count == 0)
                {
                    var SifGelmnt1Indexes = from ndl in (pointHashSet.Count == 0 ? Enumerable.Range(0, source.Count()) : source.Select(nds => pointHashSet.Where(ndl => ndl.P == nds.P && ndl.Q == nds.Q && ndl.R == nds.R).First().InternalKey)) select ndl;
                    // Each key is paired with the record at the same position in the input list.
                    // This assumes that no record was filtered out before it. A repeated key makes
                    // ToDictionary throw.
                    sortedListOfSifGcoord = new(SifGelmnt1Indexes
                        .Select((nde, index) => new { Index = nde, ElementKey = (index, node: listOfSifGelmnt1[index]) })
                        .ToDictionary(keyS => keyS.Index, keyS => keyS.ElementKey.node));
                }
                return sortedListOfSifGcoord;
            }
            IWeldNormalLine CreateWeldNormalLine()
            {
                return new WeldNormalLine(HotSpot.WeldLine.InvolvedSections, HotSpot.WeldLine.ConnectedSections, HotSpot.WeldLine.WeldLocation, HotSpot.WeldLine.WeldDiameter, 0, 0, LoadLocation.Translate("lower surface of the structure", true), HotSpot.WeldLine.AtIndex, HotSpot.WeldLine.ElementLocationInLocalCoord, 0, LoadLocation.Translate("lower surface of the structure"), IndexEncoding.Invalid);
            }
        }
        private class PointComparer : IEqualityComparer<Point>
        {
            public bool Equals(Point? p1,Point? p2)
            {
                // Two nulls are equal and a single null is unequal, so the comparer accepts
                // nullable points.
                if (p1 == null && p2 == null) return true;
                else if (p1 == null || p2 == null) return false;
                return p1.InternalKey == p2.InternalKey;
            }
            public int GetHashCode(Point point)
            {
                // A null point hashes to 0, which matches the null handling in Equals.
                if (point == null) return 0;
                int key = point.InternalKey;
                return key.GetHashCode();
            }
        }
        /// <summary>
        /// An intermediary concept element of a check point element and a hotspot group
        /// </summary>
        /// <param name="elementId"></param>
        /// <param name="hotspot"></param>
        /// <param name="checkPointElement"></param>
        private class ElementCheckPointInHotspot(int elementId, HotspotModel hotspot, IFatigueCheckPointElement checkPointElement)
        {
            public int ElementId { get; } = elementId;
            public HotspotModel HotSpot { get; } = hotspot;
            /// <summary>
            /// Reads the hot spot's own entry for this element id, so the id must be a key of
            /// CheckPointElements. Pairs built in IndexCheckPointElements always meet this, because
            /// they come from that same dictionary.
            /// </summary>
            public IFatigueCheckPointHotSpot FatigueCheckPointHotSpot { get; } = hotspot.CheckPointElements[elementId];
            public IFatigueCheckPointElement FatigueCheckPointElement { get; } = checkPointElement;
        }
    }
}
