using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    internal static class FatigueCheckPointResultBuilder
    {
        /// <summary>
        /// Build the fatigue check point result from the hotspot, evaluation results, time series length, and optional screening information.
        /// </summary>
        /// <param name="runCalculationType">The run calculation type.</param>
        /// <param name="hotspot">
        /// The hotspot to which the fatigue check point result belongs. This is needed to determine the check point specification and other properties of the result.
        /// </param>
        /// <param name="context">The context containing the run name and description.</param>
        /// <param name="evaluationResults">
        /// The evaluation results for the fatigue check point. This contains the damage results for each evaluated angle.
        /// </param>
        /// <param name="timeSeriesLength">
        /// The length of the time series for the fatigue check point. This is used to normalize the damage results to per year.
        /// </param>
        /// <param name="numberOfAnglesPerSector">
        /// The number of angles for each sector considered in the fatigue check point. This is included in the result to allow for proper aggregation and reporting of the screening results. 
        /// </param>
        /// <returns>The constructed fatigue check point result.</returns>
        internal static FatigueCheckPointResult Build(
            RunCalculationType runCalculationType,
            HotSpotCheck hotspot,
            HotspotFatigueContext context,
            FatigueCheckPointResult.EvaluationResult[] evaluationResults,
            double timeSeriesLength,
            int[] numberOfAnglesPerSector = null)
        {
            var checkPoint = hotspot.CheckPoint;

            // PublishResults is always true here, so the storage node writes every result built by
            // this method.
            var result = new FatigueCheckPointResult
            {
                PublishResults = true,
                RunName = context.RunName,
                RunDescription = context.RunDescription,
                RunCalculationType = runCalculationType,
                CheckPointId = hotspot.CheckPointId,
                CheckPointName = hotspot.HotSpotModel.Name,
                SesamEntityId = hotspot.ExternalNodeId,
                FatigueCheckPointSide = hotspot.HotSpotModel.FatigueCheckPoint.Side,
                ElementCheckPointSpecification = new FatigueCheckPointSpecificationSestra
                {
                    CheckPointSpecificationId = checkPoint.HotSpotNodeNumber.ToString(),
                    CheckPointType = SesamFatigueCheckPointType.Hotspot,
                    CheckPoint = checkPoint,
                },
                ResultEvaluations = evaluationResults,
                TimeSeriesLength = timeSeriesLength,
            };

            // When no angle counts are given, the result keeps its own default value for
            // NumberOfAnglesPerSector, which the storage node later reads with ToList.
            if (numberOfAnglesPerSector != null)
            {
                result.NumberOfAnglesPerSector = numberOfAnglesPerSector;
            }

            return result;
        }

    }
}
