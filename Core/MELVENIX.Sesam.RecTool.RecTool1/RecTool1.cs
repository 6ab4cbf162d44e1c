using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.Sif;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static MELVENIX.Sesam.RecTool.HydSim.Interfaces.HydSimFunctionalityInterfaces;

namespace MELVENIX.Sesam.RecTool.RecTool1
{
    /// <summary>
    /// The main functionality of the RecTool. The RecTool1 instance reads unit response
    /// databases for a generic vessel model, and can evaluate the response at arbitrary
    /// wave frequencies and heading angles using Fourier interpolation.
    /// </summary>
    public partial class RecTool1 : IDisposable
    {
        /// <summary>
        /// Set to true to print a csv file with the time series returned in TryGetTimeSeries calls.
        /// </summary>
        public bool PrintCsvFileForTimeSeries { get; set; }

        /// <summary>
        /// The prefix to use to the csv file to print for the time series returned in TryGetTimeSeries calls.
        /// </summary>
        public string CsvFilePrefix { get; set; } = string.Empty;

        /// <summary>
        /// Create a Recovery Tool (Rec Tool) 1 instance and attach response databases.
        /// </summary>
        /// <param name="input">Input needed for retrieving the time series.</param>
        /// <param name="workflowInput">Workflow-related input.</param>
        /// <param name="logger">(Optional) logger instance.</param>
        public RecTool1(RecToolInput input, RecToolWorkflowInput? workflowInput = null, ILogger? logger = null)
        {
            // The logger is resolved before validation so that warnings from the validator are
            // recorded.
            this.logger = logger ?? NullLogger.Instance;

            // Validation can change input in place, such as the interpolation order or patch
            // length, so it has to run before any value is copied from input below.
            RecToolInputValidator.Validate(input, workflowInput, this.logger);

            this.input = input;
            // A missing workflow input becomes a default instance, so later code can read it
            // without null checks.
            this.workflowInput = workflowInput ?? new RecToolWorkflowInput();

            PrintCsvFileForTimeSeries = input.PrintCsvFileForTimeSeries;
            CsvFilePrefix = input.CsvFilePrefix;
            this.unitResponseDatabases = new UnitResponseDatabases(this.input.IncludeStaticResponseFromDiffractionDatabase);
            this.timeSeriesWriterCsv = new TimeSeriesWriterCsv(this.input.CsvSeparator, this.logger, CsvFilePrefix);
            // This receives the logger argument as passed, which may be null, not the NullLogger
            // fallback.
            this.loadManager = new RecToolLoadManager(this.input, logger);
        }

        /// <summary>
        /// Return the time sample values that should be used as output for time series input.
        /// Or, as the time sample values for the results.
        /// </summary>
        public IEnumerable<double> GetOutputTimes()
        {
            return loadManager.GetOutputTimes();
        }

        /// <summary>
        /// Set the computation times from a distribution.
        /// </summary>
        /// <param name="timeInitial">Initial time value</param>
        /// <param name="deltaT">Time intervals</param>
        /// <param name="numberOfSteps">Number of time time steps</param>
        public void SetComputationTimes(double timeInitial, double deltaT, int numberOfSteps)
        {
            loadManager.SetComputationTimes(timeInitial, deltaT, numberOfSteps);
        }

        /// <summary>
        /// Return the remaining (ordinary) nodes in the internal node numbering that have not been processed yet.
        /// </summary>
        /// <returns>Collection of non-repeated requested remaining nodes.</returns>
        public IEnumerable<int> GetRemainingNodes()
        {
            // Nodes are numbered from 1 to NumberOfNodes; any node already recorded through
            // TryGetTimeSeries is left out, and Except also drops duplicates.
            return Enumerable.Range(1, unitResponseDatabases.NumberOfNodes).Except(nodesRequestedTryGetTimeSeries.Keys);
        }

        /// <summary>
        /// Reconstruct time series for the given nodes.
        /// The time sample values are available through the method GetOutputTimes().
        /// If specified, CSV files are printed for the time series.
        /// The results can be retrieved through the method TryGetTimeSeries.
        /// </summary>
        /// <param name="nodesInternal">Node numbers in internal numbering.</param>
        /// <param name="degreeOfParallelism">Maximum degree of parallelism.</param>
        public void ReconstructTimeSeries(IEnumerable<int> nodesInternal, int degreeOfParallelism)
        {
            int numberOfTimesteps = loadManager.GetNumberOfOutputTimeSteps();
            // Each worker gets its own displacement buffer from the local-init delegate and reuses
            // it for every node it processes, so buffers are never shared between threads.
            Parallel.ForEach(nodesInternal,
                new ParallelOptions { MaxDegreeOfParallelism = degreeOfParallelism },
                () => RecToolUtilities.GetNodalDisplacementList(numberOfTimesteps, 6),
                (node, _, localBuffer) =>
                {
                    // Execute work for this node
                    if (!TryGetTimeSeries(node, localBuffer))
                    {
                        // A failure for one node is only logged; the other nodes still go on.
                        logger.LogWarning($"Failed to reconstruct time series for node {node}.");
                    }
                    // The buffer is private to this worker, so returning it needs no lock; the
                    // final delegate has nothing to merge.
                    return localBuffer;         // no synchronization here
                },
                localBuffer =>
                {
                });
        }

        /// <summary>
        /// Return the number of nodes in the model.
        /// </summary>
        /// <returns>The number of nodes in the model.</returns>
        public int GetNumberOfNodes()
        {
            return unitResponseDatabases.NumberOfNodes;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            try
            {
                // Complete runs only once: the flag is also set when completion failed, so
                // disposal does not retry a failed completion.
                if (!completedOrCompletionFailed)
                    Complete();
            }
            catch (Exception e)
            {
                // Any failure in Complete is wrapped and rethrown, but the finally block still
                // releases every resource first.
                throw new Exception("Error during disposal of the instance.", e);
            }
            finally
            {
                // Null-conditional calls, because some of these are created only for one workflow,
                // either time series or time stepping.
                unitResponseDatabases?.Dispose();
                sifWriter?.Dispose();
                loadManager?.Dispose();
                timeSeriesReconstructor?.Dispose();
                timeStepsReconstructor?.Dispose();
            }
        }

        /// <summary>
        /// Include nodes with fixations in reaction force sum calculation. This method, IncludeRemainingNodesInReactionForceSumCalculation,
        /// must be called in the situations where TryGetTimeSeries or TryGetTimeSeriesWithLoadFactor are _not_ used to obtain the nodal
        /// time series. For instance, this is the case for the wave elevation time series and for the SIM-A results.
        /// </summary>
        private void IncludeRemainingNodesInReactionForceSumCalculation()
        {
            // Include fixation nodes in reaction force sum calculation 
            IEnumerable<int> remainingNodes = Enumerable.Range(1, unitResponseDatabases.NumberOfNodes).Except(nodesRequestedTimeSeriesReaction.Keys);
            // Only nodes the collector knows and has not yet handed out give true, so no node's
            // reactions are added twice to the sums.
            foreach (int node in remainingNodes)
            {
                if (reactionForceCollector.TryGetTimeSeriesForNode(node, out List<double[]>? reactions, out int nodeIndex))
                {
                    timeSeriesReconstructor.TryGetTimeSeriesReactions(node, nodeIndex, reactions);
                }
            }
        }

        /// <summary>
        /// Attach a nodal unit response database. The attached nodal unit response database will be used for retrieving response
        /// values that are not part of the Diffraction response database. These are, by default, visco-elastic forces, eigenmode
        /// forces, and "dynamic static" response forces. In addition, the static response from Sima is also included.
        /// </summary>
        /// <param name="unitResponseDatabaseNodalPath">The file path to the unit response database to attach that was generated by Sima for structural checks.</param>
        private void AttachNodalUnitResponse(string unitResponseDatabaseNodalPath)
        {
            // Checked here so that a missing nodal database fails early with the path in the
            // message.
            if (!File.Exists(unitResponseDatabaseNodalPath))
                throw new Exception($"The specified unit response database file {unitResponseDatabaseNodalPath} does not exist.");
            unitResponseDatabases.SetUnitNodalResponse(unitResponseDatabaseNodalPath);
        }

        /// <summary>
        /// Attach a static response database. The attached static response database will be the primary source of static
        /// response values, overriding the static contribution in the Diffraction database.
        /// </summary>
        /// <param name="staticResponseDatabasePath">The file path to the static response database (SIF-format).</param>
        /// <param name="allowEvenIfSetToUseStaticResponseFromUnitWaveDatabase">Set to true to allow the separate static response
        /// even if set to use the static response from the unit wave database.</param>
        private void AttachSeparateStaticResponse(string staticResponseDatabasePath, bool allowEvenIfSetToUseStaticResponseFromUnitWaveDatabase)
        {
            unitResponseDatabases.SetStaticResponse(staticResponseDatabasePath, allowEvenIfSetToUseStaticResponseFromUnitWaveDatabase);
        }

        /// <summary>
        /// Attach a wave unit response database. The attached wave unit response database is the primary database for the response.
        /// It is derived from a Diffraction analysis, and it is required in order to calculate the wave-frequency nodal response
        /// from the Morison elements.
        /// </summary>
        /// <param name="unitResponseDatabaseDiffractionPath">The file path to the unit response database file.</param>
        private void AttachWaveUnitResponse(string unitResponseDatabaseDiffractionPath)
        {
            unitResponseDatabases.SetUnitWaveResponse(unitResponseDatabaseDiffractionPath);
        }

        /// <summary>
        /// Gets the motion database file paths from the specified RecToolInputFiles object. 
        /// </summary>
        /// <param name="databaseFiles">The RecToolInputFiles object containing the motion database file paths.</param>
        /// <returns>Unit response database file paths.</returns>
        private string[] GetMotionDataBaseFiles(RecToolInputFiles databaseFiles)
        {
            string[] motionDatabaseFiles;
            if (!String.IsNullOrEmpty(databaseFiles.UnitResponseFolderPath))
            {
                List<string> motionDatabaseFilesList = new List<string>();
                // Files are read in sequence MR0.bin, MR1.bin and so on, stopping at the first
                // missing number; a gap hides every later file, and an empty folder gives an empty
                // array.
                int n = 0;
                while (true)
                {
                    string uridbf = Path.Combine(databaseFiles.UnitResponseFolderPath, $"MR{n}.bin");
                    if (!File.Exists(uridbf))
                        break;

                    motionDatabaseFilesList.Add(uridbf);
                    n++;
                }
                motionDatabaseFiles = motionDatabaseFilesList.ToArray();
            }
            else
            {
                // Order matters: the array position is passed as the motion index to
                // AddUnitMotionResponse, so this order is Tx, Ty, Tz, Rx, Ry, Rz.
                motionDatabaseFiles =
                    [
                        databaseFiles.RadiationTxUnitResponsesPath,
                        databaseFiles.RadiationTyUnitResponsesPath,
                        databaseFiles.RadiationTzUnitResponsesPath,
                        databaseFiles.RadiationRxUnitResponsesPath,
                        databaseFiles.RadiationRyUnitResponsesPath,
                        databaseFiles.RadiationRzUnitResponsesPath
                    ];
            }
            return motionDatabaseFiles;
        }

        /// <summary>
        /// Attach the six motion unit response databases.
        /// </summary>
        private void AttachMotionUnitResponse(RecToolInputFiles databaseFiles)
        {
            string[] motionDatabaseFiles = GetMotionDataBaseFiles(databaseFiles);
            for (int i = 0; i < motionDatabaseFiles.Length; i++)
            {
                string uridbf = motionDatabaseFiles[i];
                // Without the folder path, any of the six paths left empty stops attachment with
                // an exception naming its position.
                if (String.IsNullOrEmpty(uridbf))
                    throw new Exception($"A required motion unit response database was not specified (motion database unit {i}). ");
                if (!File.Exists(uridbf))
                    throw new Exception($"The specified motion unit response database file {uridbf} does not exist.");
                unitResponseDatabases.AddUnitMotionResponse(i, uridbf);
            }
        }

        /// <summary>
        /// Get a time-series meta data object for the sea elevation.
        /// </summary>
        private TimeSeriesMetaData GetTimeSeriesMetaData()
        {
            // Time-series mode is checked before time-stepping mode; if both exist, the
            // time-series metadata is used.
            if (timeSeriesReconstructor != null)
                return timeSeriesReconstructor.TimeSeriesMetaData;
            if (timeStepsReconstructor != null)
                return timeStepsReconstructor.TimeSeriesMetaData;
            throw new Exception("Not initialized for time-series reconstruction or for time-step reconstruction.");
        }

        /// <summary>
        /// Set up reader of model file if needed.
        /// </summary>
        /// <param name="modelFile">Model definition file path </param>
        /// <param name="recToolInputFiles">Database files struct for SIF-format unit response databases</param>
        private string GetValidModelFile(string modelFile, RecToolInputFiles recToolInputFiles)
        {
            // An explicit model file always wins; otherwise the first path that is not empty in
            // this fixed order is used, and a warning is logged.
            if (!String.IsNullOrEmpty(modelFile))
                return modelFile;
            List<string> possibleModelPaths = new List<string>();
            possibleModelPaths.Add(recToolInputFiles.StaticResponsePath);
            possibleModelPaths.Add(recToolInputFiles.DiffractionUnitResponsesPath);
            possibleModelPaths.Add(recToolInputFiles.NodalUnitResponsesPath);
            possibleModelPaths.Add(recToolInputFiles.RadiationRxUnitResponsesPath);
            possibleModelPaths.Add(recToolInputFiles.RadiationRyUnitResponsesPath);
            possibleModelPaths.Add(recToolInputFiles.RadiationRzUnitResponsesPath);
            possibleModelPaths.Add(recToolInputFiles.RadiationTxUnitResponsesPath);
            possibleModelPaths.Add(recToolInputFiles.RadiationTyUnitResponsesPath);
            possibleModelPaths.Add(recToolInputFiles.RadiationTzUnitResponsesPath);
            foreach (string possibleModelPath in possibleModelPaths)
            {
                if (!String.IsNullOrEmpty(possibleModelPath))
                {
                    logger.LogWarning("Model file path not specified; using model from " + possibleModelPath + " instead.");
                    return possibleModelPath;
                }
            }
            // Reached only when the model file and all nine database paths are empty.
            throw new Exception("No model file or unit response database was provided.");
        }

        /// <summary>
        /// Unit response databases.
        /// </summary>
        private IUnitResponseDatabases unitResponseDatabases;

        /// <summary>
        /// Input needed for retrieving the time series.
        /// </summary>
        private readonly RecToolInput input;

        /// <summary>
        /// Workflow-related input.
        /// </summary>
        private readonly RecToolWorkflowInput workflowInput;

        /// <summary>
        /// Collector of reaction forces.
        /// </summary>
        private ReactionForceCollector? reactionForceCollector;

        /// <summary>
        /// Writer of results in SIF-format.
        /// </summary>
        private SifResultsWriter? sifWriter;

        /// <summary>
        /// Logger instance.
        /// </summary>
        private ILogger logger;

        /// <summary>
        /// Set to true when initialized.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Set to true when completed, or when completion failed.
        /// </summary>
        private bool completedOrCompletionFailed;

        /// <summary>
        /// Writer of time series to csv files.
        /// </summary>
        private TimeSeriesWriterCsv timeSeriesWriterCsv;

        /// <summary>
        /// Reconstructor for time stepping.
        /// </summary>
        private RecToolTimeSteps? timeStepsReconstructor;

        /// <summary>
        /// Reconstructor for time series.
        /// </summary>
        private RecToolTimeSeries? timeSeriesReconstructor;

        /// <summary>
        /// Class for updating and monitoring the load.
        /// </summary>
        private RecToolLoadManager loadManager;

        /// <summary>
        /// Wave component information.
        /// </summary>
        private WaveComponentInfo? waveComponentInfo;

        /// <summary>
        /// Current time step.
        /// </summary>
        private int currentTimeStep;

        /// <summary>
        /// Lock object.
        /// </summary>
        private object lockObject = new object();

        /// <summary>
        /// Nodes requested through TryGetTimeSeries.
        /// </summary>
        private ConcurrentDictionary<int, byte> nodesRequestedTryGetTimeSeries = new ConcurrentDictionary<int, byte>();

        /// <summary>
        /// Nodes for which reaction time series have been requested.
        /// </summary>
        private ConcurrentDictionary<int, byte> nodesRequestedTimeSeriesReaction = new ConcurrentDictionary<int, byte>();
    }
}
