/*
 * Runs a yield check for each element. Element property messages create a stress computer and a
 * yield checker for every element listed in the yield model. Displacements then become stresses:
 * the absolute axial stress for 1D elements, or the von Mises stress at one check point for 2D
 * elements. Each element's checker evaluates that stress. Displacements arrive either as
 * whole-model time steps or as per-element time series. In-interval time steps wait in a queue
 * until the first result case of the interval is known, then are computed in parallel and
 * published. Per-element series are written to disk, then read back and published once every
 * expected element has reported.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.Sif.Storage.Fatigue;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// Updates base-class state (numberOfCompletedTimeSteps, numberOfProcessedTimeSteps, progress,
    /// ElementsWithoutProperties) from several message handlers, so counters use Interlocked or
    /// Volatile access.
    /// </summary>
    public class YieldCheckNode : UlsCheckNodeBase
    {
        private readonly string runId;
        private readonly YieldCheckInput ulsCheckSpecification;
        private readonly SifYieldModelJson yieldModel;
        /// <summary>
        /// Concurrent dictionaries, because property messages write them while Parallel.ForEach
        /// workers and element-series handlers read them. Keys are external element ids.
        /// </summary>
        private readonly ConcurrentDictionary<int, ISesamCoreElementStressComputer> stressComputersOnExternalElementId = [];
        private readonly ConcurrentDictionary<int, YieldChecker> yieldCheckersOnExternalElementId = [];
        /// <summary>
        /// Filled once in the constructor. Maps an external element id to the Material of the first
        /// set entry listing it, from which YieldChecker takes gamma M.
        /// </summary>
        private readonly Dictionary<int, Material> gammaMOnExternalElementNumber = [];
        private readonly Dictionary<int, double> utilizationScalingFactorOnExternalElementNumber = [];
        /// <summary>
        /// Unlike the two maps above, a later set listing the same element overwrites the name
        /// here, so the last set wins.
        /// </summary>
        private readonly Dictionary<int, string> setNameOnExternalElementNumber = [];
        /// <summary>
        /// Holds in-interval time steps until TryGetFirstResultCaseIdInInterval can name the first
        /// result case. Whichever thread flushes drains it.
        /// </summary>
        private ConcurrentQueue<DisplacementTimeStep> displacementTimeStepQueue = [];
        private readonly int numberOfExpectedElements;
        private readonly string workingDirectory;
        private YieldStressElementSerialization yieldStressElementSerialization;
        private ResultOutputConfiguration resultOutputConfiguration;
        private int numberOfCompletedTimeSeries = 0;
        /// <summary>
        /// 0/1 flags switched with Interlocked.CompareExchange, so deserialization and the
        /// completion message each start on exactly one thread.
        /// </summary>
        private int deserializationStarted = 0;
        private int completionPublished = 0;
        /// <summary>
        /// Largest result case id seen outside the interval. Together with the smallest id seen
        /// inside it, this shows whether the interval's first case has arrived.
        /// </summary>
        private int maxResultCaseBeforeInterval;
        /// <summary>
        /// Largest in-interval result case id, reported as LastResultCaseId on completion.
        /// </summary>
        private int maxResultCaseInInterval;
        /// <summary>
        /// Starts at int.MaxValue so the gap test cannot succeed before any in-interval case has
        /// been seen.
        /// </summary>
        private int minResultCaseInInterval = int.MaxValue;

        /// <summary>
        /// Gate for both displacement handlers. It ignores the message itself and waits until the
        /// model is complete and result case names are known.
        /// </summary>
        private bool ReadyForProcessing(ElementDisplacementTimeSeries a)
        {
            return ModelIsCompleteForProcessing && ResultCaseNamesMessage != null;
        }

        protected override IUlsRunCheckInput CheckInput => ulsCheckSpecification;

        /// <summary>
        /// Re-runs the completion check with the current step count when the base class reports the
        /// series complete, since earlier steps may already have reached the total.
        /// </summary>
        protected override void OnTimeSeriesCompleted()
        {
            CompleteResultCasesIfCompleted(numberOfCompletedTimeSteps);
        }

        /// <summary>
        /// Registers handlers and outputs, then builds the per-element lookup tables from the yield
        /// model. Every listed element is marked in ElementsWithoutProperties until its properties
        /// arrive.
        /// </summary>
        public YieldCheckNode(YieldCheckInput yieldCheckInput, string workingDirectory)
        {
            ulsCheckSpecification = yieldCheckInput;
            DefineAction<SestraElementProperties>(SetElementProperties);
            DefineAction<DisplacementTimeStep>(ProcessDisplacementTimeStep, ReadyForProcessing);
            DefineAction<ElementDisplacementTimeSeries>(ProcessElement, ReadyForProcessing);
            DefineAction<TimeSeriesCompletedMessage>(ReceiveTimeSeriesCompleted);
            DefineOutput<ResultCasesProcessingCompletedMessageYield>();
            DefineOutput<YieldResultCaseComputationCompletedMessage>();

            runId = yieldCheckInput.RunId ?? "yield";
            yieldModel = yieldCheckInput.YieldModel;

            // Material lookup by id; with duplicate ids the first wins. The indexer below throws
            // KeyNotFoundException if an element names a material id absent from all sets.
            var materialsOnMaterialId = yieldCheckInput.YieldModel.ElementSets.SelectMany(m => m.Materials).GroupBy(m => m.Id).ToDictionary(g => g.Key, g => g.First());
            this.workingDirectory = workingDirectory;
            resultOutputConfiguration = yieldCheckInput.ResultOutputConfiguration;

            gammaMOnExternalElementNumber = yieldCheckInput.YieldModel.ElementSets.SelectMany(m => m.Elements).GroupBy(e => e.ElementId).ToDictionary(g => g.Key, g => materialsOnMaterialId[g.First().MaterialId]);

            utilizationScalingFactorOnExternalElementNumber = yieldCheckInput.YieldModel.ElementSets.SelectMany(m => m.Elements).GroupBy(m => m.ElementId).ToDictionary(g => g.Key, g => g.First().UtilizationScalingFactor);

            setNameOnExternalElementNumber = [];

            foreach (var elementSet in yieldCheckInput.YieldModel.ElementSets)
            {
                foreach (var element in elementSet.Elements)
                {
                    setNameOnExternalElementNumber[element.ElementId] = elementSet.Name;
                    // The value is unused; only the key's presence marks an element still waiting
                    // for properties.
                    ElementsWithoutProperties[element.ElementId] = 0;
                }
            }

            // Distinct compares element ids, so the same element id in two sets is counted once.
            numberOfExpectedElements = yieldModel.ElementSets.SelectMany(e => e.Elements).Select(e => e.ElementId).Distinct().Count();

            // Disposed at the end of DeserializeAndPublishResults.
            yieldStressElementSerialization = new YieldStressElementSerialization(this.workingDirectory);
        }

        /// <summary>
        /// Only elements present in all three constructor maps get a stress computer and checker;
        /// properties for other elements are dropped. The element leaves ElementsWithoutProperties
        /// in both cases.
        /// </summary>
        private void SetElementProperties(SestraElementProperties elementProperties)
        {
            ISesamCoreElement sesamCoreElement = elementProperties.Element;
            ISesamCoreMaterial sesamCoreMaterial = elementProperties.Material;

            if (gammaMOnExternalElementNumber.TryGetValue(elementProperties.ExternalElementId, out var material) && utilizationScalingFactorOnExternalElementNumber.TryGetValue(elementProperties.ExternalElementId, out var utilizationScalingFactor) && setNameOnExternalElementNumber.TryGetValue(elementProperties.ExternalElementId, out var setName))
            {
                stressComputersOnExternalElementId[elementProperties.ExternalElementId] = SesamCoreElementStressComputerFactory.Create(sesamCoreElement, sesamCoreMaterial);
                yieldCheckersOnExternalElementId[elementProperties.ExternalElementId] = new YieldChecker(material, utilizationScalingFactor, setName);
            }

            byte _;
            ElementsWithoutProperties.TryRemove(elementProperties.ExternalElementId, out _);
        }

        /// <summary>
        /// With explicit result cases, the first id is FirstIncludedResultCaseId. Otherwise this
        /// step's id raises the outside maximum or lowers the inside minimum, and the start is
        /// known once they differ by one. Example: cases 1–9 fall outside and 10 onward inside. If
        /// 11 arrives first, 11 - 9 = 2 and this returns false. Once 10 arrives, 10 - 9 = 1 and it
        /// returns 10.
        /// </summary>
        private bool TryGetFirstResultCaseIdInInterval(DisplacementTimeStep timeStep, out int firstResultCaseId)
        {
            firstResultCaseId = -1;
            if (IsConfiguredForResultCases)
            {
                firstResultCaseId = FirstIncludedResultCaseId;
                return true;
            }
            else if (EvaluateHasFirstResultCaseInIntervalArrived)
            {
                firstResultCaseId = minResultCaseInInterval;
                return true;
            }
            else if (!ShouldIncludeResultCase(timeStep.Time, timeStep.ResultCaseId))
            {
                // Lock-free updates of shared bounds, so concurrent handlers can call this.
                SyncronizationHelpers.NonLockingThreadSafeMax(ref maxResultCaseBeforeInterval, timeStep.ResultCaseId);
            }
            else
            {
                SyncronizationHelpers.NonLockingThreadSafeMin(ref minResultCaseInInterval, timeStep.ResultCaseId);
            }
            // Checked again because this step's update may have closed the gap.
            if (EvaluateHasFirstResultCaseInIntervalArrived)
            {
                firstResultCaseId = minResultCaseInInterval;
                return true;
            }
            return false;
        }

        private bool EvaluateHasFirstResultCaseInIntervalArrived
        {
            get
            {
                var min = Volatile.Read(in minResultCaseInInterval);
                var max = Volatile.Read(in maxResultCaseBeforeInterval);
                // Example: the interval starts at case 1 and nothing precedes it. max stays 0, so
                // min 1 gives 1 - 0 = 1.
                var hasFirstResultCaseInIntervalArrived = min - max == 1;
                return hasFirstResultCaseInIntervalArrived;
            }
        }

        /// <summary>
        /// Does nothing until the first id is known, then drains the whole queue, including steps
        /// queued by other threads. ConcurrentQueue hands each step to one caller.
        /// </summary>
        private void FlushDisplacementTimeStepQueueIfWeKnowWhatTheFirstResultCaseIs(DisplacementTimeStep latestTimeStep)
        {
            if (!TryGetFirstResultCaseIdInInterval(latestTimeStep, out var firstResultCaseId))
            {
                return;
            }

            while (displacementTimeStepQueue.TryDequeue(out var timeStep))
            {
                Log($" Processing result case {timeStep.ResultCaseId} for yield run '{runId}'.");
                var pointDefinition = SesamFatigueElementCheck.AnyPoint;

                foreach (var elementSet in yieldModel.ElementSets)
                {
                    // Sets are processed in sequence and the elements of a set in parallel. Each
                    // worker waits synchronously for its publish.
                    Parallel.ForEach(elementSet.Elements, new ParallelOptions() { MaxDegreeOfParallelism = Environment.ProcessorCount }, yieldElement =>
                    {
                        if (stressComputersOnExternalElementId.TryGetValue(yieldElement.ElementId, out var stressComputer))
                        {
                            // Looks up each node's displacement in the time step by node number,
                            // keeping the element's node order.
                            var nodeDisplacements = stressComputer.SesamCoreElement.NodeNumbers.Select(n => NodeResultFactory.CreateDisplacement(SifIndexFactory.Create(n), timeStep.NodeDisplacements[n])).ToList();
                            PublishAsync(ComputeResultForElementAtTimeStep(yieldElement.ElementId, timeStep, pointDefinition, elementSet.Name, stressComputer, nodeDisplacements)).GetAwaiter().GetResult();
                        }
                    });
                }

                // Counts every element listed in all sets, including repeats and elements without
                // a stress computer.
                var yieldResultCaseComputationCompletedMessage = new YieldResultCaseComputationCompletedMessage()
                {
                    ResultCaseId = timeStep.ResultCaseId,
                    NumberOfElementsComputed = yieldModel.ElementSets.SelectMany(e => e.Elements).Count(),
                    RunId = runId,
                    IsFirstResultCase = (timeStep.ResultCaseId == firstResultCaseId),
                };
                PublishAsync(yieldResultCaseComputationCompletedMessage).GetAwaiter().GetResult();

                Interlocked.Increment(ref numberOfProcessedTimeSteps);

            }
        }

        /// <summary>
        /// Builds one result record: the stress comes from ComputeTheRelevantStressTypeOnElement
        /// and the element's checker evaluates it. Callers reach this only for elements with a
        /// stress computer, which SetElementProperties stores together with the checker.
        /// </summary>
        private YieldStressElementResult ComputeResultForElementAtTimeStep(int elementId, DisplacementTimeStep timeStep,
        SesamFatigueElementCheck pointDefinition, string setName, ISesamCoreElementStressComputer stressComputer, List<INodeDisplacement> nodeDisplacements)
        {
            var yieldChecker = yieldCheckersOnExternalElementId[elementId];
            var yieldStressElementResult = new YieldStressElementResult
            {
                TimeInstant = timeStep.Time,
                ElementNumber = elementId,
                ResultCaseId = timeStep.ResultCaseId,
                SetName = setName,
                RunId = runId,
            };

            (yieldStressElementResult.StressType, yieldStressElementResult.TheRelevantStress) = ComputeTheRelevantStressTypeOnElement(stressComputer, nodeDisplacements, pointDefinition);

            yieldStressElementResult.UsageFactorScaling = yieldChecker.UsageFactorScaling;
            yieldStressElementResult.GammaM = yieldChecker.GammaM;
            yieldStressElementResult.CriteriaResults = yieldChecker.Check(yieldStressElementResult.TheRelevantStress);

            return yieldStressElementResult;
        }

        /// <summary>
        /// Queues an in-interval step and raises the interval maximum. Every step, inside or
        /// outside, then tries a flush, because an outside step can close the gap. Each step counts
        /// toward completion.
        /// </summary>
        private void ProcessDisplacementTimeStep(DisplacementTimeStep timeStep)
        {
            if (ShouldIncludeResultCase(timeStep.Time, timeStep.ResultCaseId))
            {
                displacementTimeStepQueue.Enqueue(timeStep);
                SyncronizationHelpers.NonLockingThreadSafeMax(ref maxResultCaseInInterval, timeStep.ResultCaseId);
            }
            FlushDisplacementTimeStepQueueIfWeKnowWhatTheFirstResultCaseIs(timeStep);

            var timeStepsCompleted = Interlocked.Increment(ref numberOfCompletedTimeSteps);
            // Stays 0 until TimeSeriesCompletedMessage is known. Example: 50 of 200 steps gives
            // 0.25.
            progress = timeSeriesCompletedMessage == null ? 0 : ((double)timeStepsCompleted) / timeSeriesCompletedMessage.NumberOfTimeSteps;

            CompleteResultCasesIfCompleted(timeStepsCompleted);
        }

        /// <summary>
        /// Computes in-interval results per element and serializes them rather than publishing.
        /// Elements without a stress computer still increment the count. Once it equals the number
        /// of distinct expected ids, the compare-exchange lets one thread deserialize.
        /// </summary>
        private void ProcessElement(ElementDisplacementTimeSeries timeSeries)
        {
            if (stressComputersOnExternalElementId.TryGetValue(timeSeries.ElementIdExternal, out var stressComputer))
            {
                List<YieldStressElementResult> results = new();
                foreach (var timeStep in timeSeries.DisplacementTimeSteps)
                {
                    if (ShouldIncludeResultCase(timeStep.Time, timeStep.ResultCaseId))
                    {
                        var pointDefinition = SesamFatigueElementCheck.AnyPoint;
                        var nodeDisplacements = stressComputer.SesamCoreElement.NodeNumbers.Select(n => NodeResultFactory.CreateDisplacement(SifIndexFactory.Create(n), timeStep.NodeDisplacements[n])).ToList();
                        YieldStressElementResult result = ComputeResultForElementAtTimeStep(timeSeries.ElementIdExternal, timeStep, pointDefinition, setNameOnExternalElementNumber[timeSeries.ElementIdExternal], stressComputer, nodeDisplacements);
                        results.Add(result);
                    }
                }
                yieldStressElementSerialization.SerializeTimeSeries(timeSeries.ElementIdExternal, results);
            }
            Interlocked.Increment(ref numberOfCompletedTimeSeries);
            if (Volatile.Read(in numberOfCompletedTimeSeries) == numberOfExpectedElements)
            {
                if (Interlocked.CompareExchange(ref deserializationStarted, 1, 0) == 0)
                {
                    DeserializeAndPublishResults();
                }
            }
        }

        /// <summary>
        /// Reads back one time step at a time across all elements. It publishes each element
        /// result, then a per-case completion message in which only the first batch is flagged
        /// IsFirstResultCase.
        /// </summary>
        private void DeserializeAndPublishResults()
        {
            var isFirst = true;
            var latestResultCaseId = 0;
            while (yieldStressElementSerialization.DeserializeNextTimeStep(out var yieldStressElementResults, yieldCheckersOnExternalElementId))
            {
                // Takes the id of the batch's last record and stays -1 for an empty batch.
                var resultCaseId = -1;
                foreach (var yieldStressElementResult in yieldStressElementResults)
                {
                    resultCaseId = yieldStressElementResult.ResultCaseId;
                    PublishAsync(yieldStressElementResult).GetAwaiter().GetResult();
                }
                latestResultCaseId = resultCaseId;

                var yieldResultCaseComputationCompletedMessage = new YieldResultCaseComputationCompletedMessage()
                {
                    ResultCaseId = resultCaseId,
                    NumberOfElementsComputed = yieldStressElementResults.Count(),
                    RunId = runId,
                    IsFirstResultCase = isFirst
                };
                isFirst = false;
                PublishAsync(yieldResultCaseComputationCompletedMessage).GetAwaiter().GetResult();

                Interlocked.Increment(ref numberOfCompletedTimeSteps);
                Interlocked.Increment(ref numberOfProcessedTimeSteps);
                progress = timeSeriesCompletedMessage == null ? 0 : ((double)numberOfCompletedTimeSteps) / timeSeriesCompletedMessage.NumberOfTimeSteps;
            }
            // Disposes the serializer, then reports the last batch's id, or 0 if nothing was read.
            yieldStressElementSerialization.Dispose();
            var message = new ResultCasesProcessingCompletedMessageYield
            {
                NumberOfResultCasesProcessed = numberOfProcessedTimeSteps,
                RunId = runId,
                LastResultCaseId = latestResultCaseId
            };
            PublishAsync(message).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Yields one von Mises value per result point, in layer order.
        /// </summary>
        private IEnumerable<double> ComputeVonMisesStressInLayer(IEnumerable<IResultPointLayer> layers, ISesamCoreElementStressComputer stressComputer, List<INodeDisplacement> nodeDisplacements)
        {
            List<double> stresses = [];
            foreach (var resultPointLayer in layers)
            {
                foreach (var resultPoint in resultPointLayer.ResultPoints)
                {
                    var elementStressAndForce = stressComputer.ResultPointStresses(resultPoint, nodeDisplacements);
                    var resultNames = elementStressAndForce.StressComponents.Select(s => new FiniteElementResultDescription(s)).ToList();
                    var stress = VonMisesStressComputer.ComputeVonMisesStresses(elementStressAndForce.StressReal, resultNames);
                    stresses.Add(stress);
                }
            }
            return stresses;
        }

        /// <summary>
        /// Evaluates at point id 0, coordinates (0,0,0). Takes the absolute first stress component,
        /// so equal tension and compression give the same value.
        /// </summary>
        private IEnumerable<double> ComputeAxialStressInMidpoint(ISesamCoreElementStressComputer stressComputer, List<INodeDisplacement> nodeDisplacements)
        {
            List<double> stresses = [];
            var resultPoint = new Point(0, 0f, 0f, 0f);
            var elementStressAndForce = stressComputer.ResultPointStresses(resultPoint, nodeDisplacements);
            stresses.Add(Math.Abs(elementStressAndForce.StressReal[0]));
            return stresses;
        }

        /// <summary>
        /// 1D elements give Axial. All others give VonMises at the first result point of the first
        /// non-empty layer from the union of check points and grid points, with z set to 0. If no
        /// layer has points, the list is empty but the type is still VonMises.
        /// </summary>
        private (YieldStressType, List<double>) ComputeTheRelevantStressTypeOnElement(
            ISesamCoreElementStressComputer stressComputer,
            List<INodeDisplacement> nodeDisplacements,
            SesamFatigueElementCheck resultPointDefinition
        )
        {
            List<double> stresses = [];
            var theRelevantStressType = YieldStressType.Invalid;
            if (CoreDefinitions.Is1DElement(stressComputer.ElementType)) // 1D element: No layers.
            {
                theRelevantStressType = YieldStressType.Axial;
                stresses.AddRange(ComputeAxialStressInMidpoint(stressComputer, nodeDisplacements));
            }
            else  // 2D element: Von Mises stress from the first check point.
            {
                (var points, var gridPoints) = FatigueCheckPointElementCheckPoints.GetCheckPoints(stressComputer.ElementType, resultPointDefinition);
                List<Point> ePoints = [];
                bool firstPointHasArrived = false;
                foreach (var resultPointLayer in points.Union(gridPoints))
                {
                    // Stops the outer loop once a point has been taken. Empty layers leave the
                    // flag false, so the search moves to the next layer.
                    if (firstPointHasArrived)
                    {
                        break;
                    }
                    foreach (var resultPoint in resultPointLayer.ResultPoints)
                    {
                        ePoints.Add(new Point(
                            resultPoint.Id, // External node id
                            resultPoint.X, // x
                            resultPoint.Y, // y
                            0 // z
                        ));
                        firstPointHasArrived = true;
                        break;
                    }
                }
                List<IResultPointLayer> resultLayers = [ResultPointLayerFactory.Create(ePoints)];
                stresses.AddRange(ComputeVonMisesStressInLayer(resultLayers, stressComputer, nodeDisplacements));

                theRelevantStressType = YieldStressType.VonMises;
            }
            return (theRelevantStressType, stresses);
        }

        /// <summary>
        /// Publishes once when the given count equals NumberOfResultCasesInTimeSeries. The
        /// compare-exchange lets only the first thread meeting that condition send it.
        /// LastResultCaseId is the largest in-interval id seen.
        /// </summary>
        private void CompleteResultCasesIfCompleted(int numberOfCompletedTimeSteps)
        {
            if ((numberOfCompletedTimeSteps == NumberOfResultCasesInTimeSeries) && (Interlocked.CompareExchange(ref completionPublished, 1, 0) == 0))
            {
                var message = new ResultCasesProcessingCompletedMessageYield
                {
                    NumberOfResultCasesProcessed = numberOfProcessedTimeSteps,
                    RunId = runId,
                    LastResultCaseId = maxResultCaseInInterval,
                };
                PublishAsync(message).GetAwaiter().GetResult();
            }
        }
    }
}
