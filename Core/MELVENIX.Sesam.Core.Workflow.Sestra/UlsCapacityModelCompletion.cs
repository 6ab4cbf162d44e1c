/*
 * Accepts element model data and capacity model time series from Sestra and pushes the results to
 * the post-processing pipeline. Each element is converted to SI units and its properties are
 * pushed at once. The element is also stored by internal id, together with a stress computer. For
 * a capacity model, the per-node displacement histories are regrouped into one node displacement
 * map per time step. These steps are then pushed together with the capacity model that matches the
 * given id. The other completion calls do nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Sif.FiniteElement;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Workflow.Sestra
{
    public class UlsCapacityModelCompletion : ISestraElementCompletion, IModelTimeSeriesCompletion
    {
        private readonly IPostProcessingPipeline postProcessingPipeline;
        private readonly Dictionary<int, EntSGCMn> capacityModels;
        /// <summary>
        /// Concurrent dictionaries keep the stored elements consistent if Initialize is called from
        /// several threads.
        /// </summary>
        private readonly ConcurrentDictionary<int, SestraElementProperties> elementPropertiesOnInternalElementId = new();
        private readonly ConcurrentDictionary<int, ISesamCoreElementStressComputer> stressComputersOnInternalElementId = new();

        private bool modelComplete;
        public UlsCapacityModelCompletion(IPostProcessingPipeline postProcessingPipeline, IEnumerable<EntSGCMn> capacityModels)
        {
            this.postProcessingPipeline = postProcessingPipeline;
            // A null collection gives an empty lookup, so every later time series lookup fails.
            // Duplicate ids make ToDictionary throw an ArgumentException.
            this.capacityModels = capacityModels != null ? capacityModels.ToDictionary(cm => cm.Id, cm => cm) : new Dictionary<int, EntSGCMn>();
        }

        void ISestraElementCompletion.Initialize(int internalElementId, int elementType, double[] gelth, double[] misosel, List<double[]> gcoords, 
            double[] gelmnt1, IFiniteElementBeamProperties beamProperties, double conversionFactorLength, double conversionFactorForce)
        {
            if (modelComplete)
            {
                throw new Exception("An element was initialized after completion of transfer of model data.");
            }

            SesamFiniteElementType sesamElementType = (SesamFiniteElementType)elementType;

            //Convert to SI. 
            double[] misoselSI = (double[])misosel.Clone();
            // Entry 2 is scaled as in the base class, by force over length squared, on a clone of
            // the caller's array.
            misoselSI[2] *= (conversionFactorForce / (conversionFactorLength * conversionFactorLength));

            ISesamCoreMaterial material = SesamCoreMaterialFactory<IIsotropicMaterial>.Create(sesamElementType, misoselSI, false);

            List<Point> nodes = [];
            List<double> elementThicknesses = [];

            foreach (double[] gcoord in gcoords)
            {
                Gcoord concreteGcoord = new Gcoord(gcoord, false);

                nodes.Add(new Point(concreteGcoord.Nodeno, 
                    conversionFactorLength * concreteGcoord.Xcoord, 
                    conversionFactorLength * concreteGcoord.Ycoord,
                    conversionFactorLength * concreteGcoord.Zcoord));

                if (Gelmnt1.Is2DElement(sesamElementType))
                {
                    elementThicknesses.Add(conversionFactorLength * gelth.ElementAt(2));
                }
            }

            ISesamCoreElement element = SesamCoreElementFactory.CreateSpecific(sesamElementType, nodes, elementThicknesses, beamProperties, SesamCoreContext.Sestra);
            
            var elementProperties = new SestraElementProperties
            {
                Element = element,
                Material = material,
                Gelmnt1 = gelmnt1
            };

            // The indexer replaces any earlier properties for the same id, while TryAdd below
            // keeps the first stress computer stored for that id.
            elementPropertiesOnInternalElementId[internalElementId] = elementProperties;

            stressComputersOnInternalElementId.TryAdd(internalElementId, SesamCoreElementStressComputerFactory.Create(element, material));

            postProcessingPipeline.Push(elementProperties);
        }

        /// <summary>
        /// The three completion calls here do nothing for this class.
        /// </summary>
        void ISestraElementCompletion.Complete(IDisplacementResultSource resultSource)
        {
        }

        void ISestraElementCompletion.Complete()
        {
        }

        //Called after all elements are initialized.
        void ISestraElementCompletion.CompleteModel()
        {
        }

        void IModelTimeSeriesCompletion.CompleteModelTimeSeries(int capacityModelId, Dictionary<int, NodeDisplacementTimeSeries> nodeDisplacementTimeSeries, IReadOnlyList<double> times)
        {
            // The time series are transposed: for each time index i, every node's vector at step i
            // goes into one map. For example, two times and three nodes give two steps of three
            // entries each.
            var displacementTimeSteps = new List<DisplacementTimeStep>();
            for (int i = 0; i < times.Count; i++)
            {
                var nodeDisplacements = new Dictionary<int, double[]>();
                foreach (var subStructureNodeDisplacements in nodeDisplacementTimeSeries)
                {
                    int subStructureNodeId = subStructureNodeDisplacements.Key;
                    // Every node's series must hold at least times.Count entries, or indexing
                    // throws.
                    double[] nodeDisplacementInTimeStep = subStructureNodeDisplacements.Value.TimeSeries[i].ToArray();
                    nodeDisplacements.Add(subStructureNodeId, nodeDisplacementInTimeStep);
                }

                // Result case ids are 1-based positions in times, so the step at index 0 gets id
                // 1.
                var displacementTimeStep = new DisplacementTimeStep
                {
                    Time = times[i],
                    ResultCaseId = i + 1,
                    NodeDisplacements = nodeDisplacements
                };

                displacementTimeSteps.Add(displacementTimeStep);
            }

            // The indexer throws KeyNotFoundException when capacityModelId was not among the
            // constructor's capacity models.
            var capacityModelDisplacementSeries = new UlsCapacityModelDisplacementSeries
            {
                CapacityModel = capacityModels[capacityModelId],
                DisplacementTimeSteps = displacementTimeSteps.ToArray()
            };
            
            postProcessingPipeline.Push(capacityModelDisplacementSeries);
        }

        /// <summary>
        /// Nothing happens here; each capacity model was already pushed when its own time series
        /// was completed.
        /// </summary>
        void IModelTimeSeriesCompletion.CompleteTimeSeries(int numberOfCompletedCapacityModels)
        {
        }
    }
}
