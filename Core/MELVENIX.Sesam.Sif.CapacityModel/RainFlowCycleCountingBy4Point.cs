/*
 * Reduces a load history to rainflow cycles using the four-point method. Turning points from
 * PeakAndValleyCompression are pushed onto a residual stack. Whenever the inner pair of the top
 * four points lies within the outer pair, that pair is recorded as a full cycle, with its range
 * and its original sample indices, and is popped. Long histories can be fed in chunks through
 * Count, which first merges the boundary between the kept residual and the new chunk. CountFinal
 * must follow the last chunk to turn the leftover residual into cycles. Cycles and CycleIndices
 * accumulate across all calls.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MathNet.Numerics;
using System;
using System.Collections.Generic;
using System.Linq;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel
{

    /// <summary>
    ///     It enables reduction of a random load signal to a histogram by counting cycles 
    ///   Usage:
    /// 1.	Create an Instance of this class
    /// 2.	Call Count()
    /// 3.	Retrieve the Results with the methods provided
    /// </summary>
    public class RainFlowCycleCountingBy4Point: IRainflowCycleCount, IRainflowCycleCounter
    {

        #region Constructors 
        /// <summary>
        /// Starts with empty peak-and-valley information and an empty residual stack, so the first
        /// Count call must pass isNotTheFirstSeries as false; AssessTheTransition throws while the
        /// stack holds fewer than two points.
        /// </summary>
        public RainFlowCycleCountingBy4Point()
        {
            PeakAndValleyInformation = PeakAndValleyInformationFactory.Create();
            UnPairedTurningPoints = new RfcStack<(int,double)>();
            Cycles = new List<(double Mean, double Range)>();
            CycleIndices = new List<(int Start, int End)>();
            AssociatedRanges = new List<List<double>>();
        }

        /// <summary>
        /// Constructor. Creates an instance of the Rainflow class and invokes the Rainflow counting method.
        /// </summary>
        /// <param name="timeSeries">List containing the load history. </param>
        public RainFlowCycleCountingBy4Point(List<double> timeSeries, bool addFirstPoint = false, ResidualStrategy residualStrategy = ResidualStrategy.Cd2024 ) :this()
        {
            // Indices run 0..n-1, so every cycle index recorded later is a position in timeSeries
            // itself.
            var timeSeriesIndex = Enumerable.Range(0, timeSeries.Count).ToList();
            var peakAndValleyData = PeakAndValleyCompression.ComputePeaksAndValleys(timeSeries, timeSeriesIndex, addFirstPoint);
            PeakAndValleyInformation = peakAndValleyData.PeakAndValleyInformation;
            // The whole history is counted in one pass, so no boundary merge is needed; CountFinal
            // then closes the residual with the chosen strategy.
            Do4PointCount(peakAndValleyData);
            CountFinal(residualStrategy);
        }

        #endregion

        #region Public Methods

        public virtual void Count(IPeakAndValleyData peakAndValleyData, RdstressCompRef countedStressComponent, List<RdstressCompRef> associatedStressComponents, IReadOnlyList<HotSpotFinalResult> hotSpotResults, bool isNotTheFirstSeries = false)
        {
          throw new NotImplementedException("RainFlowCycleCountingBy4Point.Count");
        }

        public virtual void Count(IPeakAndValleyData peakAndValleyData, List<Queue<ITurningPointAssociatedStresses>> peakAndValleyAssociatedData)
        {
            throw new NotImplementedException("RainFlowCycleCountingBy4Point.Count");
        }


        /// <summary>
        /// Returns only the cycle indices found in this chunk, while also appending them to
        /// CycleIndices and the ranges to Cycles; unclosed turning points stay on the stack for the
        /// next chunk or for CountFinal.
        /// </summary>
        public List<(int, int)> Count(IPeakAndValleyData peakAndValleyData, bool isNotTheFirstSeries = false)
        {
            var cycleIndices = new List<(int Start, int End)>();

            if (isNotTheFirstSeries)
            {
                // When FirstAndSecondPoint holds neither one nor two points, the whole chunk is
                // dropped: nothing is accumulated or counted and an empty list is returned.
                var ok = AssessTheTransition(peakAndValleyData);
                if (!ok)
                    return cycleIndices;
            }

            PeakAndValleyInformation.Accumulate(peakAndValleyData.PeakAndValleyInformation);
            return Do4PointCount(peakAndValleyData);

        }
         
        public virtual void CountFinal(ResidualStrategy residualStrategy = ResidualStrategy.Cd2024)
        {           
            // A residual of two or fewer points is left on the stack uncounted. The index list
            // built below is discarded because the cycles are already stored in Cycles and
            // CycleIndices.
            if (UnPairedTurningPoints.Count() > 2 && residualStrategy != ResidualStrategy.None)
            {
                GetAsymmetricRainFlowCycleIndices(residualStrategy    );
            }
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// unpaired Turning Points are those stored in the under the template 'Residual by Point'
        /// </summary>
        public IRfcStack<(int, double)> Residual => UnPairedTurningPoints;


        public virtual List<IRfcStack<ITurningPointAssociatedStresses>> ResidualAssociated => throw new NotImplementedException("RainFlowCycleCountingBy4Point.ResidualAssociated") ;

        /// <summary>
        /// Peak and Valley Information
        /// </summary>
        public IPeakAndValleyInformation PeakAndValleyInformation { get; }

        /// <summary>
        /// Number of Cycles discovered
        /// </summary>
        public int NumberOfCycles => Cycles.Count;

        /// <summary>
        /// Set of all Cycles as mean and Range
        /// </summary>
        public List<(double, double)> Cycles { get; set; }
        public List<(int, int)> CycleIndices { get; }
        public List<List<double>> AssociatedRanges { get; }


        protected readonly IRfcStack<(int,double)> UnPairedTurningPoints;
        #endregion

        /// <summary>
        /// Major simplifications compared to Wang-Brown
        /// </summary>
        /// <param name="residualStrategy"></param>
        /// <returns></returns>
        protected List<(int Start, int End)> GetAsymmetricRainFlowCycleIndices(ResidualStrategy residualStrategy)
        {
            var cycleIndices = new List<(int Start, int End)>();
            // Any strategy other than these two adds no cycles and returns an empty list, leaving
            // the residual untouched.
            switch (residualStrategy)
            {
                case ResidualStrategy.UnPairedTurningPoints:

                    cycleIndices.AddRange( ComputeUnPairedHalfCyclesFromTurningPoints());
                    break;
                case ResidualStrategy.Cd2024:

                    cycleIndices.AddRange(HandleUnPairedTurningPointsCd());
                    break;

            }
            return cycleIndices;
        }

        protected void UpdateCycles(List<(double pointB, double pointC)> asymmetricRainFlowCycles)
        {

            foreach (var cycle in asymmetricRainFlowCycles)
            {
                var pointB = cycle.pointB;
                var pointC = cycle.pointC;
                // The first element is a cycle weight, 1.0 for these full cycles against 0.5 for
                // residual half cycles; with B = 5 and C = 2 the entry is (1.0, 3).
                Cycles.Add((1.0d, Math.Abs(pointC - pointB)));
            }
        }

        /// <summary>
        /// Joins the residual's last two points with the new chunk's first two points so the
        /// sequence still alternates; returns true when counting may go on.
        /// </summary>
        private bool AssessTheTransition(IPeakAndValleyData peakAndValleyData)
        {
            if (UnPairedTurningPoints.Count() > 1)
            {
                UnPairedTurningPoints.PeekTwo(out var beforeLastPoint, out var lastPoint);
                // A missing FirstAndSecondPoint is an error, while a single point needs no merge
                // and counting proceeds.
                var pointsForComparison = peakAndValleyData.FirstAndSecondPoint ?? throw new ArgumentNullException("peakAndValleyData.FirstAndSecondPoint");
                if (pointsForComparison.Count == 2)
                {
                    AssessTheCases(peakAndValleyData, beforeLastPoint, lastPoint, pointsForComparison[0], pointsForComparison[1]);
                    return true;
                }
                else if (pointsForComparison.Count == 1)
                {
                    return true;
                }

                return false;
            }
             
            // A continuing series needs at least two residual points to judge the boundary
            // direction; reaching here means Count was called with isNotTheFirstSeries on a fresh
            // or exhausted stack.
            throw new System.ApplicationException("RainFlowCycleCountingBy4Point.AssessTheTransition - Less than two turning points in the residual - Cannot happen error");
        }

        /// <summary>
        /// This needs to stay aligned with PeakAndValleyCompression.Compress but some of the points are removed while
        /// in this class we simply use the compress function to eliminate the maximum number of points
        /// </summary>
        /// <param name="peakAndValleyData"></param>
        /// <param name="beforeLastPoint"></param>
        /// <param name="lastPoint"></param>
        /// <param name="firstPoint"></param>
        /// <param name="secondPoint"></param>
        private void AssessTheCases(IPeakAndValleyData peakAndValleyData, (int locIdx, double locVal) beforeLastPoint, (int locIdx, double locVal) lastPoint, (int, double) firstPoint, (int, double) secondPoint)
        {
            // isIncrease means the residual ends at a peak and isDescrease means the chunk starts
            // at a peak; equal values count as both.
            var isIncrease = beforeLastPoint.locVal <= lastPoint.locVal;
            var isDescrease = firstPoint.Item2 >= secondPoint.Item2;

            if (isIncrease && isDescrease)
            {
                // Two adjacent peaks keep only the higher one: residual 2,7 and chunk 9,3 drop 7,
                // leaving 2,9,3.
                if (firstPoint.Item2 >= lastPoint.locVal)
                {
                    UnPairedTurningPoints.PopLast();
                }
                else
                {
                    peakAndValleyData.RemoveFirstPoint();
                }
            }

            if (isIncrease && !isDescrease)
            {
                // A rising run through the seam removes both middle points: residual 2,7 and chunk
                // 8,12 become 2,12. If the chunk starts below 7, the points already alternate.
                if (firstPoint.Item2 >= lastPoint.locVal)
                {
                    UnPairedTurningPoints.PopLast();
                    peakAndValleyData.RemoveFirstPoint();
                }
            }

            if (!isIncrease && isDescrease)
            {
                // A falling run through the seam: residual 9,3 and chunk 2,0 become 9,0.
                if (firstPoint.Item2 <= lastPoint.locVal)
                {
                    //lastPoint is now relative only to stack - the absolute location is no longer relevant
                    UnPairedTurningPoints.PopLast();
                    peakAndValleyData.RemoveFirstPoint();
                }
            }

            if (!isIncrease && !isDescrease)
            {
                // Two adjacent valleys keep the lower one: residual 9,3 and chunk 4,8 drop 4,
                // leaving 9,3,8.
                if (firstPoint.Item2 > lastPoint.locVal )
                {
                    peakAndValleyData.RemoveFirstPoint();
                }
                else
                {
                    UnPairedTurningPoints.PopLast();                   
                }
            }
        }

        /// <summary>
        /// Performs the counting when all is OK
        /// </summary>
        /// <param name="peakAndValleyData"></param>
        private List<(int Start, int End)> Do4PointCount(IPeakAndValleyData peakAndValleyData)
        {
            var asymmetricRainFlowCycles = new List<(double pointB, double pointC)>();
            var cycleIndices = new List<(int Start, int End)>();

            // Turning points are pushed one at a time, and the stack is reduced after each push so
            // every closed cycle is taken as soon as it appears.
            for (var j = 0; j < peakAndValleyData.PeaksAndValleys.Count; j++)
            {
                UnPairedTurningPoints.Push((peakAndValleyData.PeaksAndValleysIndex[j],peakAndValleyData.PeaksAndValleys[j]));
                // The four-point test needs four points; the loop stops when the inner pair is not
                // enclosed by its neighbours.
                while (UnPairedTurningPoints.Count() > 3)
                {
                    UnPairedTurningPoints.Peek(out var pointA, out var pointB, out var pointC, out var pointD);
                    var flag = false;
                    // For B = 5, C = 2, A = 0, D = 6: A > C and B > D are both false, so the range
                    // 3 is enclosed and counted.
                    if (pointB.Item2 >= pointC.Item2)
                    {
                        if (pointA.Item2 > pointC.Item2 || pointB.Item2 > pointD.Item2)
                        {
                            break;
                        }
                        else
                        {
                            flag = true;
                        }
                    }

                    if (pointB.Item2 < pointC.Item2)
                    {
                        if (pointA.Item2 < pointC.Item2 || pointB.Item2 < pointD.Item2)
                        {
                            break;
                        }
                        else
                        {
                            flag = true;
                        }
                    }

                    if (flag)
                    {
                        // Values and sample indices of B and C are stored in matching order, so
                        // Cycles and CycleIndices stay aligned entry for entry.
                        asymmetricRainFlowCycles.Add((pointB.Item2, pointC.Item2));
                        cycleIndices.Add((pointB.Item1, pointC.Item1));
                        // After the pop the loop re-checks the new top four points, since removing
                        // a cycle can close another.
                        UnPairedTurningPoints.Pop();
                    }
                }
            }

            CycleIndices.AddRange(cycleIndices);
            UpdateCycles(asymmetricRainFlowCycles);
            return cycleIndices;
        }


        /// <summary>
        ///  Count all cycles including the last ones using the compounded data at the end
        ///  
        /// </summary>
        /// <returns></returns>
        private List<(int Start, int End)> HandleUnPairedTurningPointsCd()
        {
            var indices = new List<int>();
            var values = new List<double>();
            // Copies the residual's indices and values in the order given by ToList before the
            // stack is cleared.
            foreach (var residualPeakAndValley in UnPairedTurningPoints.ToList())
            {
                indices.Add(residualPeakAndValley.Item1);
                values.Add(residualPeakAndValley.Item2);
            }

            // The residual is appended to itself. Cycles that close across the repeat become full
            // cycles, and the repeated indices still point to the original samples.
            var indicesByTwo = new List<int>();
            indicesByTwo.AddRange(indices);
            indicesByTwo.AddRange(indices);

            var valuesByTwo = new List<double>();
            valuesByTwo.AddRange(values);
            valuesByTwo.AddRange(values);

            UnPairedTurningPoints.Clear();
            // The doubled sequence is recompressed with addFirstPoint set before counting.
            // Whatever the count leaves stays on the stack as the final residual.
            var peakAndValleyData = PeakAndValleyCompression.ComputePeaksAndValleys(valuesByTwo, indicesByTwo, true);

            // The counting runs directly, skipping the boundary merge, since the stack has just been
            // cleared and AssessTheTransition would throw, and the residual information is already accumulated.
            var cyclesIndices =  Do4PointCount(peakAndValleyData);

            return cyclesIndices;
        }


        /// <summary>
        /// Count residual cycles using UnPaired Turning points out of Count
        /// </summary>        
        /// <returns>Start and end indices of the half cycles</returns>
        private List<(int Start, int End)> ComputeUnPairedHalfCyclesFromTurningPoints()
        {
            // UnPaired turning point
            var unPairedTurningPointList = UnPairedTurningPoints.ToList();
            var cyclesByUnPairedTurningPointList = new List<(int Start, int End)>();

            // Each pair of neighbouring residual points gives one half cycle of weight 0.5;
            // residual 0,10,4 yields ranges 10 and 6, so n points give n-1 half cycles.
            for (var j = 0; j < unPairedTurningPointList.Count - 1; j++)
            {
                Cycles.Add((0.5, Math.Abs(unPairedTurningPointList[j].Item2 - unPairedTurningPointList[j + 1].Item2)));
                cyclesByUnPairedTurningPointList.Add((unPairedTurningPointList[j].Item1, unPairedTurningPointList[j + 1].Item1));
            }
            CycleIndices.AddRange(cyclesByUnPairedTurningPointList);
            // Emptying the stack means a second CountFinal finds no residual and adds nothing.
            UnPairedTurningPoints.Clear();
            return cyclesByUnPairedTurningPointList;
        }

       
    }
}
