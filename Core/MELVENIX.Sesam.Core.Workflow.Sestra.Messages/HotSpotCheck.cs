/*
 * Carries one hot spot fatigue check point and what its evaluation needs: the check point, its hot
 * spot model, time step information, completion message, time series interval and residual
 * strategy.
 */
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;
using MELVENIX.Sesam.Core.Sestra.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.CapacityModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using CompletionMessage = MELVENIX.Sesam.Core.Sestra.Messages.ElementDisplacementCompletedMessage;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class HotSpotCheck
    {
        public int CheckPointId { get; set; }

        /// <summary>
        /// Derived from the hot spot model rather than stored; it yields -1 whenever HotSpotModel
        /// is null.
        /// </summary>
        public int ExternalNodeId => HotSpotModel?.ExternalNodeId ?? -1;

        public bool PublishResults { get; set; }

        public CompletionMessage? CompletionMessage { get; set; }

        public ITimeStepInformation? TimeStepInformation { get; set; }

        public IFatigueCheckPointHotSpot CheckPoint { get; set; }

        public HotspotModel? HotSpotModel { get; set; }

        public TimeHistoryFatigueTime? TimeSeriesInterval { get; set; }

        public ResidualStrategy ResidualStrategy { get; set; } = ResidualStrategy.DeriveInterpolatedResult;
    }
}
