/*
 * Runs a fatigue analysis from the command line. It checks the requested check types and input
 * files, loads the S-N curve libraries and the hot spot and screening capacity models, and builds
 * a message-driven analysis network around one displacement-provider node. Run adds nodes in a
 * fixed order: the provider, bookkeeping action nodes, a termination node, the check nodes built
 * from each command file, and an aggregation node sized by the expected number of check results.
 * It then posts one input object, completes and awaits the network, and a node callback writes the
 * aggregated result to .lis files. Node callbacks share local variables with Run through closures,
 * and the analysis field holds the network so progress can be read while it runs.
 */
using MELVENIX.Sesam.Core.FatigueAnalysis;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;
using MELVENIX.Sesam.Core.Jnl.Parser;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Contracts;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementNodeMappingCommon;
using MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using Newtonsoft.Json;
using NJsonSchema;
using Sesam.Connector.Interfaces;
using Sesam.Connector.Interfaces.exceptions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GALDALOR.Sesam.Commons.IO;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamFatigueCheckPointElementMethod;

namespace MELVENIX.Sesam.Core.CLI.Commands.Fatigue
{

    /// <summary>
    /// Owns the analysis network for one run and releases it, and the logger, in Dispose.
    /// ExecuteAsync is the entry point, and it reads the options given to the constructor
    /// throughout the run.
    /// </summary>
    public class FatigueAnalysisRun : PostProcessingRun, IDisposable
    {
        /// <summary>
        /// Passed to whichever displacement-provider node Run creates, so every provider path gets
        /// its displacements through this one factory.
        /// </summary>
        private readonly IDisplacementSourceFactory sestraFactory;

        /// <summary>
        /// Format for every damage value written to the .lis files, always with the invariant
        /// culture. It keeps five significant digits: 0.000123456789 prints as 0.00012346 and
        /// 1.23456e-7 as 1.2346E-07.
        /// </summary>
        private const string DamageFormat = "G5";
        /// <summary>
        /// Created in Run and kept so that GetWorkProgress and GetWorkStatus can report on it from
        /// outside. It is null before Run builds it and after Dispose.
        /// </summary>
        private AnalysisNetwork? analysis;
        private FatigueExecutionOptions? executionOptions;
        /// <summary>
        /// Started just before the input message is posted. Node callbacks read its elapsed time to
        /// report the reconstruction and post-processing durations.
        /// </summary>
        private Stopwatch? timer;
        /// <summary>
        /// Only these four shell element types are passed on as valid element types in the
        /// displacement input.
        /// </summary>
        private readonly List<SesamFiniteElementType> supportedElementTypes = [SesamFiniteElementType.Shell4, SesamFiniteElementType.Shell8, SesamFiniteElementType.Shell3, SesamFiniteElementType.Shell6];

        /// <summary>
        /// Full path of the hot spot schema, set in the constructor to a file beside the executing
        /// assembly. DeserializeAndValidate reads the schema from this path each time a hot spot
        /// model is loaded.
        /// </summary>
        private readonly string jsonSchemaHotSpot = string.Empty;

        /// <summary>
        /// Full path of the screening schema, set the same way and read the same way when the
        /// screening model is loaded.
        /// </summary>
        private readonly string jsonSchemaScreening = string.Empty;

        public FatigueAnalysisRun(FatigueExecutionOptions executionOptions, IDisplacementSourceFactory sestraFactory) : base(executionOptions)
        {
            this.executionOptions = executionOptions;
            this.sestraFactory = sestraFactory;

            // Reads the verbose flag through a cast to the base options type; a null options
            // object leaves verbose logging off.
            Logger.LogVerbose = (((PostProcessingAnalysisOptions)executionOptions)?.VerboseLogging ?? false);

            // The schema files are looked up in the folder of the running assembly, not in the
            // working directory, so they have to be deployed beside it.
            jsonSchemaHotSpot = System.IO.Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "SifHotSpotModelJsonSchema.json");
            jsonSchemaScreening = System.IO.Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "SifScreeningModelJsonSchema.json");
        }

        /// <summary>
        /// These properties read the options on every access. With no options they fall back to
        /// off, the processor count, null paths or the displacement-source workflow.
        /// </summary>
        public bool CheckHotSpots => executionOptions?.CheckHotSpots ?? false;

        public bool Screen => executionOptions?.Screen ?? false;

        /// <summary>
        /// Example: on an eight-core machine with no value set, peak-and-valley processing uses 8
        /// threads.
        /// </summary>
        public int DegreeOfParallelismPeakAndValley => executionOptions?.DegreeOfParallelismPeakAndValley ?? Environment.ProcessorCount;

        public string? UserDefinedSnCurvesPath => executionOptions?.UserDefinedSnCurvesPath;

        public string? SnCurvesPath => executionOptions?.SnCurvesPath;

        public FatigueAnalysisWorkflows WorkflowType => executionOptions?.WorkflowType ?? FatigueAnalysisWorkflows.DisplacementSource;

        /// <summary>
        /// True when screening runs in a construction workflow, or when screening runs without the
        /// hot spot check and displacements are not cached on disk. Example: screening on, hot spot
        /// off, displacements in memory, displacement-source workflow gives true; adding the hot
        /// spot check makes it false. When true, the displacement-source path uses the
        /// peak-and-valley mapping node, and Run hands the screening settings to the provider node.
        /// </summary>
        private bool UseScreeningWorkflowWithPeakAndValleyCompressionOnTheFly => (Screen && ConstructionWorkflow) || (Screen && !CheckHotSpots && !executionOptions!.DisplacementOnDisk);

        /// <summary>
        /// True when the base reconstruction flag is set or the reconstruction workflow type is
        /// selected. Run uses it to choose the reconstruction provider over the displacement-source
        /// provider.
        /// </summary>
        private bool ConstructionWorkflow => ReconstructionWorkflow || WorkflowType == FatigueAnalysisWorkflows.Reconstruction;

        /// <summary>
        /// After the network is disposed, the field is set to null. From then on GetWorkProgress
        /// reports an undefined status, GetWorkStatus returns null, and a second Dispose skips the
        /// network.
        /// </summary>
        public void Dispose()
        {
            analysis?.Dispose();
            analysis = null;

            CloseLogger();

            base.Dispose();
        }

        public override WorkProgressInfo GetWorkProgress()
        {
            // Before Run creates the network, or after Dispose, this returns an undefined status
            // rather than null, unlike GetWorkStatus.
            return analysis?.GetWorkProgress() ?? new WorkProgressInfo { Status = WorkStatus.Undefined };
        }

        /// <summary>
        /// Rejects a run with neither check, logs which checks are on, runs the analysis, then logs
        /// the end time and total duration. Any failure leaves as an ExceptionWithErrorCode with
        /// code -100, except one that already has that type, which is rethrown unchanged so its own
        /// code survives. Returns 0 when Run finishes, including when Run stops early because the
        /// models hold no check points.
        /// </summary>
        public async Task<int> ExecuteAsync(FatigueAnalysisSpecification fatigueAnalysisSpecification, System.Threading.CancellationToken ct)
        {
            var analysisStartTime = DateTime.Now;

            // At least one of screening and hot spot checking must be on. With both off there is
            // nothing to compute, so the run fails before any file is read.
            if (!CheckHotSpots && !Screen)
            {
                var message = "The type of fatigue check was not specified. Specify the type of fatigue check to be done by using one or both of the --screen or --hotspot command-line options.";

                Logger.LogError(message);
                throw new ExceptionWithErrorCode(new ArgumentException(message), -100, message);
            }

            if (CheckHotSpots)
                Logger.WriteLine($"Hot spot check is ON");
            else
                Logger.WriteLine($"Hot spot check is OFF");

            if (Screen)
                Logger.WriteLine($"Screening check is ON");
            else
                Logger.WriteLine($"Screening check is OFF");

            try
            {
                await Run(fatigueAnalysisSpecification, ct);
            }
            catch (ExceptionWithErrorCode)
            {
                throw;
            }
            catch (Exception e)
            {
                // The new message carries the time of failure and the original text, and the
                // original exception becomes the inner exception.
                var message = $"{DateTime.Now:T}\t {e.Message}.";

                Logger.LogError(message);
                throw new ExceptionWithErrorCode(e, -100, message);
            }

            var analysisEndTime = DateTime.Now;
            LogContent.LogEnd(analysisEndTime);
            // The invariant culture fixes the decimal separator, and the custom format rounds to
            // whole seconds: 125.6 seconds is written as 126.
            Logger.WriteLine(FormattableString.Invariant($"Total duration (sec): {(analysisEndTime - analysisStartTime).TotalSeconds:####}"));

            return 0;
        }

        /// <summary>
        /// Returns null, not an undefined status, when no network exists.
        /// </summary>
        public WorkProgressInfo? GetWorkStatus()
        {
            return analysis?.GetWorkProgress();
        }

        /// <summary>
        /// Builds and executes the analysis network. The order matters: licenses and file paths are
        /// checked first, then the S-N curves and capacity models are loaded. The provider node
        /// comes next and supplies the element model the command-file builders need. Only when
        /// every node is in the list is the network defined, fed its one input message, completed
        /// and awaited. Intermediate stress output is written after the network closes, because the
        /// recording observers are filled while it runs.
        /// </summary>
        private async Task Run(FatigueAnalysisSpecification fatigueAnalysisSpecification, System.Threading.CancellationToken ct)
        {

            // License checks run before any input is validated. The reconstruction license is
            // checked only when the reconstruction option is set.
            CheckLicense("MELVENIX-RP-C203");
            if (executionOptions!.Reconstruction) CheckLicense("Reconstruction");

            ValidateFatigueAnalysisSpecification(fatigueAnalysisSpecification);

            var unitAdapter = UnitAdapterFactory.Create(SettingQuantityTypesFactory.Create());

            var installationSCFFiles = new List<string>();

            // Without an explicit path, the engine S-N curve file is taken from this assembly's
            // folder; an explicit path replaces it.
            var engineSCFFilePath = string.IsNullOrEmpty(SnCurvesPath)
                ? Path.Combine(GetDefaultSnCurvesFolder(), "EngineDefinedSnCurves.txt")
                : SnCurvesPath;

            if (!File.Exists(engineSCFFilePath))
            {
                throw new Exception($"Unable to load SN-curve library from file {engineSCFFilePath}.");
            }

            // The engine library is always first in the list and the user-defined file, if any,
            // comes after it, so the library factory gets one or two files.
            installationSCFFiles.Add(engineSCFFilePath);

            // A user-defined path that is given but missing is an error, not skipped, so a
            // mistyped path stops the run.
            if (!string.IsNullOrEmpty(UserDefinedSnCurvesPath))
            {
                if (File.Exists(UserDefinedSnCurvesPath))
                {
                    installationSCFFiles.Add(UserDefinedSnCurvesPath);
                    Logger.WriteLine("User-defined SN-curves loaded from " + UserDefinedSnCurvesPath);
                }
                else
                {
                    {
                        throw new Exception($"Unable to load user-defined SN-curve library from file {UserDefinedSnCurvesPath}.");
                    }
                }
            }

            var installationSnCurveLibrary = SnCurveLibraryFactory.Create(installationSCFFiles, unitAdapter);

            // The lists start empty, so a check that was not requested adds nothing to the element
            // selection or the check point count.
            var hotSpotElements = Enumerable.Empty<int>();
            var screeningElements = Enumerable.Empty<int>();
            var hotSpotModels = Enumerable.Empty<SifHotSpotJson>();
            SifScreeningModelJson? screeningModel = null;

            if (CheckHotSpots)
            {
                hotSpotModels = GetHotSpotModels(fatigueAnalysisSpecification.HotSpotModelFile!).Values;
                // Hot spot patches can share elements, so duplicates are removed. Example: patches
                // with elements [10, 11] and [11, 12] give 10, 11, 12.
                hotSpotElements = hotSpotModels.SelectMany(hs => hs.HotSpotPatch!.Elements).Distinct();
            }

            if (Screen)
            {
                screeningModel = GetScreeningModel(fatigueAnalysisSpecification.ScreeningModelFile!);
                screeningElements = screeningModel!.ScreeningElements.Select(se => se.Element).Distinct();
                // The provider's element list becomes the union of hot spot and screening
                // elements, so one displacement pass serves both checks. The screening ids are
                // also kept separately for the construction input.
                hotSpotElements = hotSpotElements.Concat(screeningElements).Distinct();
            }

            // Counts hot spots when that check is on and screening elements when screening is on.
            // Example: a hot spot check with 0 hot spots and screening off gives 0. The run then
            // ends here without creating the network, and ExecuteAsync still returns 0.
            if ((CheckHotSpots ? hotSpotModels.Count() : 0) + (Screen ? screeningModel!.ScreeningElements.Count : 0) == 0)
            {
                Logger.WriteLine("No check points were found in the fatigue JSON model. The analysis is stopped because there are no check points to process.", true);
                return;
            }

            // The network is created only once there is work. Its parallelism comes from the base
            // class, and the token lets callers cancel it.
            analysis = new AnalysisNetwork(DegreeOfParallelism, ct);
            timer = new();

            // Both branches set analysisInput and elementModel through out parameters. The input
            // is the message posted later. The element model supplies the result-file postfix and
            // is passed to the workflow builders.
            IAnalysisNetworkNode elementDisplacementProviderAndInput = ConstructionWorkflow
                ? GetConstructionElementDisplacementProviderAndInput(fatigueAnalysisSpecification, hotSpotElements, screeningElements, supportedElementTypes, out var analysisInput, out var elementModel)
                : GetElementDisplacementProviderAndInput(fatigueAnalysisSpecification, hotSpotElements, supportedElementTypes, out analysisInput, out elementModel);

            TimeSpan postProcessingDuration = new();

            // Set by displacementCompletedNode when the provider reports completion and read by
            // finalizationNode; the two callbacks share it through the closure.
            ElementDisplacementCompletedMessage? completionMessage = null;

            var displacementCompletedNode = new ActionNode<ElementDisplacementCompletedMessage>(m =>
            {
                completionMessage = m;
            });

            // Logs the temporary disk space reported with the time-series completion, in whole MB
            // by integer division: 2,500,000,000 bytes shows as 2500 MB. A size of zero is not
            // logged.
            var analysisStartNode = new MELVENIX.Sesam.Core.Workflow.Network.Nodes.ActionNode<TimeSeriesCompletedMessage>(c =>
            {
                if (c.SizeOfTemporaryStorageBytes > 0)
                {
                    Logger.WriteLine($"Disk requirement for temporary storage of displacements: {c.SizeOfTemporaryStorageBytes / 1000000} MB");
                }
            });

            // Result files from this node go into the working directory and carry the element
            // model's superelement number as a postfix.
            var checkPointIdLookupNode = new FatigueCheckPointResultsStorageNode
            {
                ResultDirectory = GetWorkingDirectory(),
                ResultFilePostfix = $"F{elementModel.SuperElementNumber}"
            };

            // Runs when the aggregated result arrives. It saves the elapsed time as the
            // post-processing duration and then writes the .lis files. The timer keeps running
            // afterwards, so later steps do not count toward that duration.
            var resultsNode = new ActionNode<AggregatedFatigueCheckResult>(r =>
            {
                postProcessingDuration = timer.Elapsed;
                SaveDamageResults(r, GetWorkingDirectory());
            });

            // Cleans up the displacement source's temporary files once the aggregated result
            // arrives, using the completion message captured earlier.
            var finalizationNode = new ActionNode<AggregatedFatigueCheckResult>(c =>
            {
                // completionMessage is assigned when the displacement provider reports completion.
                // The null-conditional keeps the node from throwing.
                completionMessage?.DisplacementResultSource?.CleanUpFiles();
            });

            // The base nodes go in first. Screening and hot spot nodes and the aggregation node
            // are appended below, and Define receives the whole list at once.
            List<IAnalysisNetworkNode> workflowNodes =
            [
                elementDisplacementProviderAndInput,
                analysisStartNode,
                resultsNode,
                checkPointIdLookupNode,
                displacementCompletedNode,
                finalizationNode,
                GetTerminationNode(),
            ];

            // Total number of check results the aggregation node is created with. Each check
            // workflow adds its number of check nodes times its number of screening elements or
            // hot spots.
            var sumOfParallelizationGroups = 0;

            // Null observers are the default, so check nodes always have an observer to call.
            // Recording observers replace them only when the screening commands ask for stress
            // histories or ranges.
            IPrincipalStressHistoryObserver principalStressObserver = new NullPrincipalStressHistoryObserver();
            IStressRangeObserver stressRangeObserver = new NullStressRangeObserver();
            CheckPointIdLookup? checkPointIdLookup = null;
            // Defaults for when screening is off. They reach the intermediate writer below, which
            // runs only if screening asked for such output.
            var elementScreeningMethod = SesamFatigueCheckPointElementMethod.Screening2D;
            ICheckPointAnalysisDataOptions analysisDataOutputOptions = CheckPointAnalysisDataOptions.None;
            AnalysisDataTextFileFormat textFileFormat = AnalysisDataTextFileFormat.Dat;
            var csvSeparator = ',';

            if (Screen)
            {
                string screeningJnlFile = fatigueAnalysisSpecification?.ScreeningCommandFile!;
                var screeningCommands = LoadJnlCommands(screeningJnlFile);
                // The two flags select screening validation here and hot spot validation in the
                // hot spot block below.
                var commandsValidationResult = MELVENIX.Sesam.Core.Workflow.Sestra.Jnl.FatigueJnlValidator.ValidateCommandSequence(true, false, screeningCommands);

                if (!commandsValidationResult.IsValid)
                {
                    LogJnlErrors(screeningJnlFile, commandsValidationResult);
                    throw new Exception($"Error in screening JNL file {screeningJnlFile}. Details can be found in the SCORE.MLG file.");
                }

                // The builder gets the screening model and no hot spots. The last argument tells
                // it whether the on-the-fly peak-and-valley path is in use.
                var jnlWorkflowBuilder = new FatigueJnlWorkflowBuilder(elementModel, elementModel, screeningModel!, hotSpots: null, installationSnCurveLibrary, unitAdapter, UseScreeningWorkflowWithPeakAndValleyCompressionOnTheFly);
                // The workflow is materialised once with ToArray because it is enumerated several
                // times below: added to the list, counted, and searched for k-factors and check
                // nodes.
                var screeningPostProcessingWorkflow = jnlWorkflowBuilder.BuildWorkflow(screeningCommands!).ToArray();
                // The builder's settings are read after BuildWorkflow, since they come from the
                // commands it has just processed.
                elementScreeningMethod = jnlWorkflowBuilder.GetElementScreeningMethod();
                analysisDataOutputOptions = jnlWorkflowBuilder.GetAnalysisDataOutputOptions();
                textFileFormat = jnlWorkflowBuilder.GetTextFileFormat();
                csvSeparator = jnlWorkflowBuilder.GetCsvSeparator();

                if (analysisDataOutputOptions.WriteStressHistories)
                {
                    principalStressObserver = new RecordingPrincipalStressHistoryObserver();
                }

                if (analysisDataOutputOptions.WriteStressRanges)
                {
                    stressRangeObserver = new RecordingStressRangeObserver();
                }

                // A sector method set in the commands while the method is Screening2D only
                // produces a warning, not an error.
                if (jnlWorkflowBuilder.WasSectorMethodExplicitlyAssigned()
                    && jnlWorkflowBuilder.GetElementScreeningMethod() == SesamFatigueCheckPointElementMethod.Screening2D)
                {
                    Trace.TraceWarning("ASSIGN ELEMENT-SCREENING-SECTOR-METHOD has no effect because the active screening method is Screening2D. "
                        + "The sector method is only used with MAX-PRINCIPAL-STRESS.");
                }

                workflowNodes.AddRange(screeningPostProcessingWorkflow);
                // Example: two element check nodes and 500 effective screening elements add 1000
                // to the expected result count.
                var sumOfScreeningWorkflowParallelizationGroups = screeningPostProcessingWorkflow.Count(n => (n is ElementFatigueCheckNode || n is HotSpotFatigueCheckNode));
                sumOfParallelizationGroups += sumOfScreeningWorkflowParallelizationGroups * jnlWorkflowBuilder.GetEffectiveScreeningElementCount(screeningModel);

                // Sets a process-wide CSV flag from the options.
                CsvWriterOptions.WriteToCsv = executionOptions!.ElementStressToCsv;

                var elementSets = (IElementSets)elementModel;

                // Maps internal element ids to the check point ids on that element, so each
                // internal element can be traced back to its check points. Example: entries for
                // external element 1001 with check points 5 and 6, where 1001 maps to internal 17,
                // give {17: [5, 6]}.
                checkPointIdLookup = new CheckPointIdLookup(
                    screeningModel.ScreeningElements
                        .GroupBy(se => elementSets.ExternalToInternalElementIds[se.Element])
                        .ToDictionary(
                            g => g.Key,
                            g => (IReadOnlyList<int>)g.Select(se => se.CheckPointId).ToList()));

                // The provider gets the screening configuration only in the on-the-fly path, and
                // only when it accepts these settings. Otherwise the else branch gives the
                // settings to each element check node.
                if (UseScreeningWorkflowWithPeakAndValleyCompressionOnTheFly
                    && elementDisplacementProviderAndInput is IFlsDisplacementProviderSettings fatigueReconstructionStrainTransformationNode)
                {

                    // K-factor specifications are gathered from every element check node, but the
                    // assignment mapper comes from the first node that has one.
                    var stressTypeKFactorsSpecifications = GetStressTypeKFactorsSpecificationsFromWorkflow(screeningPostProcessingWorkflow);
                    var stressTypeKFactorsAssignments = GetStressTypeKFactorsAssignmentsFromWorkflow(screeningPostProcessingWorkflow);

                    // The weld normal line map is built from the screening model first, and
                    // command-file assignments may then be overlaid on it.
                    var weldNormalLineDefinitions = BuildWeldNormalLineDictionary(
                        screeningModel,
                        jnlWorkflowBuilder.GetSectorMethod(),
                        jnlWorkflowBuilder.GetElementScreeningMethod(),
                        jnlWorkflowBuilder.GetUseWeldNormalLine(),
                        jnlWorkflowBuilder.GetSectorAngleDegrees());

                    if (jnlWorkflowBuilder.GetUseWeldNormalLine())
                    {
                        var wnlDefinitionDirectives = jnlWorkflowBuilder.GetWeldNormalLineDefinitions();
                        var checkpointSetAssignments = jnlWorkflowBuilder.GetWeldNormalLineToCheckpointSetAssignments();
                        // Check point set assignments are overlaid before element assignments, so
                        // the element assignments are applied last.
                        if (checkpointSetAssignments.Count > 0)
                        {
                            ScreeningWeldNormalLineHelper.OverlayCheckpointSetAssignments(
                                weldNormalLineDefinitions,
                                wnlDefinitionDirectives,
                                jnlWorkflowBuilder.GetCheckpointSetDefinitions(),
                                checkpointSetAssignments,
                                jnlWorkflowBuilder.GetSectorAngleDegrees(),
                                screeningModel);
                        }

                        var elementAssignments = jnlWorkflowBuilder.GetWeldNormalLineToElementAssignments();
                        if (elementAssignments.Count > 0)
                        {
                            // A screening model with no element list gives an empty id sequence
                            // instead of null.
                            var screeningElementIds = screeningModel.ScreeningElements?.Select(e => e.Element) ?? Enumerable.Empty<int>();
                            ScreeningWeldNormalLineHelper.OverlayJnlAssignments(
                                weldNormalLineDefinitions,
                                wnlDefinitionDirectives,
                                elementAssignments,
                                jnlWorkflowBuilder.GetSectorAngleDegrees(),
                                screeningElementIds,
                                null);
                        }
                    }

                    // The provider receives everything the screening check needs, including the
                    // S-N library, units, the peak-and-valley thread count, the working directory
                    // and the weld normal lines.
                    fatigueReconstructionStrainTransformationNode.SetProperties(
                        jnlWorkflowBuilder.GetFatigueCheckPointSpecificationSestra(),
                        stressTypeKFactorsSpecifications,
                        stressTypeKFactorsAssignments,
                        installationSnCurveLibrary,
                        unitAdapter,
                        SesamCoreContext.ScreeningDecimation_and_PostProcessing,
                        DegreeOfParallelismPeakAndValley,
                        jnlWorkflowBuilder.GetElementScreeningMethod(),
                        jnlWorkflowBuilder.GetSectorMethod(),
                        jnlWorkflowBuilder.GetTimeHistoryDirective(),
                        executionOptions!.WorkingDirectory,
                        weldNormalLineDefinitions);
                    // The history observer goes to the provider and the range observer to each
                    // element check node, so both recordings fill up during the run.
                    fatigueReconstructionStrainTransformationNode.PrincipalStressHistoryObserver = principalStressObserver;
                    fatigueReconstructionStrainTransformationNode.CheckPointIdLookup = checkPointIdLookup;

                    foreach (var checkNode in screeningPostProcessingWorkflow.OfType<ElementFatigueCheckNode>())
                    {
                        checkNode.StressRangeObserver = stressRangeObserver;
                    }

                    // Added only in this path. When the reconstructed time series reports
                    // completion, it logs peak memory in whole MB (by integer division) and the
                    // elapsed time so far.
                    var wnl = new ActionNode<ReconstructedTimeSeriesCompletedMessage>(m => {
                        var duration = timer.Elapsed;
                        Logger.WriteLine($"Peak physical memory used (Displacement reconstruction): {Process.GetCurrentProcess().PeakWorkingSet64 / 1000000} MB");
                        Logger.WriteLine($"Peak paged memory used (Displacement reconstruction): {Process.GetCurrentProcess().PeakPagedMemorySize64 / 1000000} MB");
                        Logger.WriteLine($"Displacement reconstruction duration (sec):\t{duration.TotalSeconds:F0}");
                    });
                    workflowNodes.Add(wnl);
                }
                else
                {
                    // Without on-the-fly compression, each element check node gets the working
                    // directory and both observers directly.
                    foreach (var nd in screeningPostProcessingWorkflow.OfType<ElementFatigueCheckNode>())
                    {
                        nd.WorkingDirectory = executionOptions!.WorkingDirectory;
                        nd.PrincipalStressHistoryObserver = principalStressObserver;
                        nd.StressRangeObserver = stressRangeObserver;
                    }
                }
            }

            if (CheckHotSpots)
            {
                string hsJnlFile = fatigueAnalysisSpecification?.HotSpotCommandFile!;
                var hsCommands = LoadJnlCommands(hsJnlFile);
                // Validated as hot spot commands; invalid commands are logged and stop the run
                // before any node is built.
                var hsCommandsValidationResult = MELVENIX.Sesam.Core.Workflow.Sestra.Jnl.FatigueJnlValidator.ValidateCommandSequence(false, true, hsCommands);

                if (!hsCommandsValidationResult.IsValid)
                {
                    LogJnlErrors(hsJnlFile, hsCommandsValidationResult);
                    throw new Exception($"Error in Hot spot JNL file {hsJnlFile}. Details can be found in the SCORE.MLG file.");
                }

                // The hot spot builder never uses the on-the-fly path and gets no screening model.
                var jnlWorkflowBuilder = new FatigueJnlWorkflowBuilder(elementModel, elementModel, screeningModel: null, hotSpotModels, installationSnCurveLibrary, unitAdapter, false);
                var hotSpotFatigueCheckWorkflow = jnlWorkflowBuilder.BuildWorkflow(hsCommands).ToArray();
                workflowNodes.AddRange(hotSpotFatigueCheckWorkflow);
                var sumOfHotSpotWorkflowParallelizationGroups = hotSpotFatigueCheckWorkflow.Count(n => n is HotSpotFatigueCheckNode || n is ElementFatigueCheckNode);
                // Example: three hot spot check nodes and 40 hot spots add 120. With the 1000 from
                // screening, the aggregation node is created with 1120.
                sumOfParallelizationGroups += sumOfHotSpotWorkflowParallelizationGroups * hotSpotModels.Count();
            }

            // Created last so it receives the final count from both check types.
            var resultSetAggregationNode = new FatigueResultSetAggregationNode(sumOfParallelizationGroups);
            workflowNodes.Add(resultSetAggregationNode);

            // The network is defined only after every node is in the list.
            await analysis.Define(workflowNodes, false);

            Logger.WriteLine($"{DateTime.Now:T} Starting fatigue workflow execution.");

            // The timer starts right before the single input message is posted, so node callbacks
            // measure from the start of execution.
            timer.Start();
            await analysis.PostMessageAsync(analysisInput);

            // Completing the network after its one input means no more input will come. The wait
            // that follows is bounded at seven days.
            await analysis.CompleteAsync();

            await analysis.AwaitNetworkCompletionAsync(TimeSpan.FromDays(7));
            analysis.Close();

            // Intermediate output uses what was recorded during the run. Each cast gives null when
            // that observer is not a recording one, for example when only ranges were requested.
            if (analysisDataOutputOptions.WriteStressHistories || analysisDataOutputOptions.WriteStressRanges)
            {
                IReadOnlyDictionary<(int Element, int Checkpoint), (IReadOnlyList<double> ElementLocalNormalStresses, IReadOnlyList<ResultPointStressHistory> StressHistories)>? accumulatedStressHistories =
                    (principalStressObserver as RecordingPrincipalStressHistoryObserver)?.GetAccumulatedHistories();
                IReadOnlyDictionary<(int Element, int Checkpoint), Workflow.Sestra.Fatigue.StressRangeEntry>? accumulatedStressRanges =
                    (stressRangeObserver as RecordingStressRangeObserver)?.GetAccumulatedStressRangeEntries();
                var intermediateWriter = ResultWriterIntermediateFactory.Create(analysisDataOutputOptions, textFileFormat, csvSeparator);
                // Directional statistics are always written with the Miner method.
                intermediateWriter.Write(executionOptions!.WorkingDirectory,
                    elementScreeningMethod, DirectionStatisticsMethod.Miner, accumulatedStressHistories, accumulatedStressRanges);
            }

            timer.Stop();
            // This is the value captured when the aggregated result arrived; it stays zero if that
            // callback never ran.
            Logger.WriteLine($"Post processing duration (sec):\t{postProcessingDuration.TotalSeconds:F0}");
            Logger.WriteLine($"{DateTime.Now:T} Ending fatigue workflow execution.");

            Logger.WriteLine($"Peak physical memory used: {Process.GetCurrentProcess().PeakWorkingSet64 / 1000000} MB");
            Logger.WriteLine($"Peak paged memory used: {Process.GetCurrentProcess().PeakPagedMemorySize64 / 1000000} MB");
        }

        /// <summary>
        /// Returns the k-factor mapper of the first element check node that has one, or null when
        /// no node has one.
        /// </summary>
        private static Workflow.Sestra.ElementMapping.ElementMapper<Workflow.Sestra.Fatigue.StressTypeKFactorsSpecification>? GetStressTypeKFactorsAssignmentsFromWorkflow(IEnumerable<IAnalysisNetworkNode> screeningPostProcessingWorkflow)
        {
            foreach (var workflowNode in screeningPostProcessingWorkflow)
            {
                if (workflowNode is ElementFatigueCheckNode eFNode && eFNode.ElementMapperStressTypeKFactors != null)
                {
                    return eFNode.ElementMapperStressTypeKFactors;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects the k-factor assignments of every element check node in workflow order. Nodes
        /// without assignments are skipped, and the result is an empty list, not null, when there
        /// are none.
        /// </summary>
        private static List<Assignment<Workflow.Sestra.Fatigue.StressTypeKFactorsSpecification>> GetStressTypeKFactorsSpecificationsFromWorkflow(IEnumerable<IAnalysisNetworkNode> screeningPostProcessingWorkflow)
        {
            List<Assignment<Workflow.Sestra.Fatigue.StressTypeKFactorsSpecification>>? stressTypeKFactorsSpecifications = [];

            foreach (var workflowNode in screeningPostProcessingWorkflow)
            {
                if (workflowNode is ElementFatigueCheckNode eFNode && eFNode.StressTypeKFactorsAssignments != null)
                {
                    stressTypeKFactorsSpecifications.AddRange(eFNode.StressTypeKFactorsAssignments);
                }
            }

            return stressTypeKFactorsSpecifications;
        }

        /// <summary>
        /// The network terminates once every listed message type has been received. With the base
        /// reconstruction flag it also waits for reconstruction completion, and with screening too
        /// for the reconstructed time series. Otherwise the aggregated fatigue result alone ends
        /// it.
        /// </summary>
        private IAnalysisNetworkNode GetTerminationNode()
        {
            if (ReconstructionWorkflow)
            {
                if (Screen)
                {
                    return AnalysisNetwork.TerminateWhen().Received<ReconstructedTimeSeriesCompletedMessage>().Received<AggregatedFatigueCheckResult>().Received<ReconstructionCompletedMessage>();
                }
                else
                {
                    return AnalysisNetwork.TerminateWhen().Received<AggregatedFatigueCheckResult>().Received<ReconstructionCompletedMessage>();
                }
            }
            else
            {
                return AnalysisNetwork.TerminateWhen().Received<AggregatedFatigueCheckResult>();
            }
        }

        /// <summary>
        /// A displacement provider is selected and input is created for that.
        /// </summary>
        /// <param name="fatigueAnalysisSpecification">Analysis specification.</param>
        /// <param name="selectedElements">Elements for which displacement must be provided.</param>
        /// <param name="validElementTypes">Valid element types in model.</param>
        /// <returns>A displacement provider.</returns>
        private IAnalysisNetworkNode GetConstructionElementDisplacementProviderAndInput(FatigueAnalysisSpecification fatigueAnalysisSpecification, IEnumerable<int> selectedElements, IEnumerable<int> screeningElements, IEnumerable<SesamFiniteElementType> validElementTypes, out object reconstructionInput, out ElementModel elementModel)
        {
            // Reconstruction threads are fixed at 1 for the reconstruction workflow type and
            // otherwise come from the base class. Displacements are read from file only for that
            // same workflow type.
            FlsReconstructionInput flsReconstructionInput = new FlsReconstructionInput
            {
                WorkingDirectory = WorkingDirectory,
                ModelFile = GetFilePath(fatigueAnalysisSpecification.ModelFile!),
                SelectedElements = selectedElements.ToArray(),
                NumberOfReconstructionThreads = WorkflowType == FatigueAnalysisWorkflows.Reconstruction ? 1 : NumberOfReconstructionThreads,
                NumberOfProcessingThreads = DegreeOfParallelismPeakAndValley,
                Screen = Screen,
                CheckHotSpots = CheckHotSpots,
                DisplacementResultFile = fatigueAnalysisSpecification.ResultsInterfaceFile!,
                ReadDisplacementsFromFile = WorkflowType == FatigueAnalysisWorkflows.Reconstruction,
                ScreeningElementIds = screeningElements.ToArray()
            };

            // The base class fills in the remaining reconstruction settings from the
            // specification.
            SetReconstructionProperties(flsReconstructionInput, fatigueAnalysisSpecification);

            reconstructionInput = flsReconstructionInput;

            // The element model is opened from the resolved model path once the input is built.
            elementModel = ElementModel.Open(flsReconstructionInput.ModelFile);

            return new FlsReconstructionNode(sestraFactory);
        }

        /// <summary>
        /// A displacement provider is selected and input is created for that.
        /// </summary>
        /// <param name="fatigueAnalysisSpecification">Analysis specification.</param>
        /// <param name="selectedElements">Elements for which displacement must be provided.</param>
        /// <param name="validElementTypes">Valid element types in model.</param>
        /// <returns>A displacement provider.</returns>
        private IAnalysisNetworkNode GetElementDisplacementProviderAndInput(FatigueAnalysisSpecification fatigueAnalysisSpecification, IEnumerable<int> selectedElements, IEnumerable<SesamFiniteElementType> validElementTypes, out object analysisInput, out ElementModel elementModel)
        {
            SestraElementDisplacementPipelineInput? sestraInput = null;

            if (fatigueAnalysisSpecification == null)
            {
                throw new ArgumentException($"Fatigue analysis specification is null.", nameof(fatigueAnalysisSpecification));
            }

            // Only the displacement-source workflow type is accepted here; Run sends the
            // reconstruction type down the construction path instead.
            if (WorkflowType != FatigueAnalysisWorkflows.DisplacementSource)
                throw new Exception("An invalid workflow type is specified.");

            // All file paths are resolved through GetFilePath. A missing load file becomes an
            // empty path, which validation allows with a warning.
            sestraInput = new SestraElementDisplacementPipelineInput
            {
                ResultsInterfaceFile = GetFilePath(fatigueAnalysisSpecification.ResultsInterfaceFile!),
                InputFilePath = GetFilePath(fatigueAnalysisSpecification.SestraInputFile!),
                FemFilePath = GetFilePath(fatigueAnalysisSpecification.ModelFile!),
                LoadFilePath = string.IsNullOrEmpty(fatigueAnalysisSpecification.LoadFile) ? string.Empty : GetFilePath(fatigueAnalysisSpecification.LoadFile),
                WorkingDirectory = GetWorkingDirectory(),
                SelectedElements = selectedElements.ToArray(),
                CacheDisplacementsOnDisk = executionOptions!.DisplacementOnDisk,
                ValidElementTypes = validElementTypes,
                SestraPath = executionOptions.SestraPath
            };

            IAnalysisNetworkNode displacementProviderAndInput;

            // The peak-and-valley mapping node is used when screening runs on the fly; otherwise
            // the displacement handling node is used.
            if (UseScreeningWorkflowWithPeakAndValleyCompressionOnTheFly)
            {
                displacementProviderAndInput = new SestraPeakAndValleyMappingNode(sestraFactory, null);
            }
            else
            {
                displacementProviderAndInput = new SestraElementDisplacementHandlingNode(sestraFactory);
            }

            // The element model comes from the input object, so it uses the resolved model file.
            elementModel = sestraInput.GetElementModel();

            analysisInput = sestraInput;

            return displacementProviderAndInput;
        }

        /// <summary>
        /// Checks the specification before any file is read. The model file is always required.
        /// Which other files are required depends on the workflow: an input file and optional load
        /// file for the displacement-source workflow without the base reconstruction flag, a
        /// results interface file for the reconstruction type, and the reconstruction input when
        /// the base flag is set. Each requested check then needs its command and capacity model
        /// files. Every failure is traced as an error and thrown.
        /// </summary>
        private void ValidateFatigueAnalysisSpecification(FatigueAnalysisSpecification fatigueAnalysisSpecification)
        {
            var modelFilePath = fatigueAnalysisSpecification.ModelFile;

            if (string.IsNullOrEmpty(modelFilePath))
            {
                var modelFileMessage = "An element model file (T*.FEM) is not given.";
                Trace.TraceError(modelFileMessage);
                throw new ArgumentException(modelFileMessage, nameof(fatigueAnalysisSpecification.ModelFile));
            }

            // Relative paths are resolved through GetFilePath before the existence check.
            modelFilePath = GetFilePath(modelFilePath);

            if (!File.Exists(modelFilePath))
            {
                var modelFileMessage = $"The element model ((T*.FEM) file {modelFilePath} does not exist.";
                Trace.TraceError(modelFileMessage);
                throw new ArgumentException(modelFileMessage, nameof(fatigueAnalysisSpecification.ModelFile));
            }

            // The branches are tested in order, so the base reconstruction flag reaches its own
            // branch only when the workflow type is not the reconstruction type.
            if (WorkflowType == FatigueAnalysisWorkflows.DisplacementSource && !ReconstructionWorkflow)
            {
                var sestraInputFile = fatigueAnalysisSpecification.SestraInputFile;

                if (string.IsNullOrEmpty(sestraInputFile))
                {
                    var sestraInputFileMessage = "A Sestra run is needed, but a Sestra input file is not given.";
                    Trace.TraceError(sestraInputFileMessage);
                    throw new ArgumentException(sestraInputFileMessage, nameof(fatigueAnalysisSpecification.SestraInputFile));
                }

                sestraInputFile = GetFilePath(fatigueAnalysisSpecification.SestraInputFile!);

                if (!File.Exists(sestraInputFile))
                {
                    var sestraInputFileMessage = $"A Sestra run  is needed, but the specified Sestra input file {sestraInputFile} does not exist.";
                    Trace.TraceError(sestraInputFileMessage);
                    throw new ArgumentException(sestraInputFileMessage, nameof(fatigueAnalysisSpecification.SestraInputFile));
                }

                var loadFile = fatigueAnalysisSpecification.LoadFile;

                // A missing load file is allowed and only warned about; a load file that is given
                // but absent is an error.
                if (string.IsNullOrEmpty(loadFile))
                {
                    Trace.TraceWarning("A Sestra run is needed, but a load file is not given. It is assumed that the load is specified at the model file.");
                }
                else
                {
                    loadFile = GetFilePath(loadFile);
                    if (!File.Exists(loadFile))
                    {
                        var loadFileMessage = $"A Sestra run  is needed, but the load file {loadFile} does not exist.";
                        Trace.TraceError(loadFileMessage);
                        throw new ArgumentException(loadFileMessage, nameof(fatigueAnalysisSpecification.LoadFile));
                    }
                }
            }
            else if (WorkflowType == FatigueAnalysisWorkflows.Reconstruction)
            {
                var resultsInterfaceFile = fatigueAnalysisSpecification.ResultsInterfaceFile;

                if (string.IsNullOrEmpty(resultsInterfaceFile))
                {
                    var message = "A Sesam Results Interface File is needed, but such file is not specified.";
                    Trace.TraceError(message);
                    throw new ArgumentException(message, nameof(fatigueAnalysisSpecification.ResultsInterfaceFile));
                }

                resultsInterfaceFile = GetFilePath(resultsInterfaceFile);
                if (!File.Exists(resultsInterfaceFile))
                {
                    var message = $"The specified Sesam Results Interface File {resultsInterfaceFile} does not exist.";
                    Trace.TraceError(message);
                    throw new ArgumentException(message, nameof(fatigueAnalysisSpecification.ResultsInterfaceFile));
                }
            }
            else if (ReconstructionWorkflow)
            {
                // With the base reconstruction flag, screening and hot spot checks must run
                // separately.
                if (Screen && CheckHotSpots)
                {
                    var message = "A combined hotspot and screening reconstruction run is not supported. Hotspot and screening must be run separately with the -rec command-line option.";
                    Trace.TraceError(message);
                    throw new Exception(message);
                }

                ValidateReconstructionInput(fatigueAnalysisSpecification);
            }
            else
            {
                // Any other combination of workflow type and flags is rejected.
                throw new ArgumentException($"The specified workflow type is not supported.", nameof(WorkflowType));
            }

            // Each requested check needs both its command file and its capacity model file, and
            // both must exist.
            if (CheckHotSpots)
            {
                var hotSpotCommandFile = fatigueAnalysisSpecification.HotSpotCommandFile;

                if (string.IsNullOrEmpty(hotSpotCommandFile))
                {
                    var message = "Hot spot check is requested, but a hot spot command (JNL) file is not given.";
                    Trace.TraceError(message);
                    throw new ArgumentException(message, nameof(fatigueAnalysisSpecification.HotSpotCommandFile));
                }

                hotSpotCommandFile = GetFilePath(hotSpotCommandFile);

                if (!File.Exists(hotSpotCommandFile))
                {
                    var message = $"Hot spot check is requested, but the specified hot spot command (JNL) file {hotSpotCommandFile} does not exist.";
                    Trace.TraceError(message);
                    throw new ArgumentException(message, nameof(fatigueAnalysisSpecification.HotSpotCommandFile));
                }

                var hotSpotModelFile = fatigueAnalysisSpecification.HotSpotModelFile;

                if (string.IsNullOrEmpty(hotSpotModelFile))
                {
                    var message = "Hot spot check is requested, but a hot spot capacity model (JSON) file is not given.";
                    Trace.TraceError(message);
                    throw new ArgumentException(message, nameof(fatigueAnalysisSpecification.HotSpotModelFile));
                }

                hotSpotModelFile = GetFilePath(hotSpotModelFile);

                if (!File.Exists(hotSpotModelFile))
                {
                    var message = $"Hot spot check is requested, but the specified hot spot capacity model (JSON) file {hotSpotModelFile} does not exist.";
                    Trace.TraceError(message);
                    throw new ArgumentException(message, nameof(fatigueAnalysisSpecification.HotSpotModelFile));
                }
            }

            if (Screen)
            {
                var screeningCommandFile = fatigueAnalysisSpecification.ScreeningCommandFile;

                if (string.IsNullOrEmpty(screeningCommandFile))
                {
                    var message = "Screening check is requested, but a screening command (JNL) file is not given.";
                    Trace.TraceError(message);
                    throw new ArgumentException(message, nameof(fatigueAnalysisSpecification.ScreeningCommandFile));
                }

                screeningCommandFile = GetFilePath(screeningCommandFile);

                if (!File.Exists(screeningCommandFile))
                {
                    var message = $"Screening check is requested, but the specified screening command (JNL) file {screeningCommandFile} does not exist.";
                    Trace.TraceError(message);
                    throw new ArgumentException(message, nameof(fatigueAnalysisSpecification.ScreeningCommandFile));
                }

                var screeningModelFile = fatigueAnalysisSpecification.ScreeningModelFile;

                if (string.IsNullOrEmpty(screeningModelFile))
                {
                    var message = "Screening check is requested, but a screening capacity model (JSON) file is not given.";
                    Trace.TraceError(message);
                    throw new ArgumentException(message, nameof(fatigueAnalysisSpecification.ScreeningModelFile));
                }

                screeningModelFile = GetFilePath(screeningModelFile);

                if (!File.Exists(screeningModelFile))
                {
                    var message = $"Screening check is requested, but the specified screening capacity model (JSON) file {screeningModelFile} does not exist.";
                    Trace.TraceError(message);
                    throw new ArgumentException(message, nameof(fatigueAnalysisSpecification.ScreeningModelFile));
                }
            }
        }

        /// <summary>
        /// Writes one .lis file per run name and requested check type into the directory, creating
        /// the directory if needed. Each write is retried on IO errors.
        /// </summary>
        private void SaveDamageResults(AggregatedFatigueCheckResult aggregatedResults, string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            if (CheckHotSpots)
            {
                // Save hot spot results.

                var resultGroups = aggregatedResults.FatigueCheckPointResults
                .Where(r => r.RunCalculationType == RunCalculationType.HotspotFatigueCheckPlate || r.RunCalculationType == RunCalculationType.HotspotFatigueCheckPlateMultiDir || r.RunCalculationType == RunCalculationType.HotspotMultiaxial).GroupBy(r => r.RunName);

                foreach (var runResultGroup in resultGroups)
                {
                    string runName = runResultGroup.Key;
                    var resultGroupFilePath = Path.Combine(directory, $"SesamCore_{runName}.lis");
                    // The first result's calculation type picks the layout for the whole group.
                    // Multiaxial results use the same plate layout as the plain plate check.
                    var runCalculationType = runResultGroup.FirstOrDefault()?.RunCalculationType;

                    if (runCalculationType == RunCalculationType.HotspotFatigueCheckPlate)
                    {
                        Retry<IOException>(() => SaveHotspotPlateResultsToLisFile(resultGroupFilePath, runResultGroup));
                        continue;
                    }

                    if (runCalculationType == RunCalculationType.HotspotFatigueCheckPlateMultiDir)
                    {
                        Retry<IOException>(() => SaveHotspotPlateMultiDirResultsToLisFile(resultGroupFilePath, runName, runResultGroup));
                        continue;
                    }

                    if (runCalculationType == RunCalculationType.HotspotMultiaxial)
                    {
                        Retry<IOException>(() => SaveHotspotPlateResultsToLisFile(resultGroupFilePath, runResultGroup));
                        continue;
                    }
                }
            }

            if (Screen)
            {
                // Save screening results.

                var resultGroups = aggregatedResults.FatigueCheckPointResults
                .Where(r => r.RunCalculationType == RunCalculationType.ElementFatigueCheck).GroupBy(r => r.RunName);

                foreach (var runResultGroup in resultGroups)
                {
                    string runName = runResultGroup.Key;
                    var resultGroupFilePath = Path.Combine(directory, $"SesamCore_{runName}.lis");

                    // All screening groups go through one writer, which checks the element check
                    // and side pair itself.
                    Retry<IOException>(() => SaveScreeningResultsToLisFile(resultGroupFilePath, runResultGroup));
                }
            }
        }

        /// <summary>
        /// Runs the action, and again (up to three attempts, a short pause between them) while it
        /// throws the given exception; the last attempt's exception is thrown.
        /// </summary>
        private static void Retry<TException>(System.Action action, int attempts = 3) where TException : Exception
        {
            // On the last attempt the exception filter no longer matches, so that exception
            // propagates. Example with attempts = 3: failures on attempts 1 and 2 are caught with
            // a 500 ms pause each, and a failure on attempt 3 is thrown, so at most about one
            // second is spent waiting. Exceptions of other types propagate at once.
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (TException) when (attempt < attempts)
                {
                    Thread.Sleep(500);
                }
            }
        }

        private void SaveScreeningResultsToLisFile(string filePath, IEnumerable<Workflow.Sestra.Messages.FatigueCheckPointResult> results)
        {
            // The element check and check point side are taken from the first result and used for
            // the whole file.
            SesamFatigueElementCheck elementCheck = (results.FirstOrDefault()?.ElementCheckPointSpecification?.ElementCheck).Value;
            SesamFatigueCheckPointSide checkPointSide = (results.FirstOrDefault()?.ElementCheckPointSpecification?.CheckPointSide).Value;

            // The stream writer creates the file or overwrites an existing one, and the header is
            // written before the pair is checked.
            using (var fileWriter = new StreamWriter(filePath))
            {
                WriteLisFileHeader(fileWriter);

                // Bending checks accept the beam top, beam bottom and shell sides. Tension and
                // torsion checks accept only the plate side. The stress checks at the end accept
                // any side, and any other element check throws.
                switch (elementCheck)
                {
                    case SesamFatigueElementCheck.ElementBending:
                        // Supports BeamTop, BeamBottom, Shell
                        if (checkPointSide == SesamFatigueCheckPointSide.BeamTop ||
                            checkPointSide == SesamFatigueCheckPointSide.BeamBottom ||
                            checkPointSide == SesamFatigueCheckPointSide.Shell)
                        {
                            FatigueAnalysisRunWriter.SaveScreeningResultsToLisFile(fileWriter, results, checkPointSide, elementCheck);
                        }
                        else
                        {
                            ApplicationExceptionMessage();
                        }

                        break;

                    case SesamFatigueElementCheck.ElementTension:
                    case SesamFatigueElementCheck.Torsion:
                        // Supports only Plate
                        if (checkPointSide == SesamFatigueCheckPointSide.Plate)
                        {
                            FatigueAnalysisRunWriter.SaveScreeningResultsToLisFile(fileWriter, results, checkPointSide, elementCheck);
                        }
                        else
                        {
                            ApplicationExceptionMessage();
                        }
                        break;
                    case SesamFatigueElementCheck.LocalMemberBending:
                        // Supports BeamTop, BeamBottom, Shell
                        if (checkPointSide == SesamFatigueCheckPointSide.BeamTop ||
                            checkPointSide == SesamFatigueCheckPointSide.BeamBottom ||
                            checkPointSide == SesamFatigueCheckPointSide.Shell)
                        {
                            FatigueAnalysisRunWriter.SaveScreeningResultsToLisFile(fileWriter, results, checkPointSide, elementCheck);
                        }
                        else
                        {
                            ApplicationExceptionMessage();
                        }

                        break;
                    case SesamFatigueElementCheck.LocalMemberTension:
                    case SesamFatigueElementCheck.LocalMemberTorsion:

                        // Supports only Plate
                        if (checkPointSide == SesamFatigueCheckPointSide.Plate)
                        {
                            FatigueAnalysisRunWriter.SaveScreeningResultsToLisFile(fileWriter, results, checkPointSide, elementCheck);
                        }
                        else
                        {
                            ApplicationExceptionMessage();
                        }

                        break;
                    // The element checks that the screening JNL creates (FatigueJnlWorkflowBuilder): the
                    // writer lists both surfaces or the one asked for.
                    case SesamFatigueElementCheck.ElementStress:
                    case SesamFatigueElementCheck.ElementSurfaceStress:
                    case SesamFatigueElementCheck.NodalElementStress:
                    case SesamFatigueElementCheck.CentreElementStress:
                    case SesamFatigueElementCheck.CentreElementSurfaceStress:
                    case SesamFatigueElementCheck.MiddlePlaneElementStress:
                    case SesamFatigueElementCheck.MiddlePlaneElementSurfaceStress:
                    case SesamFatigueElementCheck.CentroidalElementStress:
                    case SesamFatigueElementCheck.CentroidalElementSurfaceStress:
                        FatigueAnalysisRunWriter.SaveScreeningResultsToLisFile(fileWriter, results, checkPointSide, elementCheck);
                        break;
                    default:
                        throw new ApplicationException($"The specified ElementCheck ({elementCheck}) is not supported.");
                }

                fileWriter.Flush();
            }

            // Local function that always throws; it rejects a side the element check does not
            // support.
            void ApplicationExceptionMessage()
            {
                throw new ApplicationException($"The specified CheckPointSide ({checkPointSide}) is not supported ElementCheck ({elementCheck}).");
            }
        }

        /// <summary>
        /// Writes a legend of the six result points, then one table per run name in name order.
        /// Each table has check points in id order and one row per evaluation of each check point.
        /// </summary>
        private void SaveHotspotPlateResultsToLisFile(string filePath, IEnumerable<Workflow.Sestra.Messages.FatigueCheckPointResult> results)
        {
            void WriteResultTableHeader(LisTableWriter lisTableWriter)
            {
                lisTableWriter.BeginTable();

                lisTableWriter.WriteRow(
                    string.Empty,               // Hot spot name
                    "Check",     // Check point id
                    string.Empty,         // Node id
                    "Damage",        // Result point 1
                    "Damage",        // Result point 2
                    "Damage",        // Result point 3
                    "Damage",        // Result point 4
                    "Damage",        // Result point 5
                    "Damage");       // Result point 6

                lisTableWriter.WriteRow(
                    string.Empty,               // Hot spot name
                    "point",     // Check point id
                    string.Empty,         // Node id
                    "result",        // Result point 1
                    "result",        // Result point 2
                    "result",        // Result point 3
                    "result",        // Result point 4
                    "result",        // Result point 5
                    "result");       // Result point 6

                lisTableWriter.WriteRow(
                    "Hot spot name",               // Hot spot name
                    "id",     // Check point id
                    "Node",         // Node id
                    "point 1",        // Result point 1
                    "point 2",        // Result point 2
                    "point 3",        // Result point 3
                    "point 4",        // Result point 4
                    "point 5",        // Result point 5
                    "point 6",        // Result point 6
                    "S-N curve");     // S-N curve;

                lisTableWriter.WriteSeparator();
            }

            // Evaluations with fewer than six damage values leave the remaining columns blank.
            // Example: a middle-plane result with three values fills points 1 to 3 and leaves 4 to
            // 6 empty.
            string DamageResultOrEmptyString(Workflow.Sestra.Messages.FatigueCheckPointResult.EvaluationResult result, int index)
            {
                if (index >= result.DamageResults.Length)
                {
                    return string.Empty;
                }

                return result.DamageResults[index].Damage.ToString(DamageFormat, CultureInfo.InvariantCulture);
            }

            using (var fileWriter = new StreamWriter(filePath))
            {
                WriteLisFileHeader(fileWriter);
                fileWriter.WriteLine("**** Result point 1:\t1st principal stress damage at -z-surface");
                fileWriter.WriteLine("**** Result point 2:\t2nd principal stress damage at -z-surface");
                fileWriter.WriteLine("**** Result point 3:\tEquivalent stress damage at -z-surface");
                fileWriter.WriteLine("**** Result point 4:\t1st principal stress damage at +z-surface");
                fileWriter.WriteLine("**** Result point 5:\t2nd principal stress damage at +z-surface");
                fileWriter.WriteLine("**** Result point 6:\tEquivalent stress damage at +z-surface");
                fileWriter.WriteLine("**** OR");
                fileWriter.WriteLine("**** Result point 1:\t1st principal stress damage at middle-plane");
                fileWriter.WriteLine("**** Result point 2:\t2nd principal stress damage at middle-plane");
                fileWriter.WriteLine("**** Result point 3:\tEquivalent stress damage at middle-plane");
                fileWriter.WriteLine("**** Result point 4:\t<empty>");
                fileWriter.WriteLine("**** Result point 5:\t<empty>");
                fileWriter.WriteLine("**** Result point 6:\t<empty>");
                fileWriter.WriteLine();

                // The name column is as wide as the longest check point name, but at least 14 and
                // at most 32. Example: a longest name of 20 gives 20, 5 gives 14, and 40 gives 32.
                var hotspotNameLabelWidth = 14;

                foreach (var cpr in results)
                {
                    hotspotNameLabelWidth = Math.Max(cpr.CheckPointName!.Length, hotspotNameLabelWidth);
                }

                hotspotNameLabelWidth = Math.Min(32, hotspotNameLabelWidth);

                // Ten column widths: name, check point id, node, six damage columns and the S-N
                // curve label.
                LisTableWriter lisTableWriter = new LisTableWriter([hotspotNameLabelWidth, 7, 7, 15, 15, 15, 15, 15, 15, 25], fileWriter);
                fileWriter.WriteLine();

                // The time series length is taken from the first result and printed for every run
                // group; an empty result set gives 0. F2 prints 3600 as 3600.00.
                double timeSeriesLength = results?.FirstOrDefault()?.TimeSeriesLength ?? 0;

                // Groups by run name in sorted order, so each run gets its own table with its own
                // header.
                foreach (var group in results.GroupBy( cpr => cpr.RunName).OrderBy(cpr => cpr.Key))
                {
                    fileWriter.WriteLine($"**** Run {group.Key}, TimeSeriesLength {timeSeriesLength.ToString("F2", CultureInfo.InvariantCulture)} s");

                    WriteResultTableHeader(lisTableWriter);

                    foreach (var checkPointResult in group.OrderBy( cpr => cpr.CheckPointId))
                    {
                        foreach (var res in checkPointResult.ResultEvaluations)
                        {
                            // The S-N curve label joins the institution and the curve name with a
                            // hyphen.
                            lisTableWriter.WriteRow(
                                checkPointResult.CheckPointName ?? "",             // Hot spot name
                                $"{checkPointResult.CheckPointId}",   // Check point id
                                $"{checkPointResult.SesamEntityId}",
                                DamageResultOrEmptyString(res, 0),    // Result point 1
                                DamageResultOrEmptyString(res, 1),    // Result point 2
                                DamageResultOrEmptyString(res, 2),    // Result point 3
                                DamageResultOrEmptyString(res, 3),    // Result point 4
                                DamageResultOrEmptyString(res, 4),    // Result point 5
                                DamageResultOrEmptyString(res, 5),    // Result point 6
                                res.SnCurveInstitution + "-" + res.SnCurveName);   // S-N curve
                        }
                    }

                    lisTableWriter.EndTable();
                }

                fileWriter.Flush();
            }
        }

        /// <summary>
        /// Writes a summary table with the critical plane on each surface for each check point,
        /// then a table of every candidate angle per check point.
        /// </summary>
        private void SaveHotspotPlateMultiDirResultsToLisFile(string filePath, string runName, IEnumerable<Workflow.Sestra.Messages.FatigueCheckPointResult> results)
        {
            const string hotspot = "hot spot";
            const string node = "node";

            using (var fileWriter = new StreamWriter(filePath))
            {
                WriteLisFileHeader(fileWriter);

                // Results are ordered by check point id, then run name, and the list is reused, so
                // both tables follow the same order.
                var screeningCheckpointResults = results.OrderBy(cpr => cpr.CheckPointId).ThenBy(cpr => cpr.RunName).ToList();

                fileWriter.WriteLine("**** Result point 1: Damage at -z-surface");
                fileWriter.WriteLine("**** Result point 2: Damage at +z-surface");
                fileWriter.WriteLine("**** OR");
                fileWriter.WriteLine("**** Result point 1: Damage at middle-plane");
                fileWriter.WriteLine("**** Result point 2: <empty>");
                fileWriter.WriteLine();
                // The time series length comes from the first result; an empty set prints 0.00.
                double timeSeriesLength = results?.FirstOrDefault()?.TimeSeriesLength ?? 0;
                fileWriter.WriteLine($"**** Run {runName}, TimeSeriesLength {timeSeriesLength.ToString("F2", CultureInfo.InvariantCulture)} s");
                fileWriter.WriteLine("**** Summary damage results and critical planes");

                var hotspotNameLabelWidth = 14;

                foreach(var cpr in screeningCheckpointResults)
                {
                    hotspotNameLabelWidth = Math.Max(cpr.CheckPointName!.Length, hotspotNameLabelWidth);
                }

                hotspotNameLabelWidth = Math.Min(32, hotspotNameLabelWidth);

                // Nine column widths matching the summary rows: name, id, node, then damage, angle
                // and S-N curve for each surface.
                LisTableWriter lisTableWriter = new LisTableWriter([hotspotNameLabelWidth, 7, 7, 15, 7, 20, 15, 7, 25], fileWriter);
                WriteCriticalPlaneSummaryHeader(lisTableWriter);

                foreach (var checkPointResult in screeningCheckpointResults)
                {
                    // The critical plane on each surface is the evaluation with the largest damage
                    // there, and for the second surface an evaluation with one damage value counts
                    // as 0. Example: [0.1, 0.3] at 0 degrees and [0.2, 0.05] at 45 degrees give 45
                    // degrees for the first surface and 0 degrees for the second.
                    var lowerSideCriticalResult = checkPointResult.ResultEvaluations.MaxBy(r => r.DamageResults[0].Damage);
                    var upperSideCriticalResult = checkPointResult.ResultEvaluations.MaxBy(r => r.DamageResults.Length>1? r.DamageResults[1].Damage:0);
                    WriteCriticalPlaneResult(lisTableWriter, lowerSideCriticalResult, upperSideCriticalResult, checkPointResult);
                }

                lisTableWriter.EndTable();

                foreach (var checkPointResult in screeningCheckpointResults)
                {
                    fileWriter.WriteLine();
                    fileWriter.WriteLine($"**** Damage Results for {hotspot} check point \"{checkPointResult.CheckPointName}\" (check point id {checkPointResult.CheckPointId}) on {node} {checkPointResult.SesamEntityId}");
                    fileWriter.WriteLine("**** All critical plane candidates");
                    // Each candidate table gets its own four-column writer: angle, two damages and
                    // the S-N curve label.
                    LisTableWriter lisTableWriterApplicableForSingleCheckpoint = new LisTableWriter([9, 15, 15, 20], fileWriter);
                    WriteResultHeader(lisTableWriterApplicableForSingleCheckpoint);
                    foreach (var res in checkPointResult.ResultEvaluations)
                    {
                        var damageResult1 = res.DamageResults[0];
                        // A single damage value matches the middle-plane layout in the legend, so
                        // the second damage column stays empty.
                        var damageResult2 = res.DamageResults.Length > 1? 
                            res.DamageResults[1]
                            : null;
                        // Angles print with no decimals: 44.7 becomes 45.
                        lisTableWriterApplicableForSingleCheckpoint.WriteRow(
                            $"{res.Angle:F0}",                      // Angle
                            damageResult1.Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",    // Result point 1
                            damageResult2==null? string.Empty : damageResult2.Damage.ToString(DamageFormat, CultureInfo.InvariantCulture)?? "",            // Result point 2
                            res.SnCurveInstitution + "-" + res.SnCurveName);   // S-N curve
                    }

                    lisTableWriterApplicableForSingleCheckpoint.EndTable();
                }

                fileWriter.Flush();
            }

            // Three header rows spread the column captions over lines, aligned with the nine
            // summary columns.
            void WriteCriticalPlaneSummaryHeader(LisTableWriter lisTableWriter)
            {
                lisTableWriter.BeginTable();

                lisTableWriter.WriteRow(
                    string.Empty,               // Hot spot name
                    "Check",     // Check point id
                    string.Empty,         // Node id
                    "Damage",        // Result point 1
                    string.Empty,     // Angle
                    string.Empty,
                    "Damage"
                );

                lisTableWriter.WriteRow(
                    string.Empty,               // Hot spot name
                    "point",     // Check point id
                    string.Empty,         // Node id
                    "result",        // Result point 1
                    string.Empty,     // Angle
                    string.Empty,
                    "result"
                );

                lisTableWriter.WriteRow(
                    "Hot spot name",               // Hot spot name
                    "id",     // Check point id
                    "Node",         // Node id
                    "point 1",        // Result point 1
                    "Angle",
                    "S-N curve",     // S-N curve;
                    "point 2",        // Result point 2
                    "Angle",         // angle
                    "S-N curve"     // S-N curve;
                );

                lisTableWriter.WriteSeparator();
            }

            // Header for a candidate table: a separator, then three caption rows aligned with the
            // four columns.
            void WriteResultHeader(LisTableWriter lisTableWriter)
            {

                lisTableWriter.WriteSeparator();

                lisTableWriter.WriteRow(
                    string.Empty,        // Angle
                    "Damage",
                    "Damage"            // Result point 2
                    );

                lisTableWriter.WriteRow(
                    string.Empty,        // Angle
                    "result",
                    "result"            // Result point 2
                    );


                lisTableWriter.WriteRow(
                    "Angle",        // Angle
                    "point 1",
                    "point 2",     // Result point 2
                    "S-N curve"           // S-N curve
                    );

                lisTableWriter.WriteSeparator();
            }

        }

        /// <summary>
        /// Three header lines: a start line with the current local time in sortable format, a line
        /// with the assembly's version string, and a rule line.
        /// </summary>
        private void WriteLisFileHeader(StreamWriter writer)
        {
            var broker = "Sesam Core";
            writer.WriteLine($"{broker} execution started {DateTime.Now:s}");
            writer.WriteLine(broker + " Version: " + GetType().Assembly.GetLongVersionString() + ". Copyright MELVENIX AS");
            writer.WriteLine("===========================================================================");
        }


        /// <summary>
        /// Writes one summary row. The first-surface cells come from the lower-side critical
        /// evaluation and the second-surface cells from the upper-side one, which stay empty when
        /// that evaluation has only one damage value.
        /// </summary>
        private void WriteCriticalPlaneResult(LisTableWriter writer,
            Workflow.Sestra.Messages.FatigueCheckPointResult.EvaluationResult lowerSideCriticalResult,
            Workflow.Sestra.Messages.FatigueCheckPointResult.EvaluationResult upperSideCriticalResult,
            Workflow.Sestra.Messages.FatigueCheckPointResult checkPointResult)
        {
            var damageResult1 = lowerSideCriticalResult.DamageResults[0];
            var hasDamageResult2 = upperSideCriticalResult.DamageResults.Length > 1;
            writer.WriteRow(
                checkPointResult.CheckPointName ?? "",             // Hot spot name
                $"{checkPointResult.CheckPointId}",   // Check point id
                $"{checkPointResult.SesamEntityId}",    // Node id
                damageResult1.Damage.ToString(DamageFormat, CultureInfo.InvariantCulture) ?? "",    // Result point 1
                $"{lowerSideCriticalResult.Angle:F0}",                      // Angle
                lowerSideCriticalResult.SnCurveInstitution + "-" + lowerSideCriticalResult.SnCurveName,   // S-N curve
                hasDamageResult2 ? upperSideCriticalResult.DamageResults[1].Damage.ToString(DamageFormat,CultureInfo.InvariantCulture) ?? "" : string.Empty,            // Result point 2
                hasDamageResult2 ? $"{upperSideCriticalResult.Angle:F0}" : string.Empty,    // angle
                hasDamageResult2? upperSideCriticalResult.SnCurveInstitution + "-" + upperSideCriticalResult.SnCurveName : string.Empty   // S-N curve
            );
        }

        /// <summary>
        /// Reads the model file, validates its text against the schema, then deserializes it with
        /// Newtonsoft.Json. Every schema error is logged, with a blank line before the first.
        /// Deserialization runs even when there were schema errors, and then any schema error or a
        /// null result becomes an ArgumentException. Malformed JSON from the deserializer also
        /// becomes an ArgumentException naming the file and analysis type.
        /// </summary>
        private TJsonModel DeserializeAndValidate<TJsonModel>(string schemaFileName, string jsonModelFileName, string analysisType) where TJsonModel : class
        {
            try
            {
                var modelFileContents = File.ReadAllText(GetFilePath(jsonModelFileName));

                // Starts true and is cleared at the first error, so only one blank line is
                // written.
                bool thereWasErrorReportedHeader = true;

                // The schema is loaded from its file on every call, by blocking on the task's
                // result.
                var validationErrors = JsonSchema.FromFileAsync(schemaFileName).Result.Validate(modelFileContents);

                foreach (var validationError in validationErrors)
                {
                    if (thereWasErrorReportedHeader)
                    {
                        Logger.WriteLine();
                        thereWasErrorReportedHeader = false;
                    }

                    Logger.WriteLine($"An error was detected in the {analysisType} model {jsonModelFileName}:");
                    Logger.WriteLine(validationError.ToString());
                }

                if (validationErrors.Count == 0)
                {
                    Logger.WriteLine($"The {analysisType} model {jsonModelFileName} was successfully validated against SIF schema.");
                }

                var jsonModel = JsonConvert.DeserializeObject<TJsonModel>(modelFileContents);

                if (jsonModel is null || validationErrors.Count != 0)
                {
                    throw new ArgumentException($"Unable to load a {analysisType} model from file {jsonModelFileName}. Please check that the file contains a proper {analysisType} model.");
                }

                return jsonModel;
            }
            catch (JsonReaderException)
            {
                throw new ArgumentException("The .json file " + jsonModelFileName + " does not satisfy the requirements for the requested " + analysisType + " analysis");
            }
        }

        private SortedDictionary<int, SifHotSpotJson> GetHotSpotModels(string hotSpotFilePath)
        {
            SortedDictionary<int, SifHotSpotJson> hotSpotModels = [];
            // Hot spots are keyed and sorted by check point id. SortedDictionary.Add throws on a
            // repeated id, so duplicate ids stop the load.
            var hotSpotModelsFile = DeserializeAndValidate<SifHotSpotModelJson>(jsonSchemaHotSpot, hotSpotFilePath, "hotspot");

            foreach (var hotSpot in hotSpotModelsFile.Hotspots)
            {
                hotSpotModels.Add(hotSpot.HotSpot.CheckPointId, hotSpot);
            }

            return hotSpotModels;
        }

        /// <summary>
        /// Returns the base class's working directory, which is used for result files and the
        /// displacement input.
        /// </summary>
        private string GetWorkingDirectory()
        {
            return WorkingDirectory;
        }

        private SifScreeningModelJson GetScreeningModel(string screeningModelFilePath)
        {
            return DeserializeAndValidate<SifScreeningModelJson>(jsonSchemaScreening, screeningModelFilePath, "screening");
        }

        /// <summary>
        /// This assembly's folder, where the default engine S-N curve file is looked up.
        /// </summary>
        private string GetDefaultSnCurvesFolder()
        {
            string? dir = Path.GetDirectoryName(GetType().Assembly.Location);
            return dir!;
        }

        /// <summary>
        /// Delegates to the helper. The defaults apply only to omitted arguments, and Run passes
        /// every value from the builder.
        /// </summary>
        private static Dictionary<int, IWeldNormalLine>? BuildWeldNormalLineDictionary(
           SifScreeningModelJson screeningModel,
           SesamFatigueSectorMethod sectorMethod = SesamFatigueSectorMethod.RepresentativeOrientations,
           SesamFatigueCheckPointElementMethod elementScreeningMethod = Screening2D,
           bool useWeldNormalLine = true,
           double sectorAngleDegrees = 45.0)
        {
            return ScreeningWeldNormalLineHelper.BuildDictionary(screeningModel, sectorMethod,elementScreeningMethod, useWeldNormalLine, sectorAngleDegrees);
        }
    }
}
