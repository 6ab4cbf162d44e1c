using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.ResultInterpreter;
using System.Collections.Generic;

namespace MELVENIX.Sesam
{
    namespace Sif
    {
        namespace ResultInterpreter
        {
            /// <summary>
            /// A class containing the fatigue limit state results.
            /// </summary>
            public class FatigueLimitStateResultHotSpot : IFatigueLimitStateResult
            {                
                /// <summary>
                /// Create a class for Sesam fatigue limit state results
                /// </summary>
                /// <param name="occurrenceFactor">Time factor to be used for this result.</param>
                /// <param name="flsResult">Fatigue limit state result from Sesam.</param>
                /// <param name="checkPointName">Name of the screening check point.</param>
                public FatigueLimitStateResultHotSpot(double occurrenceFactor, Pvfatdam flsResult, string checkPointName)
                {
                    ResultCaseId = flsResult.ResultId;
                    CheckPointId = flsResult.CheckPointId;
                    HotSpotName = checkPointName;
                    // Side is cast from the record here, while the hot spot constructors take it
                    // from the hot spot definition.
                    Side = (CoreDefinitions.SesamFatigueCheckPointSide)flsResult.FatigueCheckPointSide;
                    NodeNumbers = new List<int>() { flsResult.SesamEntityNumber };

                    // The occurrence factor is applied in place on flsResult before the data is
                    // extracted. Calling this twice on the same record applies the factor twice.
                    flsResult.InitializeDamage(occurrenceFactor);
                    AccumulatedFlsResultData = flsResult.GetLfData();

                    // Maxima are taken from the scaled record after InitializeDamage.
                    GetTheDamages(flsResult, out double maxDamageNormalLower, out double maxDamageParallelLower,
                                             out double maxDamageNormalUpper, out double maxDamageParallelUpper,
                                             out CoreDefinitions.SesamFatigueCheckPointSide sideDamageNormal,
                                             out CoreDefinitions.SesamFatigueCheckPointSide sideDamageParallel);
                    MaxDamageNormalLower = maxDamageNormalLower;
                    MaxDamageParallelLower = maxDamageParallelLower;
                    MaxDamageNormalUpper = maxDamageNormalUpper;
                    MaxDamageParallelUpper = maxDamageParallelUpper;
                    SideDamageNormal = sideDamageNormal;
                    SideDamageParallel = sideDamageParallel;
                }

                /// <summary>
                /// Create a class for Sesam fatigue limit state results
                /// </summary>
                /// <param name="flsResult">Fatigue limit state result from Sesam.</param>
                /// <param name="previousAccumulatedFlsResultData">Accumulated fatigue limit state result data until now.</param>
                /// <param name="checkPointName">Name of the screening check point.</param>
                public FatigueLimitStateResultHotSpot(Pvfatdam flsResult, double[] previousAccumulatedFlsResultData, string checkPointName)
                {
                    ResultCaseId = flsResult.ResultId;
                    CheckPointId = flsResult.CheckPointId;
                    HotSpotName = checkPointName;
                    Side = (CoreDefinitions.SesamFatigueCheckPointSide)flsResult.FatigueCheckPointSide;
                    NodeNumbers = new List<int>() { flsResult.SesamEntityNumber };

                    // The earlier accumulated array seeds a new record, which is used for both the
                    // data and the maxima.
                    var accumulatedFlsResult = new Pvfatdam(previousAccumulatedFlsResultData);
                    accumulatedFlsResult.AccumulateDamage(flsResult);
                    AccumulatedFlsResultData = accumulatedFlsResult.GetLfData();

                    // Maxima are taken from the accumulated total, not from this record alone.
                    GetTheDamages(accumulatedFlsResult, out double maxDamageNormalLower, out double maxDamageParallelLower,
                                                        out double maxDamageNormalUpper, out double maxDamageParallelUpper,
                                                        out CoreDefinitions.SesamFatigueCheckPointSide sideDamageNormal,
                                                        out CoreDefinitions.SesamFatigueCheckPointSide sideDamageParallel);
                    MaxDamageNormalLower = maxDamageNormalLower;
                    MaxDamageParallelLower = maxDamageParallelLower;
                    MaxDamageNormalUpper = maxDamageNormalUpper;
                    MaxDamageParallelUpper = maxDamageParallelUpper;
                    SideDamageNormal = sideDamageNormal;
                    SideDamageParallel = sideDamageParallel;
                }

                /// <summary>
                /// Create a class for Sesam fatigue limit state results
                /// </summary>
                /// <param name="occurrenceFactor">Time factor to be used for this result.</param>
                /// <param name="flsResult">Fatigue limit state result from Sesam.</param>
                /// <param name="hotSpot">Sesam Result Interpreter hotspot.</param>
                public FatigueLimitStateResultHotSpot(double occurrenceFactor, Pvfatdam flsResult, ISifSrlHotSpot hotSpot)
                {
                    ResultCaseId = flsResult.ResultId;
                    CheckPointId = flsResult.CheckPointId;
                    HotSpotName = hotSpot.Name;
                    // The side comes from the JSON hot spot definition, not from the record's
                    // FatigueCheckPointSide.
                    Side = hotSpot.HotSpotDefinition.FatigueCheckPointSide;
                    // The single node comes from the hot spot, not from the record's entity
                    // number.
                    NodeNumbers = new List<int>() { hotSpot.HotSpot.Node };

                    // Scales flsResult in place, as in the name-based constructor.
                    flsResult.InitializeDamage(occurrenceFactor);
                    AccumulatedFlsResultData = flsResult.GetLfData();

                    GetTheDamages(flsResult, out double maxDamageNormalLower, out double maxDamageParallelLower,
                                             out double maxDamageNormalUpper, out double maxDamageParallelUpper,
                                             out CoreDefinitions.SesamFatigueCheckPointSide sideDamageNormal,
                                             out CoreDefinitions.SesamFatigueCheckPointSide sideDamageParallel);
                    MaxDamageNormalLower = maxDamageNormalLower;
                    MaxDamageParallelLower = maxDamageParallelLower;
                    MaxDamageNormalUpper = maxDamageNormalUpper;
                    MaxDamageParallelUpper = maxDamageParallelUpper;
                    SideDamageNormal = sideDamageNormal;
                    SideDamageParallel = sideDamageParallel;
                }

                /// <summary>
                /// Create a class for Sesam fatigue limit state results
                /// </summary>
                /// <param name="flsResult">Fatigue limit state result from Sesam.</param>
                /// <param name="hotSpot">Sesam Result Interpreter hotspot.</param>
                /// <param name="previousAccumulatedFlsResultData">Accumulated fatigue limit state result data until now.</param>
                public FatigueLimitStateResultHotSpot(Pvfatdam flsResult, ISifSrlHotSpot hotSpot, double[] previousAccumulatedFlsResultData)
                {
                    ResultCaseId = flsResult.ResultId;
                    CheckPointId = flsResult.CheckPointId;
                    HotSpotName = hotSpot.Name;
                    Side = hotSpot.HotSpotDefinition.FatigueCheckPointSide;
                    NodeNumbers = new List<int>() { hotSpot.HotSpot.Node };

                    // Accumulation starts from a copy built from the earlier array, and flsResult
                    // is added to it.
                    var accumulatedFlsResult = new Pvfatdam(previousAccumulatedFlsResultData);
                    accumulatedFlsResult.AccumulateDamage(flsResult);
                    AccumulatedFlsResultData = accumulatedFlsResult.GetLfData();

                    // Maxima are computed on the running total.
                    GetTheDamages(accumulatedFlsResult, out double maxDamageNormalLower, out double maxDamageParallelLower,
                                                        out double maxDamageNormalUpper, out double maxDamageParallelUpper,
                                                        out CoreDefinitions.SesamFatigueCheckPointSide sideDamageNormal,
                                                        out CoreDefinitions.SesamFatigueCheckPointSide sideDamageParallel);
                    MaxDamageNormalLower = maxDamageNormalLower;
                    MaxDamageParallelLower = maxDamageParallelLower;
                    MaxDamageNormalUpper = maxDamageNormalUpper;
                    MaxDamageParallelUpper = maxDamageParallelUpper;
                    SideDamageNormal = sideDamageNormal;
                    SideDamageParallel = sideDamageParallel;
                }

                /// <summary>
                /// The Id of this result case.
                /// </summary>
                public int ResultCaseId { get; }
                    
                /// <summary>
                /// The check point Id for this fatigue limit state result. It is unique in this result case.
                /// </summary>
                public int CheckPointId { get; }

                /// <summary>
                /// Name of the screening check point.
                /// </summary>
                public string HotSpotName { get; }

                /// <summary>
                /// Which side of the plate (lower/upper, or positive/negative z values at the node definition) 
                /// the check point is for.
                /// </summary>
                public CoreDefinitions.SesamFatigueCheckPointSide Side { get; }

                /// <summary>
                /// List of node numbers belonging to point. This will always be a list with one entry.
                /// </summary>
                public List<int> NodeNumbers { get; }

                /// <summary>
                /// Max damage in the upper normal direction
                /// </summary>
                public double MaxDamageNormalUpper { get; }

                /// <summary>
                /// Max damage in the lower normal direction
                /// </summary>
                public double MaxDamageNormalLower { get; }

                /// <summary>
                /// Which side (upper/ lower) causes the max. damage in the normal direction.
                /// </summary>
                public CoreDefinitions.SesamFatigueCheckPointSide SideDamageNormal { get; }

                /// <summary>
                /// Max damage in the upper parallel direction
                /// </summary>
                public double MaxDamageParallelUpper { get; }

                /// <summary>
                /// Max damage in the lower parallel direction
                /// </summary>
                public double MaxDamageParallelLower { get; }

                /// <summary>
                /// Which side (upper/ lower) causes the max. damage in the parallel direction.
                /// </summary>
                public CoreDefinitions.SesamFatigueCheckPointSide SideDamageParallel { get; }

                /// <summary>
                /// The accumulated fatigue limit state result data.
                /// </summary>
                public double[] AccumulatedFlsResultData {get; }

                /// <summary>
                /// Unpacks the tuple into out parameters so the constructors can assign their
                /// get-only properties. The parameter can be a scaled single record or an
                /// accumulated total.
                /// </summary>
                private void GetTheDamages(Pvfatdam previousAccumulatedFlsResult, out double maxDamageNormalLower, out double maxDamageParallelLower, 
                                           out double maxDamageNormalUpper, out double maxDamageParallelUpper, 
                                           out CoreDefinitions.SesamFatigueCheckPointSide sideDamageNormal, 
                                           out CoreDefinitions.SesamFatigueCheckPointSide sideDamageParallel)
                {
                    (double normalLower, double parallelLower, double normalUpper, double parallelUpper, 
                     CoreDefinitions.SesamFatigueCheckPointSide normalSide, CoreDefinitions.SesamFatigueCheckPointSide parallelSide)
                        = previousAccumulatedFlsResult.GetMaxNormalAndParallelDamageBothSides();
                    maxDamageNormalLower   = normalLower;
                    maxDamageParallelLower = parallelLower;
                    maxDamageNormalUpper   = normalUpper;
                    maxDamageParallelUpper = parallelUpper;
                    sideDamageNormal       = normalSide;
                    sideDamageParallel     = parallelSide;
                }

            }
        }
    }
}
