using MELVENIX.Sesam.Core.Workflow.Contracts;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// The capacity model check node
    /// </summary>
    public class UlsCheckNode : AnalysisNetworkNode, ISestraResultQuery, IDisposable, IProvideWorkProgressInfo
    {
        /// <summary>
        /// Number of Capacity models that will be received by the node
        /// </summary>
        public int NumberOfCapacityModels { get; }

        /// <summary>
        /// Number of result cases
        /// </summary>
        private int NumberOfResultCases { get; }

        /// <summary>
        /// Disposing
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Get the work progress info
        /// </summary>
        /// <returns></returns>
        public WorkProgressInfo GetWorkProgress()
        {
            return null;
        }

        /// <summary>
        /// get model indexes
        /// </summary>
        /// <returns></returns>
        public List<Rdresref> GetFiniteElementResultCases()
        {
            return null;
        }

        /// <summary>
        /// Get the nodal displacement history
        /// </summary>
        /// <param name="ires"></param>
        /// <returns></returns>
        public List<INodeDisplacement> GetNodalDisplacements(int ires, List<Point> elementNodes)
        {
            return null;
        }

        /// <summary>
        /// Receive time series completed
        /// </summary>
        /// <param name="timeSeriesCompletedMessage"></param>
        private void ReceiveTimeSeriesCompleted(TimeSeriesCompletedMessage timeSeriesCompletedMessage)
        {
        }

        /// <summary>
        /// Set element properties
        /// </summary>
        /// <param name="elementProperties"></param>
        private void SetElementProperties(MELVENIX.Sesam.Core.Workflow.Sestra.Messages.SestraElementProperties elementProperties)
        {
        }

        /// <summary>
        /// Process the displacement
        /// 
        /// For each time step. Partition the capacity models lists in needed and un-needed capacity models
        /// 
        /// For those needed, enqueue the unit check and partition time step in result cases
        /// </summary>
        /// <param name="capacityModelDisplacementTimeHistory"></param>
        private void ProcessDisplacementTimeHistory(UlsCapacityModelDisplacementSeries capacityModelDisplacementTimeHistory)
        {
        }

        /// <summary>
        /// Process the displacement time step - and check the associated physical-element set of Uls capacity models if any
        /// </summary>
        /// <param name="timeStep"></param>
        private void ProcessDisplacementTimeStep(DisplacementTimeStep timeStep)
        {
        }

        /// <summary>
        /// Is a time occasion in a time interval
        /// </summary>
        /// <param name="time"></param>
        /// <param name="timeStart"></param>
        /// <param name="timeEnd"></param>
        /// <returns></returns>
        private bool IsInInterval(double time, double timeStart, double timeEnd)
        {
            return false;
        }

        /// <summary>
        /// Check the capacity models of the time step
        /// </summary>
        /// <param name="timeStep"></param>
        private bool ProcessCapacityModelForTimeStep(DisplacementTimeStep timeStep, EntSGCMn cm)
        {
            return false;
        }

        /// <summary>
        /// Complete the result cases if they are all processed
        /// </summary>
        private void CompleteResultCasesIfCompleted()
        {
        }

        /// <summary>
        /// Complete the capacity model processing if it is fully completed
        /// </summary>
        private void CompleteCapacityModelProcessingIfCompleted()
        {
        }

        /// <summary>
        /// Get the compressive design force for one unit
        /// </summary>
        /// <param name="um"></param>
        /// <param name="connection"></param>
        /// <param name="timeStep"></param>
        /// <returns></returns>
        private UlsCompressiveDesignForceComputer GetCompressiveDesignForceComputer(
            IUlsThisModel um,
            KeyValuePair<int, Dictionary<ISifIndex,SortedDictionary<ISifIndex,List<UlsElementUnitDomainResultData>>>> connection, 
            DisplacementTimeStep timeStep,
            out Dictionary<ISifIndex, ConstantLinePlaneStressState> crossSectionAverageConstantStresses,
            out Dictionary<ISifIndex, List<BeamForceAndResultants>> crossSectionConstantBeamForce)
        {
            // C# requires every out parameter to be assigned before the method returns, so both
            // outputs are set even when no computer is returned.
            crossSectionAverageConstantStresses = null;
            crossSectionConstantBeamForce = null;
            return null;
        }

    }
}
