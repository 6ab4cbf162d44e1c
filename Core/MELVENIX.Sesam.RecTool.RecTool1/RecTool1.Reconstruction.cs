using MELVENIX.Sesam.RecTool.Sif;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.RecTool1
{
    /// <summary>
    /// Initialization from the input files, the time series of a node (with its output to the results file and CSV
    /// files), and the completion that writes the sums.
    /// </summary>
    public partial class RecTool1
    {
        /// <summary>
        /// Attach the unit response databases named by <paramref name="recToolInputFiles"/>, read the hydrodynamic
        /// simulation and the loads, and prepare the reconstruction (time series and/or time stepping, as the workflow
        /// input asks), the results file and the reaction force collector.
        /// </summary>
        public void InitializeFromInputFiles(RecToolInputFiles recToolInputFiles)
        {
            if (initialized)
                throw new Exception("Initialization can only happen once.");
            RecToolInputValidator.ValidateStaticCorrection(input, recToolInputFiles, workflowInput);
            string modelFile = GetValidModelFile(workflowInput.ModelFileName!, recToolInputFiles);

            if (input.IncludeNodalResponse && !String.IsNullOrEmpty(recToolInputFiles.NodalUnitResponsesPath))
                AttachNodalUnitResponse(recToolInputFiles.NodalUnitResponsesPath);
            if (input.IncludeWaveResponse && !String.IsNullOrEmpty(recToolInputFiles.DiffractionUnitResponsesPath))
                AttachWaveUnitResponse(recToolInputFiles.DiffractionUnitResponsesPath);
            if (input.IncludeMotionResponse && GetMotionDataBaseFiles(recToolInputFiles).Any(f => !String.IsNullOrEmpty(f)))
                AttachMotionUnitResponse(recToolInputFiles);
            if (input.IncludeStaticResponse && !input.IncludeStaticResponseFromDiffractionDatabase && !String.IsNullOrEmpty(recToolInputFiles.StaticResponsePath))
                AttachSeparateStaticResponse(recToolInputFiles.StaticResponsePath, false);

            loadManager.InitializeLoads(recToolInputFiles, unitResponseDatabases, modelFile);

            if (workflowInput.InitializeForTimeSeries)
            {
                timeSeriesReconstructor = new RecToolTimeSeries(loadManager, unitResponseDatabases, input, workflowInput, logger);
                timeSeriesReconstructor.Initialize();
            }
            if (workflowInput.InitializeForTimeStepping)
            {
                timeStepsReconstructor = new RecToolTimeSteps(loadManager, unitResponseDatabases, input, workflowInput, logger);
                timeStepsReconstructor.Initialize();
            }
            waveComponentInfo = timeSeriesReconstructor?.WaveComponentInfo ?? timeStepsReconstructor?.WaveComponentInfo;

            TimeSeriesMetaData metaData = GetTimeSeriesMetaData();
            logger.LogInformation(RecToolMessages.GetInitializationSummary(unitResponseDatabases, loadManager, waveComponentInfo, input,
                GetOutputTimes(), metaData.StepSize, metaData.NumberOfSamples, input.AllowGPU || workflowInput.GPU));

            if (input.CreateSesamResultsInterfaceFile)
            {
                sifWriter = new SifResultsWriter(String.IsNullOrEmpty(input.SesamResultsInterfaceFileName) ? "R1.SIN" : input.SesamResultsInterfaceFileName);
                sifWriter.Initialize(modelFile, GetOutputTimes(), unitResponseDatabases.NumberOfNodes, unitResponseDatabases.NumberOfElements);
            }
            if (input.NodalReactionForcesCsv || input.ReactionForceSumCsv)
            {
                unitResponseDatabases.SetModelData(modelFile);
                reactionForceCollector = new ReactionForceCollector(unitResponseDatabases.GetNodesWithReactionForces(), GetOutputTimes(),
                    unitResponseDatabases.GetModelData(), input.CsvSeparator, logger);
            }
            initialized = true;
        }

        /// <summary>
        /// Reconstruct the displacement time series of a node: one array of six components per output time step
        /// (see <see cref="GetOutputTimes"/>). The series also goes to the results file and, if asked for, to a CSV
        /// file; the node's reactions go to the reaction force collector.
        /// </summary>
        /// <param name="internalNodeNumber">Node number in the internal numbering (from 1).</param>
        /// <param name="timeSeries">The series to fill, one array of six per output time step.</param>
        /// <returns>True if successful.</returns>
        public bool TryGetTimeSeries(int internalNodeNumber, List<double[]> timeSeries)
        {
            if (!initialized || timeSeriesReconstructor == null)
                throw new InvalidOperationException("The instance has not been initialized for time series.");
            nodesRequestedTryGetTimeSeries.TryAdd(internalNodeNumber, 0);
            if (!timeSeriesReconstructor.TryGetTimeSeriesDisplacement(internalNodeNumber, timeSeries))
                return false;

            if (reactionForceCollector != null && nodesRequestedTimeSeriesReaction.TryAdd(internalNodeNumber, 0)
                && reactionForceCollector.TryGetTimeSeriesForNode(internalNodeNumber, out List<double[]>? reactions, out int nodeIndex))
            {
                timeSeriesReconstructor.TryGetTimeSeriesReactions(internalNodeNumber, nodeIndex, reactions);
            }
            sifWriter?.WriteNodalDisplacement(loadManager.GetNumberOfOutputTimeSteps(), internalNodeNumber, timeSeries, false);
            if (PrintCsvFileForTimeSeries)
                timeSeriesWriterCsv.WriteDisplacementTimeSeries(GetOutputTimes(), timeSeries, $"Displacement_Node{internalNodeNumber}.csv", input.NumberOfDigitsInCsvOutput);
            return true;
        }

        /// <summary>
        /// Complete the reconstruction: add the reactions of the nodes not requested, write the reaction force, load
        /// sum and wave elevation CSV files that the input asks for, and close the results file.
        /// </summary>
        public void Complete()
        {
            lock (lockObject)
            {
                if (completedOrCompletionFailed)
                    return;
                completedOrCompletionFailed = true;
                int digits = input.NumberOfDigitsInCsvOutput;
                if (reactionForceCollector != null && timeSeriesReconstructor != null)
                {
                    IncludeRemainingNodesInReactionForceSumCalculation();
                    if (input.NodalReactionForcesCsv)
                        reactionForceCollector.NodalReactionForcesCsv(CsvFilePrefix + "NodalReactionForces.csv", digits);
                    if (input.ReactionForceSumCsv)
                        reactionForceCollector.ReactionForceSumCsv(CsvFilePrefix + "ReactionForceSum.csv", digits);
                    logger.LogInformation(RecToolMessages.GetReactionForceMessage(reactionForceCollector.GetReactionForceSummationMeanAndStandardDeviation()));
                }
                if (timeSeriesReconstructor != null)
                {
                    var times = GetOutputTimes();
                    if (input.LoadSumCsv)
                    {
                        if (unitResponseDatabases.HasWaveResponse && timeSeriesReconstructor.TryGetTimeSeriesLoadSumWave(out List<double[]> wave))
                            timeSeriesWriterCsv.WriteLoadSumTimeSeries(times, wave, "LoadSumWave.csv", digits);
                        if (unitResponseDatabases.HasMotionResponse && timeSeriesReconstructor.TryGetTimeSeriesLoadSumMotion(out List<double[]> motion))
                            timeSeriesWriterCsv.WriteLoadSumTimeSeries(times, motion, "LoadSumMotion.csv", digits);
                        if (timeSeriesReconstructor.TryGetTimeSeriesLoadSumStatic(out List<double[]> statics))
                            timeSeriesWriterCsv.WriteLoadSumTimeSeries(times, statics, "LoadSumStatic.csv", digits);
                    }
                    if (input.WaveElevationCsv && timeSeriesReconstructor.TryGetTimeSeriesWaveElevation(out List<double[]> elevation))
                        timeSeriesWriterCsv.WriteWaveElevationTimeSeries(times, elevation, "WaveElevation.csv", digits);
                }
                sifWriter?.Dispose();
                sifWriter = null;
            }
        }
    }
}
