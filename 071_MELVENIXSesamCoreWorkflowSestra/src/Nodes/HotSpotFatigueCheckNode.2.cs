using MELVENIX.Sesam.Core.FatigueAnalysis.Algorithms;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.HotSpot.SCF;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;
using MELVENIX.Sesam.Core.Jnl.Messages;
using MELVENIX.Sesam.Core.Sestra.Utilities;
using MELVENIX.Sesam.Core.Workflow.Contracts;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Workflow.Network.Nodes;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.AnalysisModel.Serialization;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.CapacityModel.AnalysisModelQueries;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Storage.Fatigue;
using MELVENIX.Sesam.SifApi.Storage.Sestra.Sif;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    /// <summary>
    /// A fatigue check node
    /// </summary>
    public class HotSpotFatigueCheckNode : AnalysisNetworkNode
    {
        /// <summary>
        /// Angle increment to generate multidirection fatigue calculations
        /// </summary>
        public double AngleIncrement { get; set; }

        /// <summary>
        /// internal unit adapter for fatigue check point model
        /// </summary>
        public IUnitAdapter UnitAdapter { get; set; }

        /// <summary>
        /// internal S-N curve library
        /// </summary>
        public ISnCurveLibrary SnCurveLibrary { get; set; }

        /// <summary>
        /// internal element set cache (sets of finite elements)
        /// </summary>
        public ElementMapping.IElementSets ElementSets { get; set; }

        /// <summary>
        /// The run name
        /// </summary>
        public string RunName { get; set; }
        /// <summary>
        /// The run description, if present
        /// </summary>
        public string RunDescription { get; set; }
        /// <summary>
        /// The run calculation type.
        /// </summary>
        public MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run.RunCalculationType RunCalculationType
        {
            get;
            set;
        }

        /// <summary>
        /// Calculate fatigue damage in this hotspot
        /// </summary>
        /// <param name="hotspot"></param>
        /// <returns></returns>
        public FatigueCheckPointResult ComputeHotspotFatigue(HotSpotCheck hotspot)
        {
            return null;
        }

        /// <summary>
        /// return angle in degrees
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        private static double AngleInDegrees(AngularToleranceJson angle)
        {
            return 0;
        }

        /// <summary>
        /// Collect the transformed weld normal lines
        /// </summary>
        /// <param name="result"></param>
        /// <param name="timeStepResult"></param>
        /// <param name="fatigueCheckPointElement"></param>
        /// <returns></returns>
        private static SortedDictionary<int, double[]> CollectTheTransformedWeldNormalLines(List<HotSpotResult> result, IFiniteElementResult timeStepResult, IFatigueCheckPointElement fatigueCheckPointElement)
        {
            return null;
        }

        /// <summary>
        /// Compute hotspot fatigue with multi direction
        /// </summary>
        /// <param name="hotspot"></param>
        /// <returns></returns>
        private FatigueCheckPointResult ComputeHotspotPlateMultiDirFatigue(HotSpotCheck hotspot)
        {
            return null;
        }

        /// <summary>
        /// Compute hotspot fatigue
        /// </summary>
        /// <param name="hotspot"></param>
        /// <returns></returns>
        private FatigueCheckPointResult ComputeHotspotPlateFatigue(HotSpotCheck hotspot)
        {
            return null;
        }

        /// <summary>
        /// Get the hotspot results
        /// </summary>
        /// <param name="hotspot"></param>
        /// <returns></returns>
        private SortedDictionary<int, List<HotSpotFinalResult>> GetHotspotResults(HotSpotCheck hotspot)
        {
            return null;
        }


        private IEnumerable<DamageResult> GetDamageResults(int checkPointId, List<(int resultId, double[] result)> damageResults)
        {
           yield return null;
        }

        /// <summary>
        /// Complete the time series
        /// </summary>
        /// <param name="hotspotCheck"></param>
        /// <returns></returns>
        private (ITimeStepInformation timeStepInfo, List<ITimeStepAndResult> timeSteps) CompleteTimeSeries(HotSpotCheck hotspotCheck)
        {
            return (null, null);
        }

        /// <summary>
        /// Compute plate mid point stress
        /// </summary>
        private List<MELVENIX.Sesam.SifApi.DataTypes.IElementStressAndForce> ComputeMidPointStresses(
                IFatigueCheckPointElement fatigueCheckPointElement,
                MELVENIX.Sesam.SifApi.AnalysisModel.ISesamCoreElementStressComputer stressComputer,
                List<INodeDisplacement> nodeResults)
        {
            return null;
        }

        /// <summary>
        /// Get the hotspots enumerated through the result cases
        /// </summary>
        /// <param name="hotspotCheck"></param>
        /// <returns></returns>
        private IEnumerable<(IFiniteElementResultCase resultCase, SortedDictionary<int, List<HotSpotResult>> hotspotResults)>
            GetHotspotResultsByElements(HotSpotCheck hotspotCheck)
        {
            yield return (null, null);
        }
    }
}
