/*
 * Resamples per-node seismic time series onto a uniform time grid from 0 to a simulation end, and
 * records validation errors along the way. Interpolate checks that the data file exists and
 * defaults the step. Then, for each node key in Cards, it compares start and end times with the
 * first node, checks that the series starts at 0, calls InterpolateCards and trims the result.
 * InterpolateCards walks the input cards pairwise and asks InterpolateLoads for a linearly
 * interpolated record at each grid time. Errors go to the caller-supplied Errors list through
 * AddError, and a start or end time error does not stop interpolation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using MELVENIX.Sesam.Wind.Helpers.Math;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.NewDataMerger.Validation;

namespace MELVENIX.Sesam.Wind.NewDataMerger.Seismic;
using static MELVENIX.Sesam.Wind.NewDataMerger.Validation.LoadsValidationError;

/// <summary>
/// Will interpolate the cards. If cards are read from a Wind file, this will also check if the file is valid
/// </summary>
public class CardInterpolator
{
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
    /// <summary>
    /// Input cards keyed by node id; each list is read in stored order, and its first and last
    /// entries are taken as that node's start and end times.
    /// </summary>
    public Dictionary<int, List<BNDispl>> Cards { get; set; }
    public string DataFile { get; set; }
    /// <summary>
    /// Time increment of the output grid; Interpolate replaces a value below 1e-13 with 0.01, which
    /// changes this property.
    /// </summary>
    public double SimulationStep { get; set; }
    /// <summary>
    /// Last time the output grid must reach; it also caps how many cards each node produces.
    /// </summary>
    public double SimulationEnd { get; set; }
    public bool UsePrescribedSeismicDisplacements { get; set; }
    public bool NodeIdsInFile { get; set; }
    /// <summary>
    /// Must be assigned before Interpolate runs, because AddError appends to it without creating
    /// it.
    /// </summary>
    public List<LoadsValidationError> Errors { get; set; }

    /// <summary>
    /// Interpolate cards
    /// </summary>
    /// <returns></returns>
    public List<BNDispl> Interpolate()
    {
        if (!File.Exists(DataFile))
        {
            // A missing file is reported under node number 0 and gives an empty result without
            // Cards being looked at.
            AddError(LoadsValidationErrorType.FileNotFound, 0 );
            return new List<BNDispl>();
        }
        if (Log.IsDebugEnabled)
        {
            Log.Debug(MethodBase.GetCurrentMethod()?.Name + $"(seismicAccelerationDataFile: {DataFile})");
        }

        var result = new List<BNDispl>();
        if (SimulationStep < 1e-13) SimulationStep = 0.01;
        // Number of grid points from 0 to SimulationEnd inclusive; for example, end 10 and step
        // 0.01 give 1000 + 1 = 1001.
        int maxNumberOfInterpolatedCards = System.Convert.ToInt32(Math.Round(this.SimulationEnd / SimulationStep, MidpointRounding.AwayFromZero)) + 1;
        try
        {
            if (this.Cards == null || this.Cards.Count == 0)
            {
                return result;
            }

            // The first node visited sets the reference start and end times that every later node
            // is compared with.
            double startOfCurrent = 0.0;
            double endOfCurrent = 0.0;
            bool isFirst = false;
            int noOfNodes = this.Cards.Keys.Count;
            foreach (int nodeId in this.Cards.Keys)
            {
                if (!isFirst)
                {
                    startOfCurrent = this.Cards[nodeId].First().Time;
                    endOfCurrent = this.Cards[nodeId].Last().Time;
                    isFirst = true;
                }
                else if (Basics.NotEqual(startOfCurrent, this.Cards[nodeId].First().Time) || Basics.NotEqual(this.Cards[nodeId].Last().Time, endOfCurrent))
                {
                    AddError(LoadsValidationErrorType.StartEndMultipleNodesNotEqual, nodeId, noOfNodes);
                }

                // A start time further than 1e-13 from 0 is reported, but the node is still
                // interpolated.
                if (!Basics.IsZero(this.Cards[nodeId].First().Time, 1E-13))
                {
                    AddError(LoadsValidationErrorType.FirstValueNotZero, nodeId, noOfNodes);
                }

                var bnLoads = this.Cards[nodeId];
                var interpolatedList = InterpolateCards(nodeId, bnLoads, UsePrescribedSeismicDisplacements, SimulationStep, SimulationEnd);

                // The last time step in the interpolated list may be slightly larger than the requested end time,
                // so the list is trimmed to end at the simulation end.
                if (interpolatedList.Count > maxNumberOfInterpolatedCards)
                {
                    // Before cutting, the cap is raised while the card at the cap position is
                    // still earlier than SimulationEnd, so the kept list reaches the end time when
                    // the accumulated steps fall short of it.
                    while (interpolatedList[maxNumberOfInterpolatedCards - 1].Time < SimulationEnd && maxNumberOfInterpolatedCards < interpolatedList.Count)
                    {
                        maxNumberOfInterpolatedCards++;
                    }
                    interpolatedList = interpolatedList.Take(maxNumberOfInterpolatedCards).ToList();
                }

                Log.Info($"Interpolate nodes: NodeId {nodeId}, initial cards: {bnLoads.Count}, after interpolation: {interpolatedList.Count}");
                result.AddRange(interpolatedList);
            }
        }
        catch (Exception e)
        {
            Log.Error("Interpolate Exception: ", e);
            // The exception is logged and rethrown unchanged, so errors already added to Errors
            // remain for the caller.
            throw;
        }

        return result;
    }


    /// <summary>
    /// Interpolate a node. In this case, only uniform interpolation
    /// </summary>
    private static List<BNDispl> InterpolateCards(int nodeId, List<BNDispl> cardsForNodeId, bool isDisplacement, double increment, double stopTime)
    {
        if (cardsForNodeId == null) return new List<BNDispl>();
        var interpolatedList = new List<BNDispl>();
        // Card ids are numbered from 1 in output order, separately for each node.
        int cardId = 1;
        double time = 0.0;
        int index = 0;
        BNDispl currentRecord = null;
        BNDispl second = null;

        // Use Limit to avoid comparions of floating point values
        while (time <= stopTime + 0.00001 && index < cardsForNodeId.Count)
        {
            // The outer loop ends once time passes stopTime by more than 1e-5 or all input cards
            // are used, so a short input yields fewer cards than the grid holds.
            BNDispl first;

            // The first pass creates card 1 from the first input record, so the output starts at
            // the first input time; later passes take the previous upper bound as the new lower
            // bound.
            if (null == currentRecord)
            {
                currentRecord = BNDisplFactory.GetInstance(cardId++, isDisplacement, nodeId, cardsForNodeId[0].TimeRecord);
                first = currentRecord;
            }
            else
            {
                first = second;
            }

            // Each outer pass advances one input card, making [first, second] the next interval to
            // fill.
            second = cardsForNodeId[index++];

            // Handle first time
            if (interpolatedList.Count == 0)
            {
                // After the start card is added, time moves to the first step and first is set to
                // second, so this pass's interval is the single point at the first input time and
                // the inner loop normally adds nothing.
                interpolatedList.Add(currentRecord);
                time = Basics.DoubleAdd(time, increment);
                first = second;
            }

            // Interpolate all time steps within the current interval
            while (first.TimeRecord.Time - 0.00001 <= time && time <= second.TimeRecord.Time + 0.00001)
            {
                // Grid times within 1e-5 of the interval ends count as inside it. For example,
                // input at 0, 0.5 and 1.0 with step 0.25 and stop 1.0 yields cards 1 to 5 at 0,
                // 0.25, 0.5, 0.75 and 1.0; time moves past 0.5 before the next interval, so 0.5 is
                // not added twice.
                interpolatedList.Add(BNDisplFactory.GetInstance(cardId++, isDisplacement, nodeId, InterpolateLoads(first, second, time)));
                time = Basics.DoubleAdd(time, increment);
            }
        }

        // A last time within 1e-5 of stopTime is set exactly to stopTime, removing drift from
        // repeated addition.
        if (Basics.NearlyEqual(interpolatedList.Last().Time, stopTime, 0.00001))
        {
            interpolatedList.Last().TimeRecord.Time = stopTime;
        }

        return interpolatedList;
    }


    /// <summary>
    /// Interpolate loads of a specific type
    /// </summary>
    /// <param name="previousBnLoad">the load when start time</param>
    /// <param name="nextBnLoad">the load when end time</param>
    /// <param name="time">The time to interpolate to</param>
    /// <returns></returns>
    private static TimeRecord InterpolateLoads(BNDispl previousBnLoad, BNDispl nextBnLoad, double time)
    {
        try
        {
            // A time within 1e-5 of either end returns that end's record itself rather than a new
            // one, with the next card checked first.
            if (Basics.NearlyEqual(nextBnLoad.TimeRecord.Time, time, 0.00001))
            {
                return nextBnLoad.TimeRecord;
            }

            if (Basics.NearlyEqual(previousBnLoad.TimeRecord.Time, time, 0.00001))
            {
                return previousBnLoad.TimeRecord;
            }

            var newLoadRecords = new List<double>();
            // Each component is interpolated linearly, and the component count comes from the
            // previous record; for example, values 2 at t=0 and 4 at t=0.5 give 2 + 2 × (0.25 /
            // 0.5) = 3 at t=0.25.
            for (int i = 0; i < previousBnLoad.TimeRecord.Record.Count; i++)
            {
                var timeStep = nextBnLoad.TimeRecord.Time - previousBnLoad.TimeRecord.Time;
                var actualTimeStep = time - previousBnLoad.TimeRecord.Time;
                var recordDiff = nextBnLoad.TimeRecord.Record[i] - previousBnLoad.TimeRecord.Record[i];
                newLoadRecords.Add(previousBnLoad.TimeRecord.Record[i] + (recordDiff * (actualTimeStep / timeStep)));
            }

            return new TimeRecord(time, new Record(newLoadRecords));
        }
        catch (Exception e)
        {
            Log.Error("InterpolateLoads Exception: ", e);
            // Any failure is logged and rethrown as an ApplicationException whose message is the
            // original exception text.
            throw new ApplicationException(e.ToString());
        }
    }

    private void AddError(LoadsValidationErrorType errorType, int nodeNumber, int noOfNodes = 0)
    {
        // These errors use the constructor without cards, so the message builder gets no start or
        // end times for them.
        Errors.Add(new LoadsValidationError(errorType, DataFile, SimulationEnd, NodeIdsInFile, nodeNumber, noOfNodes));
    }
}
