/*
 * Reads a loads interface file through a SIF reader and turns its nodal loads and beam element
 * loads into one dense nodal force table per time step. The constructor opens the file in a fresh
 * temporary directory and builds the time sequence. It also finds every node that carries a nodal
 * load or belongs to a loaded element, and gives each one an index in ascending node-number order.
 * Initialize then trims the times to a window, maps load case numbers to rows and sums each record
 * into six values per node, converting beam loads with a LineLoadConverter. The time-step
 * accessors and the mean-force computation depend on Initialize having run, and Dispose releases
 * the reader and removes the temporary directory.
 */
using Microsoft.Extensions.Logging;
using MELVENIX.Sesam.SifApi.IO;
using MELVENIX.Sesam.SifApi.Core;
using System.Numerics;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Core;
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.RecTool.Parsers
{
    public class SesamLoadsInterfaceFileParser : IDisposable
    {
        // Cache dictionary for node number to index mapping
        private Dictionary<int, int> nodeNumberInternalToNodeIndex = new();

        /// <summary>
        /// Time of each load case in file order; after Initialize only the kept window remains, so
        /// position k holds load case firstLc + k.
        /// </summary>
        private List<double> times;
        private List<string> relevantNodalLoadDataTypes = new();
        private List<string> relevantElementLoadDataTypes = new();
        /// <summary>
        /// Element number to its connected node numbers, filled only for elements that have element
        /// loads; a beam record for an element not listed here raises an exception.
        /// </summary>
        private Dictionary<int, int[]> elementNumberInternalToNodeNumbersInternal = new();
        /// <summary>
        /// One row per kept time, each laid out as node index times 6 plus DOF; null until
        /// Initialize.
        /// </summary>
        private double[][] nodal_force;
        private int numberOfNodes;
        private int numberOfElements;

        private readonly string fileName;
        private ISifDataReader sifDataReader;

        /// <summary>
        /// ti and tf stay at negative and positive infinity until Initialize sets them; dt is the
        /// time step given to the constructor.
        /// </summary>
        private double ti, tf, dt;
        private int nInstants;

        /// <summary>
        /// Scratch space for the equivalent nodal loads of one element, kept per thread and grown
        /// on demand rather than allocated per record.
        /// </summary>
        [ThreadStatic]
        private static double[]? equivalentNodalLoadBuffer;

        private LineLoadConverter lineLoadConverter;

        private bool initialized = false;

        /// <summary>
        /// Number of whole steps between ti and the first kept time; external time indices are
        /// shifted down by this before they index nodal_force.
        /// </summary>
        private int timeIndexOffset = 0; // Offset for time indexing

        /// <summary>
        /// Relative directory named by a new GUID, created for each instance, passed to the reader
        /// factory and deleted in Dispose.
        /// </summary>
        private string tempdir;

        public SesamLoadsInterfaceFileParser(string loadFileName, double ti, double dt, int numberOfTimeSteps,
            IModelData model, bool ignoreHinges, ILogger logger)
        {
            if (!File.Exists(loadFileName))
            {
                throw new FileNotFoundException($"The file {loadFileName} does not exist.");
            }
            tempdir = Guid.NewGuid().ToString();
            Directory.CreateDirectory(tempdir);

            sifDataReader = SesamDataFactory.CreateReader(tempdir, loadFileName);
            // A non-zero return from CreateModel is treated as a failure to open the file.
            if (sifDataReader.CreateModel() != 0)
            {
                throw new Exception($"The Loads Interface File {loadFileName} was not opened correctly.");
            }

            fileName = loadFileName;

            // Must run before IncludeNodalLoads and Initialize, because it builds times and sets
            // dt.
            SetTimeRange(ti, dt, numberOfTimeSteps);

            numberOfNodes = model.NumberOfNodes;
            numberOfElements = model.NumberOfElements;
            lineLoadConverter = new LineLoadConverter(model, ignoreHinges, logger);

            // Builds the loaded node index and the list of element load types that Initialize
            // later iterates; without this call Initialize would have no element types to sum.
            IncludeNodalLoads(model);
        }

        public IEnumerable<double> GetTimes()
        {
            return times;
        }

        /// <summary>
        /// Runs once per instance: later calls return at once and keep the first window, even if
        /// they pass other bounds. Both bounds must be finite.
        /// </summary>
        public void Initialize(double ignoreSmallerThan, double ignoreLargerThan)
        {
            if (initialized)
            {
                return; // Already initialized, no need to initialize again.
            }

            if (double.IsNegativeInfinity(ignoreSmallerThan))
            {
                throw new Exception("The ignoreSmallerThan value must be set.");
            }
            if (double.IsPositiveInfinity(ignoreLargerThan))
            {
                throw new Exception("The ignoreLargerThan value must be set.");
            }

            // Load case numbers are taken as 1-based positions in the full time list. Example:
            // times 0, 0.5, 1, 1.5, 2 with bounds 0.6 and 1.5 give firstLc 3 and lastLc 4, the
            // kept times are 1 and 1.5, and load case 3 lands in row 0.
            int firstLc = times.Count(x => x < ignoreSmallerThan) + 1;
            int lastLc = times.Count(x => x <= ignoreLargerThan); // Last time step to consider
            times = times.Where(x => x >= ignoreSmallerThan && x <= ignoreLargerThan).ToList();

            // Rows are sized from the loaded node count fixed in the constructor, and all start at
            // zero so that records can be summed into them.
            nodal_force = new double[times.Count][];
            for (int tsi = 0; tsi < nodal_force.Length; tsi++)
            {
                nodal_force[tsi] = new double[nodeNumberInternalToNodeIndex.Count * GetNumberOfDofsPerLoadedNode()];
            }

            // Here dt is the data type name, which hides the time step field only inside these
            // loops. Element loads and nodal loads add into the same rows, so a node loaded by
            // both gets their sum.
            foreach (var dt in relevantElementLoadDataTypes)
            {
                InitializeDataType(nodal_force, GetNumberOfDofsPerLoadedNode(), dt,
                    firstLc,
                    lastLc,
                    nodeNumberInternalToNodeIndex);
            }
            foreach (var dt in relevantNodalLoadDataTypes)
            {
                InitializeDataType(nodal_force, GetNumberOfDofsPerLoadedNode(), dt,
                    firstLc,
                    lastLc,
                    nodeNumberInternalToNodeIndex);
            }


            // Counts the whole steps from the lower bound that still fall before the first kept
            // time. Example: kept times starting at 0, dt 1 and lower bound -3.5 give offset 3 and
            // ti -3. If no time lies in the window, First throws.
            timeIndexOffset = 0; // Reset the offset
            double ti0 = ignoreSmallerThan;
            while (ti0 + dt < times.First())
            {
                ti0 += dt;
                timeIndexOffset++;
            }

            ti = times.First() - timeIndexOffset * dt; // Start time is the first time step minus the offset
            // The instant count covers the full requested window, not only the kept times.
            // Continuing the example, an upper bound of 4.5 gives round(8) + 1 = 9 instants and tf
            // 5.
            nInstants = (int)Math.Round((ignoreLargerThan - ignoreSmallerThan) / dt) + 1;
            tf = ti + (nInstants - 1) * dt;

            initialized = true;
        }

        public MeanForce ComputeMeanForces()
        {
            // Passes the per-step accessor together with the offset and the kept step count, so
            // the computer sees the same shifted indexing as other callers.
            return MeanForceComputer.ComputeMeanForces(GetAllNodalDataAtTimestep, timeIndexOffset, times.Count);
        }

        /// <summary>
        /// Probes every element number from 1 to numberOfElements for each element load type and
        /// returns those that have data, sorted; an element with both types appears twice. It also
        /// resets the element type list that Initialize reads.
        /// </summary>
        private IEnumerable<int> ReadElementsWithLoad()
        {
            relevantElementLoadDataTypes.Clear();
            relevantElementLoadDataTypes.Add("BELOAD1 ");
            relevantElementLoadDataTypes.Add("BELLO2  ");

            List<int> elementsWithLoad = new();

            foreach (var datatype in relevantElementLoadDataTypes)
            {
                for (int i = 0; i < numberOfElements; i++)
                {
                    // Element numbers are 1-based, hence i + 1; any non-empty result marks the
                    // element as loaded.
                    var data = sifDataReader.ReadData(datatype, [1, i + 1]);
                    if (data != null && data.Count > 0)
                    {
                        elementsWithLoad.Add(i + 1);
                    }
                }
            }

            elementsWithLoad.Sort();

            return elementsWithLoad;
        }

        /// <summary>
        /// Collects the nodes with nodal loads plus all nodes of loaded elements, removes
        /// duplicates, sorts them and assigns consecutive indices, so index order follows ascending
        /// node number. Example: nodal loads on nodes 4 and 9 and a loaded element with nodes 2 and
        /// 4 give 2→0, 4→1 and 9→2.
        /// </summary>
        private void IncludeNodalLoads(IModelData model)
        {
            relevantNodalLoadDataTypes.Clear();
            relevantNodalLoadDataTypes.Add("BNLOAD  ");

            List<int> nodesWithLoad = new();

            foreach (var datatype in relevantNodalLoadDataTypes)
            {
                for (int i = 0; i < numberOfNodes; i++)
                {
                    var data = sifDataReader.ReadData(datatype, [1, i + 1]);
                    if (data != null && data.Count > 0)
                    {
                        nodesWithLoad.Add(i + 1);
                    }
                }
            }

            int[] connectedNodes = [];
            foreach (var elementIndex in ReadElementsWithLoad())
            {
                // Throws if the model cannot give the nodes of a loaded element, so every beam
                // record met later has a node list.
                if (model.TryGetNodeNumbers(elementIndex, out connectedNodes))
                {
                    // An element with loads of both types is listed twice and maps to the same nodes.
                    elementNumberInternalToNodeNumbersInternal[elementIndex] = connectedNodes;
                    foreach (var nodeNumber in connectedNodes)
                    {
                        nodesWithLoad.Add(nodeNumber);
                    }
                }
                else
                {
                    throw new Exception($"Unable to get internal node numbers for element (internal) {elementIndex}.");
                }
            }

            nodesWithLoad = nodesWithLoad.Distinct().ToList();
            nodesWithLoad.Sort();
            int index = 0;
            foreach (var nodeNumber in nodesWithLoad)
            {
                nodeNumberInternalToNodeIndex.Add(nodeNumber, index++);
            }
        }

        /// <summary>
        /// Streams every record of one data type, keeps those whose load case lies in
        /// firstLc..lastLc and adds them into row tt.lc - firstLc of dataArray. Beam loads are
        /// converted to equivalent nodal loads for each connected node, and nodal loads are added
        /// directly. Nodal records for nodes absent from lookup are skipped, while unknown elements
        /// or element nodes throw.
        /// </summary>
        private void InitializeDataType(double[][] dataArray, int numberOfDofs, string datatype, int firstLc, int lastLc, IDictionary<int, int> lookup)
        {
            // Resets the reader to the start of this data type before the batch reads.
            sifDataReader.SetFirstTimeReadAll(datatype);
            bool endOfFile = false;
            // Holds numberOfDofs values for each of up to three element nodes, which is 18 values
            // at six DOFs.
            ArrayExtensions.EnsureArrayAtLeast(ref equivalentNodalLoadBuffer, 3 * numberOfDofs);
            Array.Clear(equivalentNodalLoadBuffer);
            while (!endOfFile)
            {
                // Reads up to 1000 records per call until the reader reports the end.
                var data = sifDataReader.ReadAll(datatype, 1000, out endOfFile);
                foreach (var d in data)
                {
                    var tt = GetLoadData(d.Data, datatype);
                    if (tt.lc < firstLc || tt.lc > lastLc)
                    {
                        continue; // Skip loads that are not in the relevant load cases.
                    }
                    if (tt.isBeamLoad)
                    {
                        if (!elementNumberInternalToNodeNumbersInternal.TryGetValue(tt.entityno, out var connectedNodes))
                        {
                            throw new Exception($"The element number {tt.entityno} is not found in the model.");
                        }
                        lineLoadConverter.GetEquivalentNodalLoad(tt.force, tt.L1, tt.L2, tt.entityno, tt.isMomentLoad,
                            equivalentNodalLoadBuffer);
                        // Buffer slot i is read as the loads for connectedNodes[i], in the
                        // element's node order.
                        for (int i = 0; i < connectedNodes.Length; i++)
                        {
                            if (lookup.TryGetValue(connectedNodes[i], out int nodeIndex))
                            {
                                for (int dof = 0; dof < numberOfDofs; dof++)
                                {
                                    dataArray[tt.lc - firstLc][nodeIndex * numberOfDofs + dof] += equivalentNodalLoadBuffer[i * numberOfDofs + dof];
                                }
                            }
                            else
                            {
                                throw new Exception($"The node number {connectedNodes[i]} is not found in the model.");
                            }
                        }
                    }
                    else
                    {
                        if (lookup.TryGetValue(tt.entityno, out int nodeIndex))
                        {
                            // Nodal records must carry exactly six values so that they fit the row
                            // layout.
                            if (tt.force.Length != numberOfDofs)
                            {
                                throw new Exception($"The force vector must have {numberOfDofs} elements (limitation).");
                            }
                            for (int j = 0; j < numberOfDofs; j++)
                            {
                                dataArray[tt.lc - firstLc][nodeIndex * numberOfDofs + j] += tt.force[j];
                            }
                        }
                    }
                }
            }
        }

        public IEnumerable<int> GetLoadedElements()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<int> GetLoadedNodes()
        {
            // Get the internal node numbers (<nodeNumberInternal>) from the node indices.
            // The order is NOT significant, whereas the values are.
            return nodeNumberInternalToNodeIndex.Keys;
        }

        public int GetNumberOfLoadedElements()
        {
            throw new NotImplementedException();
        }

        public int GetNumberOfDofsPerLoadedElement()
        {
            return 6; // Number of DOFs (Degrees of Freedom) for beams.
        }

        public int GetNumberOfLoadedNodes()
        {
            return nodeNumberInternalToNodeIndex.Count;
        }

        public int GetNumberOfDofsPerLoadedNode()
        {
            return 6; // Number of DOFs (Degrees of Freedom) for nodes.
        }

        /// <summary>
        /// Only valid after Initialize, because the count is computed there.
        /// </summary>
        public int GetNumberOfTimeInstants()
        {
            if (!initialized)
            {
                throw new Exception("The parser has not been initialized. Call Initialize() first.");
            }
            return nInstants;
        }

        /// <summary>
        /// Negative infinity until Initialize; after it, the first kept time minus the offset
        /// steps.
        /// </summary>
        public double GetInitialTime()
        {
            return ti;
        }

        /// <summary>
        /// Positive infinity until Initialize; after it, ti plus (nInstants - 1) steps.
        /// </summary>
        public double GetFinalTime()
        {
            return tf;
        }

        public double GetDeltaT()
        {
            return dt;
        }

        /// <summary>
        /// timeIndex counts steps from ti, and after the offset is subtracted it selects a row.
        /// Indices before the first kept time or past the last one give an empty array. The
        /// returned row is the stored array itself, so writes to it change the parser's data.
        /// </summary>
        public double[] GetAllNodalDataAtTimestep(int timeIndex)
        {
            if (timeIndex - timeIndexOffset < 0 || timeIndex - timeIndexOffset >= nodal_force.Length)
            {
                return [];
            }
            return nodal_force[timeIndex - timeIndexOffset];
        }

        /// <summary>
        /// Uses the same shifted indexing as GetAllNodalDataAtTimestep, but out-of-range steps read
        /// as zero. entityIndex is the node index from the loaded node map, not a node number, and
        /// each node takes six slots.
        /// </summary>
        public double GetSignalNodal(int timeIndex, int entityIndex, int dof)
        {
            if (timeIndex - timeIndexOffset < 0 || timeIndex - timeIndexOffset >= nodal_force.Length)
            {
                return 0.0; // Return 0 if the time index is out of bounds.
            }
            return nodal_force[timeIndex - timeIndexOffset][entityIndex * 6 + dof];
        }

        public double GetSignalLine(int timeIndex, int entityIndex, int dof)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Maps one raw record to SIFLoadData by its 8-character data type name. BELOAD1 keeps L1
        /// and L2 and counts as a moment load when |Lotyp| &gt; 2. BELLO2 uses zero for both with
        /// the threshold &gt; 1. BNLOAD is a nodal record flagged as a moment load, with zero L1
        /// and L2.
        /// </summary>
        private SIFLoadData GetLoadData(double[] data, string loadType)
        {
            switch (loadType)
            {
                case "BELOAD1 ":
                    var b = new Beload1(data, false);
                    return new SIFLoadData(b.Rload, b.Elno, b.Llc, b.L1, b.L2, true, (Math.Abs(b.Lotyp) > 2));
                case "BELLO2  ":
                    var b2 = new Bello2();
                    b2.Initialize(data);
                    return new SIFLoadData(b2.Rload, b2.Elno, b2.Llc, 0, 0, true, (Math.Abs(b2.Lotyp) > 1));
                case "BNLOAD  ":
                    var bn = new Bnload(data, false);
                    return new SIFLoadData(bn.Rload, bn.Nodeno, bn.Llc, 0, 0, false, true);
                default:
                    throw new Exception($"Unknown load type: {loadType}");
            }
        }

        /// <summary>
        /// Fills times with the full sequence and resets ti, tf and nInstants to their state before
        /// Initialize.
        /// </summary>
        private void SetTimeRange(double startTime, double timeStep, int numberOfSteps)
        {
            times = ParserHelpers.GetSequence(startTime, timeStep, numberOfSteps).ToList();
            this.ti = double.NegativeInfinity;
            this.tf = double.PositiveInfinity;
            this.dt = timeStep;
            this.nInstants = 0;
        }


        /// <summary>
        /// Disposes the reader before deleting the temporary directory it was given.
        /// </summary>
        public void Dispose()
        {
            lineLoadConverter?.Dispose();
            sifDataReader?.Dispose();

            DirectoryExtensions.DeleteFolder(tempdir, true, false, 5);
        }
    }



}
