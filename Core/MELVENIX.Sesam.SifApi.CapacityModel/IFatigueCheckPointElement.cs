/*
 * Element-level fatigue check point contract. It adds element identity, result points and check
 * settings to the common check point. Lists of time-step finite element results become stress
 * histories, and damage is computed from an element rainflow cycle count accumulator.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IFatigueCheckPointElement : IFatigueCheckPoint, IFatigueCheckResultAdapter, IFatigueCheckResult, IFatigueCheckStressTypeKFactor, IWeldNormalLineHolder
    {
        int ElementNumber { get; }
        List<Core.Point> ResultPoints { get; }
        List<Core.Point> ResultPointsAdapted { get; }
        CoreDefinitions.SesamFatigueElementCheck SesamFatigueElementCheck { get; }
        CoreDefinitions.SesamFatigueCheckPointSide SesamFatigueCheckPointSide { get; }
        CoreDefinitions.SesamFatigueCheckPointElementMethod SesamFatigueCheckPointElementMethod { get; }
        CoreDefinitions.ElementLine ElementLine { get; }
        CoreDefinitions.ElementSide ElementSide { get; }
        IFiniteElementStressAdapter FiniteElementStressAdapter { get; }

        /// <summary>
        /// The three ComputeTheStressHistories variants take the same inputs and return principal
        /// stress results, raw doubles under an inner integer key, or component stresses. All of
        /// them default to no engineering adaptions.
        /// </summary>
        SortedDictionary<int, List<HotSpotPrincipalStressResult>> ComputeTheStressHistories(
            List<ITimeStepAndFiniteElementResult> timeStepsAndResults,
            CoreDefinitions.EngineeringAdaptions engineeringAdaptions = CoreDefinitions.EngineeringAdaptions.None);

        SortedDictionary<int, Dictionary<int, List<double>>> ComputeTheStressHistoriesDoubles(
            List<ITimeStepAndFiniteElementResult> timeStepsAndResults,
            CoreDefinitions.EngineeringAdaptions engineeringAdaptions = CoreDefinitions.EngineeringAdaptions.None);

        SortedDictionary<int, List<HotSpotFinalResult>> ComputeTheStressHistoriesComponentStresses(
            List<ITimeStepAndFiniteElementResult> timeStepsAndResults,
            CoreDefinitions.EngineeringAdaptions engineeringAdaptions = CoreDefinitions.EngineeringAdaptions.None);

        /// <summary>
        /// Builds a list of ElementDamageResult from the run data, the element rainflow cycle count
        /// accumulator and the time-step information.
        /// </summary>
        List<ElementDamageResult>ComputeDamage(IFatigueRunData fatigueRunData, IRainflowCycleCountElementAccumulator rainflowCycleCountAccumulator, ITimeStepInformation timeStepData);
    }
}
