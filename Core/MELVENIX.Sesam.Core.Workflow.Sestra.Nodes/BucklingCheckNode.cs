using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;
using MELVENIX.Sesam.Core.ProgressLogger;
using MELVENIX.Sesam.Core.Workflow.Contracts;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using UlsAxisSide = MELVENIX.Sesam.Sif.CapacityModel.UlsThisModelEnums.UlsAxisSide;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// A node that performs a buckling check on capacity models.
    /// </summary>
    public class BucklingCheckNode : UlsCheckNodeBase, ISestraResultQuery, IDisposable
    {
        /// <summary>
        /// Stress computers for the finite elements in different cm instances.
        /// </summary>
        private readonly ConcurrentDictionary<int, ISesamCoreElementStressComputer> stressComputers = new();

        /// <summary>
        /// Sesam Core finite elements in different cm instances..
        /// </summary>
        private readonly SortedDictionary<int, ISesamCoreElement> sesamCoreElements = new();

        /// <summary>
        /// Ids of the capacity models to check.
        /// </summary>
        private readonly HashSet<int> capacityModelIdsToCheck = [];

        private readonly EntSGCMn[] capacityModels;

        /// <summary>
        /// Number of timesteps processed for each capacity model.
        /// </summary>
        private readonly ConcurrentDictionary<int, int> numberOfTimestepsOnProcessedCapacityModels = [];

        private readonly string runId;
        private readonly BucklingCheckInput ulsCheckSpecification;
        private int numberOfCompletedCapacityModels;
        private object lockobject = new();
        private int ulsProcessingCompletedSent;
        
        /// <summary>
        /// Create a buckling node using the specified specification.
        /// </summary>
        /// <param name="ulsCheck"></param>
        public BucklingCheckNode(BucklingCheckInput ulsCheck)
        {
            ulsCheckSpecification = ulsCheck;

            DefineAction<SestraElementProperties>(SetElementProperties);
            DefineAction<DisplacementTimeStep>(ProcessDisplacementTimeStep, ReadyForProcessing);
            DefineAction<UlsCapacityModelDisplacementSeries>(ProcessDisplacementTimeHistory, ReadyForProcessing);
            DefineAction<TimeSeriesCompletedMessage>(ReceiveTimeSeriesCompleted);
            DefineOutput<ProcessingCompletedMessageUls>();

            runId = ulsCheck.RunId ?? "buckling";
            capacityModels = ulsCheck.CapacityModels;
            CriterionResult.SuppressIntermediateResults = ulsCheck.ResultOutputConfiguration.UsageFactorsOnly;

            foreach (EntSGCMn capacityModel in capacityModels)
            {
                capacityModelIdsToCheck.Add(capacityModel.Id);
                foreach (int finiteElementId in GetElementIdsFromCapacityModel(capacityModel))
                {
                    // The key alone marks an element that still lacks properties. It is removed by
                    // external id in SetElementProperties.
                    ElementsWithoutProperties[finiteElementId] = 0; // Dummy value, we just need the key to be present in the dictionary
                }
            }
        }

        /// <summary>
        /// Gets the number of capacity models in the run.
        /// </summary>
        public int NumberOfCapacityModels => capacityModels.Length;

        #region ISestraResultQuery members
        /// <summary>
        /// Required by interface. Not used here.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public List<Rdresref> GetFiniteElementResultCases()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Required by interface. Not used here.
        /// </summary>
        /// <param name="ires"></param>
        /// <param name="elementNodes"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public List<INodeDisplacement> GetNodalDisplacements(int ires, List<Point> elementNodes)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Nothing is here.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion

        #region UlsCheckNodeBase
        /// <summary>
        /// Gets the specification for the ultimate limit state checks
        /// </summary>
        protected override IUlsRunCheckInput CheckInput => ulsCheckSpecification;

        /// <summary>
        /// Called when the time series processing is completed.
        /// </summary>
        protected override void OnTimeSeriesCompleted()
        {
            CompleteResultCasesIfCompleted(numberOfCompletedTimeSteps);
        }
        #endregion

        /// <summary>
        /// Checks if a displacement time history of a panel is ready for processing.
        /// </summary>
        /// <param name="displacementTimeHistory"></param>
        /// <returns></returns>
        private bool ReadyForProcessing(UlsCapacityModelDisplacementSeries displacementTimeHistory) =>
            ModelIsCompleteForProcessing && ResultCaseNamesMessage != null;

        /// <summary>
        /// Produces a list of finite element ids from a capacity model.
        /// </summary>
        /// <param name="capacityModel"></param>
        /// <returns></returns>
        private IEnumerable<int> GetElementIdsFromCapacityModel(EntSGCMn capacityModel)
        {
            List<int> elementIds = [];
            foreach (EntStiffener stiffener in capacityModel.Stiffeners)
            {
                elementIds.AddRange(stiffener.FiniteElements);
            }
            foreach (EntPlate plate in capacityModel.Plates)
            {
                elementIds.AddRange(plate.FiniteElements);
            }
            // Elements shared by stiffeners and plates are listed only once.
            return elementIds.Distinct();
        }

        #region Receive

        /// <summary>
        /// Sets a sesam core finite element and its stress computer in this instance,
        /// for the specified, internal id.
        /// </summary>
        /// <param name="elementProperties"></param>
        private void SetElementProperties(SestraElementProperties elementProperties)
        {
            ISesamCoreElement element = elementProperties.Element;
            ISesamCoreMaterial material = elementProperties.Material;
            int id = elementProperties.InternalElementId;

            // The lock guards the sorted dictionary, which is not thread-safe, against concurrent
            // property messages. The concurrent stress-computer dictionary needs no lock.
            lock (lockobject) sesamCoreElements[id] = element;
            ISesamCoreElementStressComputer computer = SesamCoreElementStressComputerFactory.Create(element, material);

            stressComputers[id] = computer;
            // The removal uses the external id, while both dictionaries are keyed by the internal
            // id.
            ElementsWithoutProperties.TryRemove(elementProperties.ExternalElementId, out _);
        }

        /// <summary>
        /// Checks load and stress combinations in a displacement time history.
        /// </summary>
        /// <param name="capacityModelDisplacementTimeHistory"></param>
        private void ProcessDisplacementTimeHistory(UlsCapacityModelDisplacementSeries capacityModelDisplacementTimeHistory)
        {
            if (!capacityModelIdsToCheck.Contains(capacityModelDisplacementTimeHistory.CapacityModel.Id))
            {
                // This history belongs to a model outside the check set. Completion is attempted
                // only when every listed model has already finished, because this message may be
                // the last one still pending.
                if (Volatile.Read(in numberOfCompletedCapacityModels) != capacityModels.Length)
                {
                    return;
                }

                // This may be the last thing we know was pending, so see if we can finish now
                TryPublishCapacityModelCompletion();
                return;
            }

            foreach (DisplacementTimeStep timeStep in capacityModelDisplacementTimeHistory.DisplacementTimeSteps)
            {
                double timeInstant = timeStep.Time;

                // Skipped steps still count as completed, because completion is detected by
                // comparing the completed count with the total number of result cases.
                if (!ShouldIncludeResultCase(timeInstant, timeStep.ResultCaseId))
                {
                    Interlocked.Increment(ref numberOfCompletedTimeSteps);
                    continue;
                }

                try
                {
                    if (ProcessCapacityModelForTimeStep(timeStep, capacityModelDisplacementTimeHistory.CapacityModel))
                    {
                        Interlocked.Increment(ref numberOfProcessedTimeSteps);
                    }
                }
                catch (Exception ex)
                {
                    Log($"Error checking panel {capacityModelDisplacementTimeHistory.CapacityModel.Name}:", true);
                    Log(ex.Message, true);
                    // The step's result was published before the throw, so it counts as processed,
                    // as in ProcessDisplacementTimeStep and in the output node's count.
                    Interlocked.Increment(ref numberOfProcessedTimeSteps);
                }

                Interlocked.Increment(ref numberOfCompletedTimeSteps);
            }

            // Each history message counts as one completed model. The same model arriving twice
            // would be counted twice and could trigger completion early.
            int completed = Interlocked.Increment(ref numberOfCompletedCapacityModels);

            // Progress counter for checks
            progress = (double)completed / capacityModels.Length;
            ProgressLog.Log("UlsCheck Capacity model progress", new { completed, total = capacityModels.Length, percent = progress * 0.8 });

            // We are done with processing this capacity model instance
            if (completed == capacityModels.Length)
            {
                TryPublishCapacityModelCompletion();
            }
        }

        /// <summary>
        /// Processes a time step of modal displacements in the all capacity models. Output is checked load combinations.
        /// </summary>
        /// <param name="timeStep"></param>
        private void ProcessDisplacementTimeStep(DisplacementTimeStep timeStep)
        {
            if (ShouldIncludeResultCase(timeStep.Time, timeStep.ResultCaseId))
            {
                Log($" Processing result case {timeStep.ResultCaseId} for buckling run '{runId}'.", true);

                foreach (EntSGCMn cm in capacityModels)
                {
                    try
                    {
                        ProcessCapacityModelForTimeStep(timeStep, cm);
                    }
                    catch (Exception ex)
                    {
                        Log($" Error checking panel {cm.Name}:", true);
                        Log(" " + ex.Message, true);
                    }
                }

                // Here the count goes up once per included time step across all models. The
                // history path instead counts once per model per step.
                Interlocked.Increment(ref numberOfProcessedTimeSteps);
            }

            int completedTimeSteps = Interlocked.Increment(ref numberOfCompletedTimeSteps);

            // Progress counter for checks
            if (timeSeriesCompletedMessage != null)
            {
                // Progress is reported only after the time-series-completed message has given the
                // total. Steps that arrive earlier update only the counter.
                progress = (double)completedTimeSteps / timeSeriesCompletedMessage.NumberOfTimeSteps;
                ProgressLog.Log("UlsCheck Time steps progress", new { completed = completedTimeSteps, total = timeSeriesCompletedMessage.NumberOfTimeSteps, percent = progress * 0.8 });
            }

            CompleteResultCasesIfCompleted(completedTimeSteps);
        }
        #endregion Receive

        #region Checker

        /// <summary>
        /// Checks combinations of load and stress for a displacement timestep.
        /// Returns true if a model and a code checker were found for the capacity model.
        /// </summary>
        /// <param name="timeStep"></param>
        /// <param name="cm"></param>
        /// <returns></returns>
        private bool ProcessCapacityModelForTimeStep(DisplacementTimeStep timeStep, EntSGCMn cm)
        {
            // Returning false without publishing means this model and step are not counted as
            // processed.
            bool success = ulsCheckSpecification.TryGetUlsModel(cm, out IUlsThisModel um);
            if (!success)
            {
                return false;
            }

            success = ulsCheckSpecification.TryGetCodeChecker(cm, out UlsSgcmChecker checker);
            if (!success)
            {
                return false;
            }

            Dictionary<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>> finalSegments
                = ulsCheckSpecification.GetFinalSegmentResultPointsByUlsModel(cm);

            // One result message is built per model and time step, even when finalSegments is
            // null, so subscribers always receive an entry. In that case the entry has no
            // connections.
            UlsCodeCheckResult message = new()
            {
                RunId = runId,
                CapacityModelId = cm.Id,
                ResultCase = timeStep.ResultCaseId,
                ConnectionIds = [],
                Results = [],
                TimeInstant = timeStep.Time
            };

            bool exceptionFlagged = false;
            if (finalSegments != null)
            {
                foreach (KeyValuePair<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>> connection in finalSegments)
                {
                    try
                    {
                        UlsCompressiveDesignForceComputer designForceComputer
                            = GetCompressiveDesignForceComputer(um, connection, timeStep, out Dictionary<ISifIndex, ConstantLinePlaneStressState> crossSectionAverageConstantStresses, out Dictionary<ISifIndex, List<BeamForceAndResultants>> crossSectionConstantBeamForce);

                        RuleCheckResult result = (RuleCheckResult)checker.Check(designForceComputer, crossSectionAverageConstantStresses, crossSectionConstantBeamForce, connection.Key);

                        message.ConnectionIds.Add(connection.Key);
                        message.Results.Add(result);

                        CriterionResult cResult = result.MaxUfCriterionResult;

                        // MaxUf starts at its default value, so a connection replaces it only when
                        // its usage factor is strictly greater. On ties, the earliest connection
                        // in iteration order keeps the maximum.
                        if (cResult.UsageFactor > message.MaxUf)
                        {
                            message.MaxUf = cResult.UsageFactor;
                            message.MaxUfConnectionId = connection.Key;
                            message.MaxUfCriterionId = cResult.CriterionId;
                            message.MaxUfCriterionRef = cResult.Criterion.Reference;
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptionFlagged = true;
                        Log($" Error when checking connection {connection.Key} of capacity model {cm.Name}:", true);
                        Log(" " + ex.Message, true);
                        // Checking of the remaining connections stops at the first failure. The
                        // message then holds only the connections before the failing one.
                        break;
                    }
                }
            }

            // The result is published before the exception is rethrown, so connections checked
            // before the failure still reach subscribers. The wait is synchronous, so handlers run
            // one at a time per call.
            PublishAsync(message).GetAwaiter().GetResult();

            // Bookkeeping, before the rethrow: a published step counts for its model even when a
            // connection failed, so the models' counts stay equal.
            numberOfTimestepsOnProcessedCapacityModels.AddOrUpdate(cm.Id, 0, (_, current) => current + 1);

            if (exceptionFlagged)
            {
                throw new SesamCoreUlsCapacityModelException("BucklingCheckNode.ProcessCapacityModelForTimeStep - Errors in processing.");
            }

            return true;
        }
        #endregion Checker


        /// <summary>
        /// Checks if enough result cases have been produced to trigger the output of code check results.
        /// </summary>
        /// <param name="completedTimeSteps"></param>
        private void CompleteResultCasesIfCompleted(int completedTimeSteps)
        {
            if (completedTimeSteps == NumberOfResultCasesInTimeSeries)
            {
                // The CompareExchange latch is shared with TryPublishCapacityModelCompletion, so
                // exactly one completion message is published per node, whichever path reaches
                // completion first. A later caller that finds the flag already set returns without
                // publishing.
                if (Interlocked.CompareExchange(ref ulsProcessingCompletedSent, 1, 0) != 0)
                {
                    return;
                }

                ProcessingCompletedMessageUls message = new()
                {
                    NumberOfResultCasesProcessed = numberOfProcessedTimeSteps,
                    ProcessingType = ProcessingTypeUls.ResultCases,
                    NumberOfCapacityModelProcessed = numberOfTimestepsOnProcessedCapacityModels.Count
                };

                PublishAsync(message).GetAwaiter().GetResult();
            }
        }

        private void TryPublishCapacityModelCompletion()
        {
            // The same flag is used by CompleteResultCasesIfCompleted. Once this latch is taken,
            // the result-case completion can no longer be sent, even if the message below is
            // skipped because the counts are unequal.
            if (Interlocked.CompareExchange(ref ulsProcessingCompletedSent, 1, 0) != 0)
            {
                return;
            }

            // Check if all capacity models have been processed the same number of time steps
            bool areAllCapacityModelsProcessedSameNumberOfTimesteps = true;
            if (numberOfTimestepsOnProcessedCapacityModels.Count > 0)
            {
                int first = numberOfTimestepsOnProcessedCapacityModels.First().Value;
                areAllCapacityModelsProcessedSameNumberOfTimesteps =
                    numberOfTimestepsOnProcessedCapacityModels.All(kvp => kvp.Value == first);
            }

            if (areAllCapacityModelsProcessedSameNumberOfTimesteps)
            {
                ProcessingCompletedMessageUls message = new()
                {
                    NumberOfCapacityModelProcessed = numberOfTimestepsOnProcessedCapacityModels.Count,
                    NumberOfTimeStepsProcessed = numberOfProcessedTimeSteps,
                    ProcessingType = ProcessingTypeUls.CapacityModels,
                    NumberOfResultCasesProcessed = numberOfTimestepsOnProcessedCapacityModels.Count > 0
                        ? numberOfProcessedTimeSteps / numberOfTimestepsOnProcessedCapacityModels.Count
                        : 0
                };

                PublishAsync(message).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Utility for creating a compressive design force computer.
        /// </summary>
        /// <param name="um"></param>
        /// <param name="connection"></param>
        /// <param name="timeStep"></param>
        /// <param name="crossSectionAverageConstantStresses"></param>
        /// <param name="crossSectionConstantBeamForce"></param>
        /// <returns></returns>
        /// <exception cref="ApplicationException"></exception>
        private UlsCompressiveDesignForceComputer GetCompressiveDesignForceComputer(
            IUlsThisModel um,
            KeyValuePair<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>> connection,
            DisplacementTimeStep timeStep,
            out Dictionary<ISifIndex, ConstantLinePlaneStressState> crossSectionAverageConstantStresses,
            out Dictionary<ISifIndex, List<BeamForceAndResultants>> crossSectionConstantBeamForce)
        {
            SortedDictionary<ISifIndex, OnAxisSectionInformation> onAxisSectionInformation = um.ConnectionOnAxisSectionInformation[connection.Key];
            // For each cross section
            SortedDictionary<ISifIndex, SortedDictionary<UlsAxisSide, SortedDictionary<double, List<IElementIdAndStressForce>>>> forceStress = [];
            foreach ((ISifIndex key, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>> results) in connection.Value)
            {
                // The two-index key selects the cross section. The third index of key is the axis
                // side, which is used below.
                OnAxisSectionInformation info = onAxisSectionInformation[SifIndexFactory.Create(key.FirstIndex, key.SecndIndex)];
                double[] csTr = um.GetOnAxisTransformation(connection.Key, info.OnAxisTransformationNode);
                // Locations within the tolerance are treated as the same key, so stresses from
                // neighbouring elements at nearly equal positions are grouped together.
                SortedDictionary<double, List<IElementIdAndStressForce>> fseByLocation = new(new DoubleComparer(um.Tolerances.Tolerance));

                // Look at stresses of elements in the cross section 
                foreach ((ISifIndex feIndex, List<UlsElementUnitDomainResultData> value) in results)
                {
                    int feIdxThirdKey = feIndex.ThirdIndex;

                    // The third index of the element key is the internal element id that
                    // SetElementProperties stored. A missing id means the properties message for
                    // that element was never received.
                    if (!stressComputers.TryGetValue(feIdxThirdKey, out ISesamCoreElementStressComputer computer))
                    {
                        // The error message reports the external id, looked up through the model's
                        // map, so the user can recognise the element.
                        throw new ApplicationException("BucklingCheckNode.GetCompressiveDesignForceComputer -- Stress computer not found for element id = " + um.InternalExternalElementMap[feIdxThirdKey].ToString(CultureInfo.InvariantCulture));
                    }

                    // timeStep.NodeDisplacements must hold every node of the element. A missing
                    // node number throws, and the whole connection then fails.
                    List<INodeDisplacement> nodeResults = [.. computer.SesamCoreElement.NodeNumbers.Select(n => NodeResultFactory.CreateDisplacement(SifIndexFactory.Create(n), timeStep.NodeDisplacements[n]))];

                    // Checking for non-straight triangles until that functionality gets added to the library and resolve stress component forces.
                    if (computer.SesamCoreElement.ElementType == SesamFiniteElementType.TriangularMembraneElement
                        && computer.SesamCoreElement.IsStandIn
                        && nodeResults.Count == 2)
                    {
                        um.GetTransformedStresses(nodeResults, computer, value, csTr, fseByLocation);
                    }
                    else
                    {
                        um.GetTransformedStresses(nodeResults, computer, value, csTr, fseByLocation);
                    }
                }

                ISifIndex key2 = SifIndexFactory.Create(key.FirstIndex, key.SecndIndex);
                UlsAxisSide key3 = (UlsAxisSide)key.ThirdIndex;

                if (!forceStress.TryGetValue(key2, out SortedDictionary<UlsAxisSide, SortedDictionary<double, List<IElementIdAndStressForce>>> dic2))
                {
                    dic2 = [];
                    forceStress[key2] = dic2;
                }

                // Each cross section may carry only one result set per axis side. A duplicate side
                // is treated as an error instead of overwriting the earlier set.
                if (!dic2.TryAdd(key3, fseByLocation))
                {
                    throw new ApplicationException("BucklingCheckNode.GetCompressiveDesignForceComputer -- Axis side stress results are already added.");
                }
            }

            crossSectionAverageConstantStresses = [];
            crossSectionConstantBeamForce = [];
            var (leftPlateGeometry, rightPlateGeometry) = CapacityModelHelpers.GetCapacityModelGeometriesForLeftAndRightPlate(um, connection.Key);

            foreach ((ISifIndex key, SortedDictionary<UlsAxisSide, SortedDictionary<double, List<IElementIdAndStressForce>>> value) in forceStress)
            {
                IUlsStressIdealizer stressIde = UlsStressIdealizerFactory.Create(false, leftPlateGeometry, rightPlateGeometry, um.ElementSide, sesamCoreElements, value, um.Tolerances, um.InternalExternalElementMap);
                crossSectionAverageConstantStresses.Add(key, stressIde.ConstantLineStress);

                OnAxisSectionInformation info = onAxisSectionInformation[SifIndexFactory.Create(key.FirstIndex, key.SecndIndex)];
                IUlsBeamForceIdealizer beamIdealizer = new UlsBeamForceIdealizer(um.GetOnAxisTransformation(connection.Key, info.OnAxisTransformationNode), false, sesamCoreElements, value, um.InternalExternalElementMap);
                // Cross sections with no beam forces are left out, so the beam-force dictionary
                // can have fewer keys than the stress dictionary.
                if (beamIdealizer.ConstantBeamForce.Count > 0)
                {
                    crossSectionConstantBeamForce.Add(key, beamIdealizer.ConstantBeamForce);
                }
            }

            return new UlsCompressiveDesignForceComputer(false, um.ElementSide, crossSectionAverageConstantStresses, crossSectionConstantBeamForce);
        }
    }
}
