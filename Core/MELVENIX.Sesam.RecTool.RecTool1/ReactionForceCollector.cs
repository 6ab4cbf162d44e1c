using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using GALDALOR.Commons.IO;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.RecTool.RecTool1
{
    /// <summary>
    /// Collect reaction forces per node (and time step)
    /// </summary>
    public class ReactionForceCollector
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="nodeNumbersInternal">Node numbers (internal 1-based numbering)</param>
        /// <param name="times">Time values</param>
        /// <param name="model">Model data for the number of nodes in the model</param>
        /// <param name="separator">Separator between values in the csv output</param>
        /// <param name="logger">Logger instance</param>
        public ReactionForceCollector(int[] nodeNumbersInternal, IEnumerable<double> times, IModelData model, char separator, ILogger? logger = null)
        {
            // Node numbers are sorted once here, so node index i in every array of this collector
            // refers to the i-th smallest internal node number, and the csv columns come out in
            // ascending node order.
            List<int> nodeNumbersInternalList = nodeNumbersInternal.ToList();
            nodeNumbersInternalList.Sort();
            this.nodeNumbersInternal = nodeNumbersInternalList.ToArray();
            this.separator = separator;
            // The time sequence is counted once; every per-node list holds exactly this many
            // six-component entries, and later loops trust this count rather than the sequence.
            numberOfTimeSteps = times.Count();
            for (int i = 0; i < this.nodeNumbersInternal.Length; i++)
            {
                // One list per node, holding one zero-initialised array of six components (three
                // forces, three moments) per time step, so contributions can be accumulated with
                // +=.
                reactionForces.Add(new List<double[]>());
                for (int j = 0; j < numberOfTimeSteps; j++)
                    reactionForces.Last().Add(new double[6]);
                // A duplicate node number in the input makes Dictionary.Add throw here, so the
                // constructor fails on repeated nodes.
                nodeNumbersInternalToIndex.Add(this.nodeNumbersInternal[i], i);
            }
            this.logger = logger ?? NullLogger.Instance;
            this.model = model;
            this.times = times;
            // Coordinates are fetched for the sorted numbers, so nodeCoordinates[j] lines up with
            // reactionForces[j].
            nodeCoordinates = model.GetNodeCoordinates(this.nodeNumbersInternal);
            // Sized from the parameter, which has the same length as the sorted copy; every flag
            // starts as false, meaning not yet handed out.
            arrayOfRequestedNodeIndices = new bool[nodeNumbersInternal.Length];
            for (int n = 0; n < nodeNumbersInternal.Length; n++)
                arrayOfRequestedNodeIndices[n] = false;
        }

        // A dictionary from internal node numbers (1-based) in the model to a node index in the collector. 
        // The node index runs from 0 to n-1, where n is the number of nodes in the collector.
        private Dictionary<int, int> nodeNumbersInternalToIndex = [];

        /// <summary>
        /// Add to reaction forces at a given time step
        /// </summary>
        /// <param name="timeStep">Time step index (0-based)</param>
        /// <param name="reactionForcesForNodes">Reaction forces to add for the nodes included in the collector</param>
        public void AddToReactionForcesAtTimeStep(int timeStep, List<double[]> reactionForcesForNodes)
        {
            // The list is matched to the collector by position: item i must belong to node index i
            // in sorted order, and a list longer than the node count goes out of range.
            for (int i = 0; i < reactionForcesForNodes.Count; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    // Contributions accumulate, so calling this twice for the same time step adds
                    // both loads instead of replacing the first.
                    reactionForces[i][timeStep][j] += reactionForcesForNodes[i][j];
                }
            }
        }

        /// <summary>
        /// Try to get time series of reaction forces for a given nodeNumber
        /// </summary>
        /// <param name="internalNodeNumber">Node number (internal numbering, 1-based)</param>
        /// <param name="timeSeries">Reaction forces per time step for the node</param>
        /// <param name="nodeIndex">Node index (0-based)</param>
        /// <returns>true if the node number was found and not requested before, otherwise false</returns>
        public bool TryGetTimeSeriesForNode(int internalNodeNumber, out List<double[]> timeSeries, out int nodeIndex)
        {
            // Numbers that are not in the collector give false with nodeIndex -1 and a null
            // series.
            if (nodeNumbersInternalToIndex.TryGetValue(internalNodeNumber, out int index))
            {
                nodeIndex = index;
                // The live per-node list is returned, not a copy, so the caller fills in the
                // collector's own storage.
                timeSeries = reactionForces[index];
                // Each node is handed out once only; a second request still sets the outputs but
                // returns false, so its forces are not added twice.
                if (arrayOfRequestedNodeIndices[index])
                    return false;
                arrayOfRequestedNodeIndices[index] = true;
                return true;
            }
            nodeIndex = -1;
            timeSeries = null!;
            return false;
        }

        /// <summary>
        /// Return whether a given node is included in the collector
        /// </summary>
        /// <param name="internalNodeNumber">Node number (internal numbering, 1-based)</param>
        /// <returns>True if the node is included in the collector, else False</returns>
        public bool HasReactionForces(int internalNodeNumber)
        {
            return nodeNumbersInternalToIndex.TryGetValue(internalNodeNumber, out _);
        }

        /// <summary>
        /// Exports the reaction forces to a csv file.
        /// </summary>
        public void NodalReactionForcesCsv(string filename, int numberOfDigits)
        {
            // Any failure, including a missing folder, a locked file or a write error, is logged
            // as a warning and not rethrown, so a failed export does not stop the run.
            try
            {
                MELVENIX.Sesam.RecTool.DirectoryExtensions.CreateDirectoryIfDoesNotExist(filename);
                using FileStream fstr = FileStreamWithBackup.BackupDeleteAndGetNewFileStream(filename);
                using CsvWriter<TimeStepCsvRecord> writer = new CsvWriter<TimeStepCsvRecord>(fstr);
                writer.Separator = separator;
                string format = SetUpWriterForCsvTemporalOutput(writer, numberOfDigits);
                // Six columns per node, Fx through Mz, each headed with the internal node number;
                // the Time and Time step columns come first, added during writer setup.
                foreach (int nodeIndex in Enumerable.Range(0, nodeNumbersInternal!.Length))
                {
                    // ElementAt on the record's list picks the node by index, matching the order
                    // built in GetNodeRecordsForExport.
                    writer.AddColumn($"Fx ({nodeNumbersInternal[nodeIndex]})", x => x.signalValue!.ElementAt(nodeIndex)[0], format);
                    writer.AddColumn($"Fy ({nodeNumbersInternal![nodeIndex]})", x => x.signalValue!.ElementAt(nodeIndex)[1], format);
                    writer.AddColumn($"Fz ({nodeNumbersInternal[nodeIndex]})", x => x.signalValue!.ElementAt(nodeIndex)[2], format);
                    writer.AddColumn($"Mx ({nodeNumbersInternal[nodeIndex]})", x => x.signalValue!.ElementAt(nodeIndex)[3], format);
                    writer.AddColumn($"My ({nodeNumbersInternal[nodeIndex]})", x => x.signalValue!.ElementAt(nodeIndex)[4], format);
                    writer.AddColumn($"Mz ({nodeNumbersInternal[nodeIndex]})", x => x.signalValue!.ElementAt(nodeIndex)[5], format);
                }
                writer.Export(GetNodeRecordsForExport());
            }
            catch (Exception e)
            {
                logger.LogWarning($"Unable to export reaction forces to file {filename}. The file may be locked. {e.Message}");
            }
        }

        /// <summary>
        /// Yields one record per time step, holding references to each node's six-component array
        /// at that step; time steps are written 1-based.
        /// </summary>
        private IEnumerable<TimeStepCsvRecord> GetNodeRecordsForExport()
        {
            for (int t = 0; t < numberOfTimeSteps; t++)
            {
                List<double[]> reactionForcesList = new List<double[]>();
                for (int j = 0; j < nodeNumbersInternal.Length; j++)
                {
                    // The stored array goes in by reference, without a copy.
                    reactionForcesList.Add(reactionForces[j][t]);
                }
                TimeStepCsvRecord record = new TimeStepCsvRecord()
                {
                    timeStep = t + 1,
                    timeValue = times.ElementAt(t),
                    signalValue = reactionForcesList
                };
                yield return record;
            }
        }

        /// <summary>
        /// Exports the reaction forces in total to a csv file.
        /// </summary>
        public void ReactionForceSumCsv(string filename, int numberOfDigits)
        {
            try
            {
                MELVENIX.Sesam.RecTool.DirectoryExtensions.CreateDirectoryIfDoesNotExist(filename);
                using FileStream fstr = FileStreamWithBackup.BackupDeleteAndGetNewFileStream(filename);
                using CsvWriter<TimeStepCsvRecord> writer = new CsvWriter<TimeStepCsvRecord>(fstr);
                writer.Separator = separator;
                string format = SetUpWriterForCsvTemporalOutput(writer, numberOfDigits);
                // A sum record carries a single six-component array, so every column reads the
                // first item.
                writer.AddColumn($"Fx", x => x.signalValue!.First()[0], format);
                writer.AddColumn($"Fy", x => x.signalValue!.First()[1], format);
                writer.AddColumn($"Fz", x => x.signalValue!.First()[2], format);
                writer.AddColumn($"Mx", x => x.signalValue!.First()[3], format);
                writer.AddColumn($"My", x => x.signalValue!.First()[4], format);
                writer.AddColumn($"Mz", x => x.signalValue!.First()[5], format);
                writer.Export(GetSumRecordsForExport());
            }
            catch (Exception e)
            {
                logger.LogWarning($"Unable to export reaction forces to file {filename}. The file may be locked. {e.Message}");
            }
        }

        /// <summary>
        /// Set up writer for csv file for time series with timeStep and timeValue columns
        /// </summary>
        private string SetUpWriterForCsvTemporalOutput(CsvWriter<TimeStepCsvRecord> writer, int numberOfDigits)
        {
            // Invariant culture keeps the decimal point fixed whatever the machine locale, so the
            // separator character does not clash with a decimal comma.
            writer.FormatProvider = CultureInfo.InvariantCulture;
            // Writing out the Time values
            string format10E = "0.";
            for (int i = 0; i < numberOfDigits; i++)
            {
                format10E += "0";
            }
            // Zero or a negative digit count leaves "0.E+00", which shows only the leading digit.
            format10E += "E+00";
            writer.AddColumn("Time", x => x.timeValue, format10E);
            writer.AddColumn("Time step", x => x.timeStep);
            // The same format is reused for every force and moment column.
            return format10E;
        }

        /// <summary>
        /// The sums are computed once, before the first record is yielded; after that each step
        /// reads its six components from the per-component lists.
        /// </summary>
        private IEnumerable<TimeStepCsvRecord> GetSumRecordsForExport()
        {
            List<double>[] reactionForcesSum = GetReactionForceSums();
            for (int t = 0; t < numberOfTimeSteps; t++)
            {
                double[] load = new double[6];
                for (int j = 0; j < 6; j++)
                {
                    load[j] = reactionForcesSum[j][t];
                }
                TimeStepCsvRecord record = new TimeStepCsvRecord()
                {
                    timeStep = t + 1,
                    timeValue = times.ElementAt(t),
                    signalValue = [load]
                };
                yield return record;
            }
        }

        /// <summary>
        /// Get the reaction forces summed over the nodes for each time step
        /// </summary>
        public List<double>[] GetReactionForceSums()
        {
            // Scratch buffers are shared across all nodes and steps; globalLoads is fully
            // overwritten for each node before use, so nothing carries over.
            double[] loadComponentFromNode = new double[3];
            List<double>[] reactionForcesSum = new List<double>[6] 
                { 
                    new List<double>(), new List<double>(), new List<double>(), new List<double>(), new List<double>(), new List<double>()
                };
            double[] globalLoads = new double[6];
            double[] transformedLoads = new double[6];
            for (int i = 0; i < numberOfTimeSteps; i++)
            {
                double[] totalLoads = new double[6];
                for (int j = 0; j < nodeNumbersInternal.Length; j++)
                {
                    for (int k = 0; k < 6; k++)
                        globalLoads[k] = reactionForces[j][i][k];
                    // A node with a local transformation has its six components turned into global
                    // axes before the moment transfer; nodes without one are taken as already
                    // global.
                    if (model.TryGetLocalTransformation(nodeNumbersInternal[j], out double[]? transformation))
                    {
                        LinearAlgebra.MatVecTripletVectorTranspose(2, transformation, globalLoads, transformedLoads);
                        // The transformed values are copied back so the steps below work on the
                        // same buffer for both kinds of node.
                        Array.Copy(transformedLoads, globalLoads, 6);
                    }
                    // The moment of the force about the origin is r × F, using the first three
                    // components as the force; for example, r = (1,0,0) and F = (0,0,10) give
                    // (0,-10,0), which is added to Mx..Mz.
                    LinearAlgebra.CrossProduct3(nodeCoordinates![j], globalLoads, loadComponentFromNode);
                    for (int k = 0; k < 3; k++)
                    {
                        globalLoads[k + 3] += loadComponentFromNode[k];
                    }
                    for (int k = 0; k < 6; k++)
                        totalLoads[k] += globalLoads[k];
                }
                for (int k = 0; k < 6; k++)
                    reactionForcesSum[k].Add(totalLoads[k]);
            }
            // Indexed first by component (0..5) and then by time step; each list holds
            // numberOfTimeSteps values, and all are empty when there are no steps.
            return reactionForcesSum;
        }

        /// <summary>
        /// Get the mean and standard deviation over time of the summed reaction forces
        /// </summary>
        public (double[] means, double[] standardDeviations) GetReactionForceSummationMeanAndStandardDeviation()
        {
            // Sums are recomputed on every call, including the transformation and cross-product
            // work.
            List<double>[] reactionForcesSum = GetReactionForceSums();
            double[] standardDeviations = new double[6];
            // Average throws on an empty sequence, so this needs at least one time step.
            double[] means = reactionForcesSum.Select(x => x.Average()).ToArray();
            for (int i = 0; i < 6; i++)
            {
                // Sample standard deviation with an n-1 denominator; with a single time step this
                // divides 0 by 0 and gives NaN.
                standardDeviations[i] = Math.Sqrt(reactionForcesSum[i].Select(x => Math.Pow(x - means[i], 2)).Sum() / (numberOfTimeSteps - 1));
            }
            return (means, standardDeviations);
        }

        // Flags for the node indices that have been requested through TryGetTimeSeriesForNode.
        private bool[] arrayOfRequestedNodeIndices;

        // Internal node numbers
        private int[] nodeNumbersInternal;

        // Coordinates of the nodes.
        private List<double[]>? nodeCoordinates;

        // Time values
        private IEnumerable<double> times;

        // Number of times steps
        private int numberOfTimeSteps;

        // Model data
        readonly private IModelData model;

        // Logger instance
        readonly private ILogger logger;

        // The reaction forces per node and time step. The list is indexed by a node index,
        // and each item in the list is a list of reaction forces per time step.
        private List<List<double[]>> reactionForces = new List<List<double[]>>();

        // Separator in csv output
        private char separator;
    }
}
