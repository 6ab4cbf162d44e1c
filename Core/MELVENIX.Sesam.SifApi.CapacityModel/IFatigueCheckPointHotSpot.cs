/*
 * Hot-spot fatigue check point contract. It adds the weld, weld line and model-verifier roles to
 * the common check point. It takes per-element result inputs, builds per-result-point stress
 * histories from time-step results, keeps principal stress angle analysis per result point, and
 * computes damage with a chosen effective stress method.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IFatigueCheckPointHotSpot : IFatigueCheckPoint, IFatigueCheckResultAdapter, IFatigueCheckResult, IFatigueCheckStressTypeKFactor, IFatigueCheckPointWeld, IWeldNormalLineHolder, IWeldLineHolder, IFatigueModelVerifier
    {
        int HotSpotNodeNumber { get; }

        CoreDefinitions.SesamFatigueCheckPointSide Side { get; }

        IFatigueCheckPointSpecification FatigueCheckPointSpecification { get; }
        FatigueCheckPointHotSpotAnalysisSpecification FatigueCheckPointHotSpotAnalysisSpecification { get; }

        double Thickness { get; }

        List<int> ConnectedElements { get; }

        /// <summary>
        /// The two overloads accept either result specifications or element stress computers, each
        /// kept in a sorted dictionary under an integer key.
        /// </summary>
        void SetResultSpecifications(SortedDictionary<int, IElementStressResultSpecification> elementStressResultSpecifications);

        void SetResultSpecifications(SortedDictionary<int, ISesamCoreElementStressComputer> sesamCoreElementStressComputer);

        SortedDictionary<int, IFatigueCheckPointElement> FatigueCheckPointElements { get; }

        SortedDictionary<int, ISesamCoreElement> SesamCoreElements { get; set; }

        SortedDictionary<int, ITransformedWeldNormalLine> TransformedWeldNormalLines { get; set; }

        bool IsTransformedWeldNormalLinesNotAssigned { get; }

        SortedDictionary<int, List<HotSpotFinalResult>> ComputeTheStressHistories(List<ITimeStepAndResult> timeStepsAndResults);

        /// <summary>
        /// Principal stress angle analysis per result point.
        /// </summary>
        SortedDictionary<int, IAngleAnalysis> HotSpotPrincipalStressAngles { get; }
        void ClearHotSpotPrincipalStressAngles();

        /// <summary>
        /// Returns component numbers paired with damage arrays. These come from the run data, a
        /// rainflow cycle count accumulator, time-step information and the effective stress method.
        /// </summary>
        List<(int componentNumber, double[] damage)> ComputeDamage(IFatigueRunData fatigueRunData, IRainflowCycleCountAccumulator rainflowCycleCountAccumulator, ITimeStepInformation timeStepData, CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethod method);

    }
}
