using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using System.Globalization;
using RdstressCompRef = MELVENIX.Sesam.SifApi.Core.CoreDefinitions.RdstressCompRef;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// This class is responsible for rainflow counting.
    /// There are extensions to the base class that include associated stress ranges.
    /// </summary>
    public class RainFlowCycleCountingBy4PointExtended: RainFlowCycleCountingBy4Point
    {
        #region private fields
        private bool _isNotTheFirstSeries;
        private int _indexSetShift;
        private int _countedStressComponentIndex;
        private int[] _associatedStressComponentIndices;

        // For each stress component used during the analysis (which can have more  
        // than one associated stress component), the algorithm needs
        // a deque (dual ended queue) to hold the two previous turning points. 
        private readonly List<ITwoTurningPointAssociatedStresses> _twoPreviousAssociatedStressRanges;
        // This structure has one simple stack for capturing all the stress range information between 
        // the turning points. One stack (maintained so that individual access is possible to the components in the stack) pr; associated stress component known.
        private readonly List<IRfcStack<ITurningPointAssociatedStresses>> _unPairedAssociatedRanges;
        private readonly AssociatedStressRangeMethod _associatedStressRangeMethod;
        #endregion

        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="numberOfAssociatedStressComponents"></param>
        /// <param name="associatedStressRangeMethod"></param>
        public RainFlowCycleCountingBy4PointExtended(int numberOfAssociatedStressComponents, AssociatedStressRangeMethod associatedStressRangeMethod) : base()
        {
            _isNotTheFirstSeries = false;
            _indexSetShift = 0;

            _associatedStressRangeMethod = associatedStressRangeMethod;
            _twoPreviousAssociatedStressRanges = new List<ITwoTurningPointAssociatedStresses>();
            _unPairedAssociatedRanges = new List<IRfcStack<ITurningPointAssociatedStresses>>();
            for (int i = 0; i < numberOfAssociatedStressComponents; i++)
            {
                _twoPreviousAssociatedStressRanges.Add(TurningPointAssociatedStressesFactory.Create());
                _unPairedAssociatedRanges.Add(new RfcStack<ITurningPointAssociatedStresses>());
                AssociatedRanges.Add(new List<double>());
            }
        }
        #endregion

        /// <summary>
        /// Count counted stresses and the associated stress ranges
        /// </summary>
        /// <param name="peakAndValleyData"></param>
        /// <param name="countedStressComponent"></param>
        /// <param name="associatedStressComponents"></param>
        /// <param name="hotSpotResults"></param>
        /// <param name="isNotTheFirstSeries"></param>
        public override void Count(IPeakAndValleyData peakAndValleyData, RdstressCompRef countedStressComponent, List<RdstressCompRef> associatedStressComponents, IReadOnlyList<HotSpotFinalResult> hotSpotResults, bool isNotTheFirstSeries = false)
        {
            _isNotTheFirstSeries = isNotTheFirstSeries;
            if (isNotTheFirstSeries)
            {
                // When the transition check fails, this series adds nothing to the counts, and the
                // shift is not advanced either.
                if (!AssessTheTransition(peakAndValleyData))
                {
                    return;
                }
            }
            else
            {
                var hotSpotResult = hotSpotResults.First();
                // The component indices are resolved once from the first series and reused for
                // every later series. All series must therefore share the same stress component
                // layout.
                _countedStressComponentIndex = hotSpotResult.StressComponentIndex[(int)countedStressComponent];
                var indices = new List<int>();
                foreach (var stressComponent in associatedStressComponents)
                {
                    indices.Add(hotSpotResult.StressComponentIndex[(int)stressComponent]);
                }
                _associatedStressComponentIndices = indices.ToArray();
            }

            // Peak and valley information is accumulated before counting, whether or not the
            // transition check removed a first point.
            PeakAndValleyInformation.Accumulate(peakAndValleyData.PeakAndValleyInformation);
            Do4PointCount(peakAndValleyData, hotSpotResults);
            // The shift grows by the full history length, not the number of turning points, so
            // global indices stay continuous. With lengths 1000 and 800, a point at local index 5
            // in the third series gets global index 1805.
            _indexSetShift += peakAndValleyData.PeakAndValleyInformation.LengthOfTimeHistory;
        }


        /// <summary>
        /// Count - the parallel subsequence version (not supported)
        /// </summary>
        /// <param name="peakAndValleyData"></param>
        /// <param name="peakAndValleyAssociatedData"></param>
        /// <exception cref="NotImplementedException"></exception>
        public override void Count(IPeakAndValleyData peakAndValleyData, List<Queue<ITurningPointAssociatedStresses>> peakAndValleyAssociatedData)
        {
            throw new NotImplementedException("RainFlowCycleCountingBy4PointExtended.Count - the parallel subsequence version.");
        }

		/// <summary>
		/// Count residue - i.e., rest peaks and valleys
		/// </summary>
		/// <param name="residualStrategy"></param>
		public override void CountFinal(ResidualStrategy residualStrategy = ResidualStrategy.FullSegment)
        {
            // Fewer than three residual points cannot form a residual cycle. NoFinalCounting
            // leaves the residue in place for ResidualAssociated.
            if (UnPairedTurningPoints.Count() > 2 && residualStrategy != ResidualStrategy.NoFinalCounting)
            {
                // Simple Stack can be generated by segment wize counting methods when
                // the residue is counted at the end of each segment and the segments
                // are glued together. Because of this each RainFlowCycleCounting needs
                // to have a unique (starting from 0) identifier, since ITurningPointStackAndQueue is a global plug in.
                var asymmetricRainFlowCycleIndices = GetAsymmetricRainFlowCycleIndices(residualStrategy);
                
                int count = 0;
                foreach (IRfcStack<ITurningPointAssociatedStresses> db in _unPairedAssociatedRanges)
                {
                    // The generic SortedList implemented by the BinarySearchTree class is not good for handling
                    // rain flow counting residue. The list can contain the same turning point index several times
                    // and still have remaining entries for different turning point indices. The data structure thus
                    // basically used as a simple stack. However, by using a SortedDictionary for this purpose
                    // we can construct a stack that is sorted according to the turning point index instead of insertion order.
                    //
                    // Shift index because we take the data from a global stream.
                    // At this point we know each insert into the sortedList is unique.
                    var sortedList = new SortedDictionary<int, (double, double, double, double)> ();
                    // The stack is copied before it is enumerated, so building the dictionary
                    // never touches the live residue.
                    var turningPoints = db.ToList();
                    foreach (var turningPoint in turningPoints)
                    {
                        // Each residual stack holds each global turning point index at most once,
                        // so a duplicate key means the stacks and UnPairedTurningPoints have
                        // drifted apart.
                        if (sortedList.ContainsKey(turningPoint.TurningPointIndex))
                        {
                            // Should never arrive in this IF statement 
                            throw new ApplicationException("RainFlowCycleCountingBy4PointExtended.CountFinal - sortedList already contains key = " + turningPoint.TurningPointIndex.ToString(CultureInfo.InvariantCulture));
                        }
                        sortedList.Add(turningPoint.TurningPointIndex, (turningPoint.MinStress, turningPoint.MaxStress, turningPoint.RightMinStress, turningPoint.RightMaxStress));
                    }

                    // Do Final counting using the sorted stack  
                    if (residualStrategy == ResidualStrategy.FullSegment)
                    {
                        // Every residual cycle is evaluated for each associated component, and
                        // count selects the AssociatedRanges list that belongs to this component.
                        foreach (var cycleIndexPair in asymmetricRainFlowCycleIndices)
                        {
                            if (_associatedStressRangeMethod == AssociatedStressRangeMethod.Period)
                            {
                                CountFinalCd(count, cycleIndexPair,  sortedList);
                            }
                            else
                            {
                                CountFinalCd(count, cycleIndexPair, sortedList, asymmetricRainFlowCycleIndices);
                            }
                        }
                    }
                    else
                    {
                        foreach (var cycleIndexPair in asymmetricRainFlowCycleIndices)
                        {
                            CountFinalTheRest(count, cycleIndexPair, sortedList);
                        }
                    }
                    // count follows the same order as the constructor and
                    // _associatedStressComponentIndices, so stack n feeds AssociatedRanges[n].
                    count++; // Increment the count.
                }
            }
        }

        void CountFinalCd(int idx, (int, int) cycleIndexPair, IReadOnlyDictionary<int, (double, double, double, double)> sortedList)
        {
            if (sortedList.TryGetValue(cycleIndexPair.Item1, out var turningPoint1) &&
                sortedList.TryGetValue(cycleIndexPair.Item2, out var turningPoint2))
            {
                // The cycle's range is taken from whichever of its two points comes later, because
                // that point's min and max cover the stretch leading up to it.
                if (cycleIndexPair.Item1 < cycleIndexPair.Item2) // then upward cycle with turning point 2 last
                {
                    var min = turningPoint2.Item1;
                    var max = turningPoint2.Item2;
                    AssociatedRanges[idx].Add(Math.Abs(max - min));
                }
                else // then downward cycle with turning point 1 last
                {
                    var min = turningPoint1.Item1;
                    var max = turningPoint1.Item2;
                    AssociatedRanges[idx].Add(Math.Abs(max - min));
                }
            }
        }

        void CountFinalCd(int idx, (int, int) cycleIndexPair, 
            IReadOnlyDictionary<int, (double, double, double, double)> sortedList,
            List<(int, int)> asymmetricRainFlowCycleIndices)
        {

            // As per (NORSOK) counting a cycle (i.e., C,D) then search for cycles that often will only be bounded 
            // in the "direction of increase" if case of an down and upward counting and in the "direction of decrease" 
            // in case of a upward and then downward counting. 
            if (sortedList.TryGetValue(cycleIndexPair.Item1, out var turningPoint1) &&
                sortedList.TryGetValue(cycleIndexPair.Item2, out var turningPoint2))
            {
                // First check for direction that can be present in the current counting
                double min, max;
                if (cycleIndexPair.Item1 < cycleIndexPair.Item2) // then upward cycle with turning point 2 last
                {
                    min = turningPoint2.Item1;
                    max = turningPoint2.Item2;
                } 
                else // then downward cycle with turning point 1 last
                {
                    min = turningPoint1.Item1;
                    max = turningPoint1.Item2;
                }

                // Find cycles contained in the current counting and check for increasing min and max values
                var idxMin = Math.Min(cycleIndexPair.Item1, cycleIndexPair.Item2);
                var idxMax = Math.Max(cycleIndexPair.Item1, cycleIndexPair.Item2);
                foreach (var (firstIdx, secondIdx) in asymmetricRainFlowCycleIndices)
                {
                    var idxMin2 = Math.Min(firstIdx, secondIdx);
                    var idxMax2 = Math.Max(firstIdx, secondIdx);
                    // Inner pairs whose later point is missing from the residue are skipped rather
                    // than failing.
                    if (idxMin < idxMin2 && idxMax2 < idxMax && sortedList.TryGetValue(idxMax2, out var stress))
                    {
                        min = Math.Min(min, stress.Item1);
                        max = Math.Max(max, stress.Item2);
                    }
                }

                // Period uses the other overload, so this check only matters for LookAhead and
                // InPeriodAndLookAhead; any other method keeps just the in-period envelope.
                if (_associatedStressRangeMethod == AssociatedStressRangeMethod.InPeriodAndLookAhead || _associatedStressRangeMethod == AssociatedStressRangeMethod.LookAhead)
                {
                    HandleInPeriodAndLookAhead(ref min, ref max, cycleIndexPair, turningPoint1, turningPoint2);
                }
                AssociatedRanges[idx].Add(Math.Abs(max - min));
            }
        }

        private void HandleInPeriodAndLookAhead(ref double minStress, ref double maxStress,
                                                    (int, int) cycleIndexPair,
                                                    (double, double, double, double) stress1,
                                                    (double, double, double, double) stress2)
        {
            // InPeriodAndLookAhead also widens by the left envelope of the earlier point. Both
            // methods widen by the right-looking envelope of the later point, which holds Item3
            // and Item4, the right min and max.
            if (_associatedStressRangeMethod == AssociatedStressRangeMethod.InPeriodAndLookAhead)
            {
                if (cycleIndexPair.Item1 < cycleIndexPair.Item2)
                {
                    minStress = Math.Min( minStress, stress1.Item1 );
                    maxStress = Math.Max( maxStress, stress1.Item2 );

                }
                else
                {
                    minStress = Math.Min( minStress, stress2.Item1 );
                    maxStress = Math.Max( maxStress, stress2.Item2 );
                }
            }
            if (_associatedStressRangeMethod == AssociatedStressRangeMethod.InPeriodAndLookAhead || _associatedStressRangeMethod == AssociatedStressRangeMethod.LookAhead)
            {
                if (cycleIndexPair.Item1 < cycleIndexPair.Item2)
                {
                    minStress = Math.Min( minStress, stress2.Item3 );
                    maxStress = Math.Max( maxStress, stress2.Item4 );
                }
                else
                {
                    minStress = Math.Min( minStress, stress1.Item3 );
                    maxStress = Math.Max( maxStress, stress1.Item4 );
                }
            }
        }

        void CountFinalTheRest(int idx, (int, int) cycleIndexPair, IReadOnlyDictionary<int, (double, double, double, double)> sortedList)
        {
            // This is the case of NOT counting the cycles and only including the residual stresses

            if (sortedList.TryGetValue(cycleIndexPair.Item2, out var turningPoint2))
            {
                // Add associated stress ranges.
                var min = turningPoint2.Item1;
                var max = turningPoint2.Item2;
                AssociatedRanges[idx].Add(Math.Abs(max - min));
            }
        }

        /// <summary>
        /// Get the residual stacks
        /// </summary>
        public override List<IRfcStack<ITurningPointAssociatedStresses>> ResidualAssociated
        {
            get
            {
                return _unPairedAssociatedRanges;
            }
        }

        /// <summary>
        /// Performing the 4 point counting
        /// </summary>
        /// <param name="peakAndValleyData"></param>
        /// <param name="hotSpotResults"></param>
        private void Do4PointCount(IPeakAndValleyData peakAndValleyData, IReadOnlyList<HotSpotFinalResult> hotSpotResults)
        {
            var asymmetricRainFlowCycles = new List<(double, double)>();
            var asymmetricRainFlowCycleIndices = new List<(int, int)>();
            // A single-element ValueTuple holds each range. Ranges are buffered per series and
            // copied to AssociatedRanges only once the whole series has been scanned.
            var listOfAssociatedRanges = new List<List<ValueTuple<double>>>();

            // Prepare data structures for associated stress range counting.
            for (int i = 0; i < _unPairedAssociatedRanges.Count; i++)
            {
                listOfAssociatedRanges.Add(new List<ValueTuple<double>>());
            }

            for (int i = 0; i < peakAndValleyData.PeaksAndValleys.Count; i++)
            {
                var countedStress = peakAndValleyData.PeaksAndValleys[i];
                UnPairedTurningPoints.Push((peakAndValleyData.PeaksAndValleysIndex[i], countedStress));
                // Indices from peakAndValleyData are global across series, and subtracting
                // _indexSetShift gives the local position in hotSpotResults. The first turning
                // point of a series has no earlier point in this series, so scanning starts at
                // local index 0.
                var jMin = i > 0 ? peakAndValleyData.PeaksAndValleysIndex[i - 1] - _indexSetShift : 0;
                AddToTheUnPairedAssociatedRanges(jMin,
                                                 peakAndValleyData.PeaksAndValleysIndex[i] - _indexSetShift,
                                                 countedStress,
                                                 hotSpotResults,
                                                 _isNotTheFirstSeries && i == 0);
                // Elimination runs after every push, so the stack never holds more than one
                // unchecked window.
                Do4PointElimination(asymmetricRainFlowCycles, asymmetricRainFlowCycleIndices, listOfAssociatedRanges, hotSpotResults);
            }

            // The cycles, ranges and right-looking data are all updated after the loop. The
            // right-looking pass needs the final stack state of this series, and the stored two
            // previous points must reflect that update.
            CycleIndices.AddRange(asymmetricRainFlowCycleIndices);
            UpdateCycles(asymmetricRainFlowCycles);
            UpdateRanges(listOfAssociatedRanges);
            UpdateRightLookingCountForLastTurningPoint(hotSpotResults);
            StoreTwoPreviousAssociatedStressRanges();
        }

        /// <summary>
        /// Performing the counting but also eliminating when counting
        /// </summary>
        /// <param name="asymmetricRainFlowCycles"></param>
        /// <param name="asymmetricRainFlowCycleIndices"></param>
        /// <param name="listOfAssociatedRanges"></param>
        /// <param name="hotSpotResults"></param>
        private void Do4PointElimination(List<(double, double)> asymmetricRainFlowCycles,
                                         List<(int, int)> asymmetricRainFlowCycleIndices,
                                         List<List<ValueTuple<double>>> listOfAssociatedRanges,
                                         IReadOnlyList<HotSpotFinalResult> hotSpotResults)
        {
            // With three or fewer points no a-b-c-d window exists, so those points stay in the
            // residue.
            while (UnPairedTurningPoints.Count() > 3)
            {
                // Peek yields the four newest turning points, a oldest and d newest; the b-c pair
                // is the inner range tested for a closed cycle.
                UnPairedTurningPoints.Peek(out var a, out var b, out var c, out var d);
                bool willEliminate = false;
                // A b-c pair closes when its range lies inside the a-d envelope: for a falling
                // b-c, a must not be above c and d must not be below b. Equal values count as
                // inside, so a repeated level closes a cycle.
                if (b.Item2 >= c.Item2)
                {
                    if (a.Item2 <= c.Item2 && b.Item2 <= d.Item2)
                    {
                        willEliminate = true;
                    }
                    else
                    {
                        // The newest four do not close a cycle, and older points were already
                        // checked when they were the newest, so the loop stops instead of looking
                        // deeper into the stack.
                        break;
                    }
                }
                else if (b.Item2 < c.Item2)
                {
                    if (a.Item2 >= c.Item2 && b.Item2 >= d.Item2)
                    {
                        willEliminate = true;
                    }
                    else
                    {
                        break;
                    }
                }

                // If the 4 point stresses has to be eliminated, then we will 
                // increase the counting.
                if (willEliminate)
                {
                    // The counted stresses and their global turning point indices are appended in
                    // the same order, so position n in both lists describes the same cycle.
                    asymmetricRainFlowCycles.Add((b.Item2, c.Item2));
                    asymmetricRainFlowCycleIndices.Add((b.Item1, c.Item1));

                    // Remove middle 2 turning points
                    UnPairedTurningPoints.Pop();

                    // The associated stacks must be popped in step with UnPairedTurningPoints.
                    // Every stack then keeps the same number of entries as the turning point
                    // stack, which the Peek calls here and in CountFinal rely on.
                    AddToAssociatedRangesAndPopStacks(listOfAssociatedRanges, hotSpotResults);
                }
            }
        }
        #region 4 point elimination related protected and private methods
        /// <summary>
        /// Create the stack element of the dynamic structure or the envelop
        /// counting structure
        /// </summary>
        /// <param name="jMin">Index of the last turning point</param>
        /// <param name="jMax">Index of current turning point</param>
        /// <param name="countedStress">Counted stress</param>
        /// <param name="hotSpotResults"></param>
        /// <param name="addPreviousData"></param>
        private void AddToTheUnPairedAssociatedRanges(int jMin, int jMax, double countedStress, IReadOnlyList<HotSpotFinalResult> hotSpotResults, bool addPreviousData)
        {
            // Compute maximum and minimum values of all the associated stress ranges given the counted stress and 
            // add them to the stack located for each unique stress component. First the points defining the actual range of the
            // turning point will be included. Then maximum and minmum stresses level of
            // the previous turning point are included. 
            int i = 0;
            foreach (var stressComponentIndex in _associatedStressComponentIndices)
            {
                // The loop bound is local to each component, because left-looking data may push
                // the bound one step past jMax.
                int max = jMax;
                //----------------- Left Looking Stresses ----------------------
                var (minStress, maxStress) = AddLeftLookingStresses(addPreviousData, i, ref max, hotSpotResults[jMax].StressComponents.ListA[stressComponentIndex]);
                ComputeAssociatedRangeInCycle(ref minStress, ref maxStress, jMin, max, stressComponentIndex, hotSpotResults);

                //----------------- Right Looking Stresses ----------------------
                AddRightLookingStresses(i, minStress, maxStress);
                //------------------ Update Last Point --------------------------
                _unPairedAssociatedRanges[i].Push(TurningPointAssociatedStressesFactory.Create(jMax + _indexSetShift, countedStress, minStress, maxStress));
                i++;
            }
        }

        private (double, double) AddLeftLookingStresses(bool addPreviousData, int idx, ref int loopMax, double jMaxStress)
        {
            double maxStress;
            double minStress;
            if (addPreviousData)
            {
                if (_twoPreviousAssociatedStressRanges[idx].DataNotSet)
                {
                    throw new ApplicationException("RainFlowCycleCountingBy4PointExtended.AddToTheUnPairedAssociatedRanges - PreviousAssociatedStressRanges data not set.");
                }
                minStress = _twoPreviousAssociatedStressRanges[idx].MinStress;
                maxStress = _twoPreviousAssociatedStressRanges[idx].MaxStress;
                // Adding one to the bound makes the scan include jMax itself, since the stored
                // previous min and max did not yet cover the current point.
                loopMax = loopMax+1;
            }
            else
            {
                // Without previous data the envelope starts at the associated stress at jMax, and
                // the scan over jMin up to jMax-1 then widens it.
                maxStress = jMaxStress;
                minStress = maxStress;
            }
            return (minStress, maxStress);
        }

        private static void ComputeAssociatedRangeInCycle(ref double minStress, ref double maxStress, int jMin, int loopMax, int stressComponentIndex, IReadOnlyList<HotSpotFinalResult> hotSpotResults)
        {
            // The scan stops before loopMax: it includes the previous turning point and excludes
            // the current one unless loopMax was raised.
            for (int k = jMin; k < loopMax; k++)
            {
                // In Rainflow counting the two turning points constitute the smallest counted range.
                // If the associated stress components from the two turning points are not has high
                // as computed above using the Envelop or the Dynamic method, then continue.
                var associatedStress = hotSpotResults[k].StressComponents.ListA[stressComponentIndex];
                minStress = Math.Min(minStress, associatedStress);
                maxStress = Math.Max(maxStress, associatedStress);
            }
        }

        private void AddRightLookingStresses(int idx, double minStress, double maxStress)
        {
            // An empty stack means this is the first turning point, which has no left neighbour to
            // update.
            if (_unPairedAssociatedRanges[idx].Count() > 0)
            {
                _unPairedAssociatedRanges[idx].PeekLast(out ITurningPointAssociatedStresses lastPair);
                lastPair.UpdateRightStresses(minStress, maxStress);
            }
        }
        /// <summary>
        /// Update of associated stress ranges for downstream turning points seen by the last turning point
        /// </summary>
        /// <param name="hotSpotResults"></param>
        private void UpdateRightLookingCountForLastTurningPoint(IReadOnlyList<HotSpotFinalResult> hotSpotResults)
        {
            int i = 0;
            foreach (var stressComponentIndex in _associatedStressComponentIndices)
            {
                // Get size of stack. Only something to do if we have at least two and more in the stack as well
                // and if the fatigue check point should be varied.
                if (_unPairedAssociatedRanges[i].Count() > 0)
                {
                    if (_unPairedAssociatedRanges[i].Count() > 1)
                    {
                        UpdateRightLookingCountForLastTurningPoint2(i, stressComponentIndex, hotSpotResults);
                    }
                    else
                    {
                        _unPairedAssociatedRanges[i].PeekLast(out ITurningPointAssociatedStresses lastPair);
                        // A single point has no span to its right, so its right envelope collapses
                        // to its own counted stress.
                        lastPair.UpdateRightStresses(lastPair.CountedStress, lastPair.CountedStress);
                    }
                }
                i++;
            }

        }   

        void UpdateRightLookingCountForLastTurningPoint2(int idx, int stressComponentIndex, IReadOnlyList<HotSpotFinalResult> hotSpotResults)
        {
            // Get the two last turning points.
            _unPairedAssociatedRanges[idx].PeekTwo(out ITurningPointAssociatedStresses lastPairA, out ITurningPointAssociatedStresses lastPairB);

            // Determine if we are using lookahead, in which the from turning point is changed
            // a little. From the first turning point to its neighbour inwards by taking the mean
            // with the inwards point.
            var upDown = lastPairA.CountedStress >= lastPairB.CountedStress; // Up down cycle
            var from = lastPairA.CountedStress;
            if (_associatedStressRangeMethod == AssociatedStressRangeMethod.InPeriodAndLookAhead)
            {
                // With InPeriodAndLookAhead, the crossing level is the midpoint of the last two
                // counted stresses. For values 100 and 40, from is 70.
                from = (lastPairA.CountedStress + lastPairB.CountedStress) / 2;
            }

            // Determine index range and associated stress index.
            var firstIdx = lastPairB.TurningPointIndex - _indexSetShift;
            // The scan runs to the end of this series, because more of the span after the last
            // turning point may come in the next series.
            var lastIdx = hotSpotResults.Count - 1;

            // Compute maximum and minimum values of all the associated stress cycles.
            double maxRightStress = hotSpotResults[lastIdx].StressComponents.ListA[stressComponentIndex];
            double minRightStress = maxRightStress;

            for (int k = firstIdx; k < lastIdx; k++)
            {
                // In Rainflow counting the two turning points constitute the smallest counted range.
                // If it is not has high as computed above using the Envelop or the Dynamic method
                var associatedStress = hotSpotResults[k].StressComponents.ListA[stressComponentIndex];
                maxRightStress = Math.Max(maxRightStress, associatedStress);
                minRightStress = Math.Min(minRightStress, associatedStress);

                var countedStress = hotSpotResults[k].StressComponents.ListA[_countedStressComponentIndex];

                // The first sample where the counted stress passes from, in the direction that
                // moves back toward the previous point, is recorded once; later crossings do not
                // overwrite it.
                if ((from <= countedStress) && upDown ||
                    (from >= countedStress) && !upDown)
                {
                    if (!lastPairB.RightUpDownCrossingWasMet)
                    {
                        lastPairB.RightUpDownCrossingWasMet = true;
                        lastPairB.RightUpDownCrossingStressLevel = from;
                    }
                }

            }

            // Store the data
            lastPairB.UpdateRightStresses(minRightStress, maxRightStress);
        }

        private void StoreTwoPreviousAssociatedStressRanges()
        {
            int i = 0;
            foreach(var db in _unPairedAssociatedRanges)
            {
                // Stacks with fewer than two points leave the stored previous data unchanged, so
                // it may still be unset when the next series arrives.
                if (db.Count() > 1)
                {
                    db.PeekTwo(out ITurningPointAssociatedStresses a, out ITurningPointAssociatedStresses b);

                    // Only the right-looking envelopes are kept, because the next series continues
                    // to the right of these two points.
                    _twoPreviousAssociatedStressRanges[i].SetTurningPoints(
                            TurningPointAssociatedStressesFactory.Create(a.TurningPointIndex, a.CountedStress, a.RightMinStress, a.RightMaxStress), 
                            TurningPointAssociatedStressesFactory.Create(b.TurningPointIndex, b.CountedStress, b.RightMinStress, b.RightMaxStress)); 
                }
                i++;
            }

        }
        #endregion

        /// <summary>
        /// Assess the transition from one counting set to the next.
        /// </summary>
        /// <param name="peakAndValleyData"></param>
        /// <returns></returns>
        private bool AssessTheTransition(IPeakAndValleyData peakAndValleyData)
        {
            bool returnFlag = true;
            if (UnPairedTurningPoints.Count() > 1)
            {
                UnPairedTurningPoints.PeekTwo(out (int, double) beforeLastPoint, out (int, double) lastPoint);

                // A null first/second list is treated as a contract breach, not as an empty
                // series.
                List<(int, double)> firstAndSecondPoint = peakAndValleyData.FirstAndSecondPoint ?? throw new ArgumentNullException("peakAndValleyData.FirstAndSecondPoint");
                if (firstAndSecondPoint.Count == 2)
                {
                    AssessTheCases(peakAndValleyData, beforeLastPoint, lastPoint, firstAndSecondPoint[0], firstAndSecondPoint[1]);
                }
                else if (firstAndSecondPoint.Count == 1)
                {
                    // With a single point in the new series there is nothing to compare, so
                    // counting goes ahead unchanged.
                    return true;
                }
                else
                {
                    // An empty new series is skipped entirely.
                    return false;
                }
            }
            else
            {
                // After a first series, the residue always holds at least two turning points,
                // because Do4PointElimination never drops below three.
                throw new ApplicationException("RainFlowCycleCountingBy4Point.AssessTheTransition - Less than two turning points in the residual - Cannot happen error");
            }
            return returnFlag;
        }

        private void AssessTheCases(IPeakAndValleyData peakAndValleyData, 
                (int, double) beforeLastPoint, 
                (int, double) lastPoint, 
                (int, double) firstPoint, 
                (int, double) secondPoint)
        {
            // The names are misleading: this is true when the residue ends rising, and
            // firsPointLessThanSecond is true when the new series starts falling.
            var beforeLastPointLess = beforeLastPoint.Item2 <= lastPoint.Item2;
            var firsPointLessThanSecond = firstPoint.Item2 >= secondPoint.Item2;
            var returnFlag = true;

            // If the first new point continues the final trend, the last residual point is no
            // longer a turning point and is dropped from every stack. If it reverses the trend at
            // a lower level, the first new point is dropped instead.
            if (beforeLastPointLess && firsPointLessThanSecond)
            {
                if (firstPoint.Item2 >= lastPoint.Item2)
                {
                    returnFlag = false;
                    SetMaxMinOfLastTwoPoints();
                    // UnPairedTurningPoints and the associated stacks are popped together to keep
                    // their counts equal.
                    UnPairedTurningPoints.PopLast();
                    PopLastPointOffTheAssociatedStack();
                }
                else
                {
                    peakAndValleyData.RemoveFirstPoint();
                }
            }

            if (beforeLastPointLess && !firsPointLessThanSecond) 
            {
                if (firstPoint.Item2 >= lastPoint.Item2)
                {
                    returnFlag = false;
                    SetMaxMinOfLastTwoPoints();
                    UnPairedTurningPoints.PopLast();
                    PopLastPointOffTheAssociatedStack();
                    peakAndValleyData.RemoveFirstPoint();
                }
            }

            if (!beforeLastPointLess && firsPointLessThanSecond)
            {
                if (firstPoint.Item2 <= lastPoint.Item2)
                {
                    returnFlag = false;
                    SetMaxMinOfLastTwoPoints();
                    UnPairedTurningPoints.PopLast();
                    PopLastPointOffTheAssociatedStack();
                    peakAndValleyData.RemoveFirstPoint();
                }
            }

            if (!beforeLastPointLess && !firsPointLessThanSecond)
            {
                if (firstPoint.Item2 > lastPoint.Item2)
                {
                    peakAndValleyData.RemoveFirstPoint();
                }
                else
                {
                    returnFlag = false;
                    SetMaxMinOfLastTwoPoints();
                    UnPairedTurningPoints.PopLast();
                    PopLastPointOffTheAssociatedStack();
                }
            }

            // When no residual point was dropped, only the last stored point's envelope is
            // extended.
            if (returnFlag)
            {
                SetMaxMinOfLastPoint();
            }
        }

        private void PopLastPointOffTheAssociatedStack()
        {
            // Then update of last point in associated stresses
            foreach(var stack in _unPairedAssociatedRanges)
            {
                // Every component stack loses its last point, mirroring
                // UnPairedTurningPoints.PopLast.
                stack.PopLast();
            }
        }

        private void SetMaxMinOfLastPoint()
        {
            foreach (var prev in _twoPreviousAssociatedStressRanges)
            {
                if (prev.DataNotSet)
                {
                    throw new ApplicationException("RainFlowCycleCountingBy4PointExtended.SetMaxMinOfLastPoint - PreviousAssociatedStressRanges data not set.");
                }
                prev.MaxMinOfLastPoint();

            }
        }

        private void SetMaxMinOfLastTwoPoints()
        {
            foreach(var prev in _twoPreviousAssociatedStressRanges)
            {
                if (prev.DataNotSet)
                {
                    throw new ApplicationException("RainFlowCycleCountingBy4PointExtended.SetMaxMinOfLastTwoPoints - PreviousAssociatedStressRanges data not set.");
                }
                prev.MaxMinOfLastTwoPoints();
            }
        }

        private void UpdateRanges(List<List<ValueTuple<double>>> listOfAssociatedRanges)
        {
            // Here we store the ranges.
            int i = 0;
            foreach (var associatedRange in listOfAssociatedRanges)
            {
                foreach (ValueTuple<double> tempRange in associatedRange)
                {
                    // The i-th buffered list maps to AssociatedRanges[i], in constructor order.
                    AssociatedRanges[i].Add(tempRange.Item1);
                }
                i++;
            }
        }

        private void AddToAssociatedRangesAndPopStacks(IReadOnlyList<List<ValueTuple<double>>> listOfAssociatedRanges, IReadOnlyList<HotSpotFinalResult> hotSpotResults)
        {
            int i = 0;
            foreach (var pointDB in _unPairedAssociatedRanges)
            {
                // In Peek order point2 is the newest entry and point1Amp the oldest. point1 and
                // point2Amp are the inner pair being counted, so the cycle's base range comes from
                // point2Amp.
                pointDB.Peek(out ITurningPointAssociatedStresses point2, out ITurningPointAssociatedStresses point1, out ITurningPointAssociatedStresses point2Amp, out ITurningPointAssociatedStresses point1Amp);
                double maxSE = point2Amp.MaxStress;
                double minSE = point2Amp.MinStress;

                if (_associatedStressRangeMethod == AssociatedStressRangeMethod.LookAhead)
                {
                    AddToTheUnPairedAssociatedRangesLookAhead(ref minSE, ref maxSE, 
                        point1, point1Amp, point2Amp, 
                        _associatedStressComponentIndices[i], 
                        hotSpotResults);
                }
                else if (_associatedStressRangeMethod == AssociatedStressRangeMethod.InPeriodAndLookAhead)
                {
                    AddToTheUnPairedAssociatedRangesPeriod(ref minSE, ref maxSE, 
                        point2, point1, point2Amp, point1Amp, 
                        _associatedStressComponentIndices[i], 
                        hotSpotResults);
                }

                listOfAssociatedRanges[i].Add(new ValueTuple<double>(Math.Abs(maxSE - minSE)));

                // The envelopes of the two removed inner points are merged into their outer
                // neighbours. This keeps the spans around the removed cycle inside the remaining
                // residue.
                if (_associatedStressRangeMethod == AssociatedStressRangeMethod.Period)
                {
                    //----- Update right looking stresses
                    point1Amp.UpdateStresses(point1.MinStress, point1.MaxStress);
                    point2.UpdateRightStresses(point2Amp.RightMinStress, point2Amp.RightMaxStress);
                }
                else
                {
                    //----- Update both left and right
                    point1Amp.UpdateStresses(point1.MinStress, point1.MaxStress);
                    point1Amp.UpdateStresses(point2Amp.MinStress, point2Amp.MaxStress);
                    point2.UpdateRightStresses(point1.RightMinStress, point1.RightMaxStress);
                    point2.UpdateRightStresses(point2Amp.RightMinStress, point2Amp.RightMaxStress);
                }
                // One Pop here matches the single Pop on UnPairedTurningPoints, which removes both
                // middle points.
                pointDB.Pop();
                i++;
            }
        }

        void AddToTheUnPairedAssociatedRangesPeriod(ref double minStressAssoc, ref double maxStressAssoc,
                                              ITurningPointAssociatedStresses point2,
                                              ITurningPointAssociatedStresses point1,
                                              ITurningPointAssociatedStresses point2Amp,
                                              ITurningPointAssociatedStresses point1Amp,
                                              int associatedStressComponentIndex,
                                              IReadOnlyList<HotSpotFinalResult> hotSpotResults)
        {
            // Get index of last two elements of the counting.
            var idx1 = point1Amp.TurningPointIndex - _indexSetShift;
            // The oldest point of the window must lie in the current series. A negative index
            // would mean the residue holds a point older than the current series.
            if (idx1 < 0)
            {
                throw new ApplicationException("RainFlowCycleCountingBy4PointExtended.AddToTheUnPairedAssociatedRangesPeriod - d index less than zero - cannot happen error");
            }

            var idx2 = point2Amp.TurningPointIndex - _indexSetShift;
            // A point from an earlier series is clamped to local index 0, and its stored right
            // envelope stands in for the samples that are no longer available.
            if (idx2 < 0)
            {
                idx2 = 0;
                maxStressAssoc = Math.Max(maxStressAssoc, point2Amp.RightMaxStress);
                minStressAssoc = Math.Min(minStressAssoc, point2Amp.RightMinStress);
            }

            var idx3 = point1.TurningPointIndex - _indexSetShift;
            if (idx3 < 0)
            {
                idx3 = 0;
                maxStressAssoc = Math.Max(maxStressAssoc, point1.MaxStress);
                minStressAssoc = Math.Min(minStressAssoc, point1.MinStress);
            }

            var idx0 = Math.Max(0, point2.TurningPointIndex - _indexSetShift);

            // The forward and backward scans stop where the counted stress crosses the mid level
            // of the cycle. For counted stresses 120 and 20, the level is 70.
            var from = (point1.CountedStress + point2Amp.CountedStress) / 2;
            var upDown = point1.CountedStress >= point2Amp.CountedStress;

            ComputeAssociatedRangeForward(ref minStressAssoc, ref maxStressAssoc, upDown, from, 
                idx2, idx1, _countedStressComponentIndex, 
                associatedStressComponentIndex,
                hotSpotResults);

            ComputeAssociatedRangeBackward(ref minStressAssoc, ref maxStressAssoc, upDown, from, 
                idx0, idx3,  _countedStressComponentIndex,
                associatedStressComponentIndex,
                hotSpotResults);

            // The merged envelope is written back to both inner points before
            // AddToAssociatedRangesAndPopStacks merges them outward.
            point1.UpdateStresses(minStressAssoc, maxStressAssoc);
            point2Amp.UpdateRightStresses(minStressAssoc, maxStressAssoc);
        }

        void AddToTheUnPairedAssociatedRangesLookAhead(ref double minStressAssoc, ref double maxStressAssoc,
                                              ITurningPointAssociatedStresses point1,
                                              ITurningPointAssociatedStresses point1Amp,
                                              ITurningPointAssociatedStresses point2Amp,
                                              int associatedStressComponentIndex,
                                              IReadOnlyList<HotSpotFinalResult> hotSpotResults)
        {
            // Get index of last two elements of the counting.
            var idx1 = point1Amp.TurningPointIndex - _indexSetShift;
            if (idx1 < 0)
            {
                throw new ApplicationException("RainFlowCycleCountingBy4PointExtended.AddToTheUnPairedAssociatedRangesLookAhead - d index less than zero - cannot happen error");
            }

            var idx2 = point2Amp.TurningPointIndex - _indexSetShift;
            if (idx2 < 0)
            {
                idx2 = 0;
                maxStressAssoc = Math.Max(maxStressAssoc, point2Amp.RightMaxStress);
                minStressAssoc = Math.Min(minStressAssoc, point2Amp.RightMinStress);
            }

            // Compute maximum and minimum values of all the cycles.
            var upDown = point1.CountedStress >= point2Amp.CountedStress;
            ComputeAssociatedRangeForward(ref minStressAssoc, ref maxStressAssoc, upDown,
                point1.CountedStress, idx2, idx1, _countedStressComponentIndex, associatedStressComponentIndex, hotSpotResults);

            point2Amp.UpdateRightStresses(minStressAssoc, maxStressAssoc);
        }

        static void ComputeAssociatedRangeForward(ref double minStressAssoc, ref double maxStressAssoc, bool upwardCycle,
                                double forwardStressLevel, 
                                int cIdx, int dIdx,
                                int stressComponentCountedIndex, int stressComponentAssocIndex,
                                IReadOnlyList<HotSpotFinalResult> hotSpotResults)
        {
            if (upwardCycle)
            {
                // The scan is bounded by dIdx inclusive and by the series end, and it stops at the
                // first sample past the level. Only the contiguous stretch next to the cycle start
                // contributes.
                for (int hotPointIndex = cIdx; hotPointIndex < Math.Min(dIdx + 1, hotSpotResults.Count); hotPointIndex++)
                {
                    var countedStress = hotSpotResults[hotPointIndex].StressComponents.ListA[stressComponentCountedIndex];
                    if (countedStress <= forwardStressLevel)
                    {
                        var associatedStress = hotSpotResults[hotPointIndex].StressComponents.ListA[stressComponentAssocIndex];
                        maxStressAssoc = Math.Max(maxStressAssoc, associatedStress);
                        minStressAssoc = Math.Min(minStressAssoc, associatedStress);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                for (int hotPointIndex = cIdx; hotPointIndex < Math.Min(dIdx + 1, hotSpotResults.Count); hotPointIndex++)
                {
                    var countedStress = hotSpotResults[hotPointIndex].StressComponents.ListA[stressComponentCountedIndex];
                    if (countedStress >= forwardStressLevel)
                    {
                        var associatedStress = hotSpotResults[hotPointIndex].StressComponents.ListA[stressComponentAssocIndex];
                        maxStressAssoc = Math.Max(maxStressAssoc, associatedStress);
                        minStressAssoc = Math.Min(minStressAssoc, associatedStress);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        static void ComputeAssociatedRangeBackward(ref double minStressAssoc, ref double maxStressAssoc, bool upwardCycle,
                        double backwardStressLevel,
                        int aIdx, int bIdx,
                        int stressComponentCountedIndex, int stressComponentAssocIndex,
                        IReadOnlyList<HotSpotFinalResult> hotSpotResults)
        {
            if (upwardCycle)
            {
                // The scan runs backward from bIdx to aIdx inclusive and stops at the first sample
                // on the wrong side of the level.
                for (int hotPointIndex = bIdx; hotPointIndex >= aIdx; hotPointIndex--)
                {
                    var countedStress = hotSpotResults[hotPointIndex].StressComponents.ListA[stressComponentCountedIndex];
                    if (countedStress >= backwardStressLevel)
                    {
                        var associatedStress = hotSpotResults[hotPointIndex].StressComponents.ListA[stressComponentAssocIndex];
                        maxStressAssoc = Math.Max(maxStressAssoc, associatedStress);
                        minStressAssoc = Math.Min(minStressAssoc, associatedStress);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                for (int hotPointIndex = bIdx; hotPointIndex >= aIdx; hotPointIndex--)
                {
                    var countedStress = hotSpotResults[hotPointIndex].StressComponents.ListA[stressComponentCountedIndex];
                    if (countedStress <= backwardStressLevel)
                    {
                        var associatedStress = hotSpotResults[hotPointIndex].StressComponents.ListA[stressComponentAssocIndex];
                        maxStressAssoc = Math.Max(maxStressAssoc, associatedStress);
                        minStressAssoc = Math.Min(minStressAssoc, associatedStress);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
    }
}
