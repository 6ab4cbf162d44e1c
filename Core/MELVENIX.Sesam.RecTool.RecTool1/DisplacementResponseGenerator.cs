/*
 * Runs one displacement reconstruction job described by a JSON file. After taking a license
 * ticket, it reads and validates the command input and maps its paths and options onto the RecTool
 * workflow and input-file objects. It then resolves which model nodes to reconstruct from the
 * model file's element sets. A RecTool1 instance is initialized from the input files and asked for
 * each node's time series, either serially with one reused buffer or through Parallel.ForEach with
 * one buffer per worker. Process private memory is sampled after initialization and after each
 * node, and the peak is logged at the end.
 */
using MELVENIX.Sesam.RecTool;
using MELVENIX.Sesam.RecTool.Commons;
using MELVENIX.Sesam.RecTool.Commons.Licensing;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MELVENIX.Sesam.RecTool.RecTool1
{

    /// <summary>
    /// Exported through MEF under IDisplacementResponseGenerator, with the logger as an optional
    /// import.
    /// </summary>
    [Export(typeof(IDisplacementResponseGenerator))]
    public class DisplacementResponseGenerator : IDisplacementResponseGenerator
    {
        /// <summary>
        /// Starts as NullLogger so logging calls work even when no logger is imported.
        /// </summary>
        private ILogger logger = NullLogger.Instance;

        [Import(AllowDefault=true)]
        public ILogger Logger
        {
            get => logger;
            // A null assignment falls back to NullLogger, so logger is never null inside this
            // class.
            set => logger = value ?? NullLogger.Instance;
        }

        /// <summary>
        /// parallelize drives multithreaded loading and reconstruction inside RecTool1.
        /// numberOfReconstructionThreads above 1 switches the node loop here to Parallel.ForEach
        /// with that many workers; 1 or less processes nodes one by one. Throws
        /// InvalidOperationException when the JSON yields null or lacks ReconstructionInput.
        /// </summary>
        public async Task Reconstruct(string jsonFile, bool parallelize, bool allowGpu,int numberOfReconstructionThreads)
        {
            // The using declaration disposes the checker only when the method ends, so the whole
            // run happens while it is alive.
            using var myLicense = new LicenseChecker();
            myLicense.GetLicenceTicket(logger, "SCORE_RECONSTRUCT");

            logger.LogInformation("Starting reconstruction. Input file: {JsonFile}\n", jsonFile);

            string jsonContent = await File.ReadAllTextAsync(jsonFile);
            // Unknown JSON properties are ignored by these settings; a JSON literal null gives
            // null here and is rejected below.
            var input = JsonConvert.DeserializeObject<ReconstructionCommandInput>(jsonContent, GetJsonSerializerSettings());

            if (input is null)
            {
                logger.LogError($"Failed to deserialize JSON file: {jsonFile}.\n");
                throw new InvalidOperationException("Invalid input JSON file.");
            }

            if (!input.ReconstructionInput.HasValue)
            {
                logger.LogError($"ReconstructionInput is missing in JSON file: {jsonFile}.\n");
                throw new InvalidOperationException("ReconstructionInput is required.");     
            }

            LogDeserializedConfiguration(input, parallelize, allowGpu);

            // ReconstructionInput is nullable, so Value yields a local copy; the flag change made
            // on it below takes effect only because rtInput is handed to RecTool1 afterwards.
            var rtInput = input.ReconstructionInput.Value;

            // Time-series initialization is requested and time stepping is not; the GPU and both
            // multithreading flags come straight from the arguments.
            var rtWorkflowInput = new RecToolWorkflowInput
            {
                ModelFileName = input.ModelFile,
                InitializeForTimeStepping = false,
                InitializeForTimeSeries = true,
                GPU = allowGpu,
                MultithreadedReconstruction = parallelize,
                MultithreadedLoading = parallelize
            };

            RecToolInputFiles rtInputFiles = new()
            {
                BladedRunPath = input.BladedRunPath,
                SimaWavePath = input.SimaWavePath,
                SimaWaveComponentsPath = input.SimaWaveComponentsPath,
                SimaMotionsPath = input.SimaMotionsPath,
                SimaDriftMotionsPath = input.SimaDriftMotionsPath,
                SimaForcePath = input.SimaForcePath,
                SimaStaticForcePath = input.SimaStaticForcePath,

                NodalUnitResponsesPath = input.NodalUnitResponsesPath,
                DiffractionUnitResponsesPath = input.DiffractionUnitResponsesPath,
                RadiationTxUnitResponsesPath = input.RadiationTxUnitResponsesPath,
                RadiationTyUnitResponsesPath = input.RadiationTyUnitResponsesPath,
                RadiationTzUnitResponsesPath = input.RadiationTzUnitResponsesPath,
                RadiationRxUnitResponsesPath = input.RadiationRxUnitResponsesPath,
                RadiationRyUnitResponsesPath = input.RadiationRyUnitResponsesPath,
                RadiationRzUnitResponsesPath = input.RadiationRzUnitResponsesPath,
                StaticResponsePath = input.StaticResponsePath,

                MorisonLoadTimeInitial = input.MorisonLoadTimeInitial,
                MorisonLoadTimeDelta = input.MorisonLoadTimeDelta,
                MorisonLoadNumberOfSteps = input.MorisonLoadNumberOfSteps,
                MorisonLoadPath = input.MorisonLoadPath,
                MorisonStaticLoadPath = input.MorisonStaticLoadPath,
                UnitResponseFolderPath = input.UnitResponseFolderPath
            };

            // Empty by default, so when neither branch below selects nodes the reconstruction
            // loops run zero times.
            IEnumerable<int> nodesToReconstruct = new List<int>();
            // The helper reads the model file only to resolve node numbers and is disposed before
            // reconstruction starts.
            using (var sifSetHelper = new Sif.SifSetHelper(input.ModelFile))
            {
                if (input.NamedElementSets is not null && input.NamedElementSets.Any())
                {
                    IList<string> missingElementSetNames;
                    // Set names not found in the model come back through missingElementSetNames
                    // instead of failing; the found sets still contribute their elements.
                    var elementNumbers = sifSetHelper.GetElementNumbersInternalFromNamedElementSets(input.NamedElementSets, out missingElementSetNames);
                    // Restricting output to named sets overrides a true flag read from the JSON.
                    rtInput.IncludeFullModelInSesamResultsInterfaceFile = false;
                    // Nodes are gathered from the elements of every found set; if all requested
                    // sets are missing this can be empty.
                    nodesToReconstruct = sifSetHelper.GetNodesInternalFromElementsInternal(elementNumbers);
                    logger.LogInformation($"The following element sets are requested: {string.Join(", ", input.NamedElementSets)}. Total number of nodes to reconstruct (retrieved from element sets): {nodesToReconstruct.Count()}.\n");
                    if (missingElementSetNames.Any())
                    {
                        logger.LogWarning($"The following named element sets were not found in the model file: {string.Join(", ", missingElementSetNames)}.\n");
                    }
                }
                else if (rtInput.IncludeFullModelInSesamResultsInterfaceFile)
                {
                    // Internal node numbers run from 1 to NumberOfNodes, e.g. 500 nodes gives 1
                    // through 500.
                    nodesToReconstruct = Enumerable.Range(1, sifSetHelper.NumberOfNodes);
                    logger.LogInformation($"No named element sets specified, but IncludeFullModelInSesamResultsInterfaceFile is true. All nodes in the model will be reconstructed. Total number of nodes to reconstruct: {nodesToReconstruct.Count()}.\n");
                }
                else
                {
                    logger.LogWarning($"No named element sets specified and IncludeFullModelInSesamResultsInterfaceFile is false. No nodes will be reconstructed.\n");
                }
            }

            // Shared by all workers and changed only through UpdatePeakPrivateBytes, so concurrent
            // samples cannot overwrite a higher value with a lower one.
            long peakPrivateBytes = 0;

            // Generate time series
            using var myRec = new RecTool1(rtInput, rtWorkflowInput, logger);
            // Must run before GetOutputTimes and TryGetTimeSeries, which work on the loaded data.
            myRec.InitializeFromInputFiles(rtInputFiles);

            // This first sample records memory after loading, even when no nodes are
            // reconstructed.
            UpdatePeakPrivateBytes(ref peakPrivateBytes);

            // Perform reconstruction for all specified nodes
            if (numberOfReconstructionThreads > 1)
            {
                // Each buffer is sized to the number of output times, so it can hold one node's
                // full time series.
                int numberOfTimesSteps = myRec.GetOutputTimes().Count();
                var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = numberOfReconstructionThreads };
                // The init lambda runs once per worker, so each worker reuses its own buffer for
                // every node it handles instead of allocating per node.
                Parallel.ForEach(nodesToReconstruct, parallelOptions,
                    () => { return RecToolUtilities.GetNodalDisplacementList(numberOfTimesSteps); /*threadLocalTimeSeries*/ },
                    (node, state, localBuffer) =>
                    {
                        myRec.TryGetTimeSeries(node, localBuffer);
                        UpdatePeakPrivateBytes(ref peakPrivateBytes);
                        return localBuffer;
                    },
                    _ => { /* no-op; no aggregation needed */ });
            }
            else
            {
                int numberOfTimesSteps = myRec.GetOutputTimes().Count();
                // One buffer is reused for every node; each TryGetTimeSeries call writes into it.
                var node_response = RecToolUtilities.GetNodalDisplacementList(numberOfTimesSteps);
                foreach (int node in nodesToReconstruct)
                {
                    myRec.TryGetTimeSeries(node, node_response);
                    UpdatePeakPrivateBytes(ref peakPrivateBytes);
                }
            }

            logger.LogInformation("Reconstruction completed. ");
            // Converts bytes to MiB, e.g. 524288000 / 1048576 = 500.00.
            var PeakMemoryMB = peakPrivateBytes / (double)(1 << 20); // 1 MiB = 2^20 bytes

            logger.LogInformation("Maximum memory consumption: {PeakMemoryMB:F2} MB\n", PeakMemoryMB);
        }

        /// <summary>
        /// Called from parallel workers, so raising the peak must be atomic.
        /// </summary>
        private static void UpdatePeakPrivateBytes(ref long peakPrivateBytes)
        {
            long current = Process.GetCurrentProcess().PrivateMemorySize64;

            // Lock-free compare-exchange loop for maximum update.
            long expected = Volatile.Read(ref peakPrivateBytes);
            // Example: peak read as 100, current 150, while another thread stores 170;
            // CompareExchange then returns 170, expected becomes 170, and the loop ends because
            // 150 is not larger.
            while (current > expected)
            {
                // Stores current only if the peak still equals expected and returns the value it
                // found; a mismatch means another thread changed it, so the comparison is retried
                // against that newer value.
                long original = Interlocked.CompareExchange(ref peakPrivateBytes, current, expected);
                if (original == expected)
                    break;
                expected = original;
            }
        }

        private void LogDeserializedConfiguration(ReconstructionCommandInput input, bool parallelize, bool allowGpu)
        {
            // Serializes the deserialized object back with default settings, so fields absent from
            // the file appear with their default values.
            string configJson = JsonConvert.SerializeObject(input, Newtonsoft.Json.Formatting.Indented);
            logger.LogInformation("Deserialized reconstruction configuration:\n{Configuration}\n" +
                "Parallelize={Parallelize}, AllowGPU={AllowGPU}\n", configJson, parallelize, allowGpu);
        }

        /// <summary>
        /// Extra properties in the JSON are skipped instead of throwing; properties missing from
        /// the JSON keep their defaults.
        /// </summary>
        private JsonSerializerSettings GetJsonSerializerSettings()
        {
            return new JsonSerializerSettings
            {
                MissingMemberHandling = MissingMemberHandling.Ignore
            };
        }
    }
}
