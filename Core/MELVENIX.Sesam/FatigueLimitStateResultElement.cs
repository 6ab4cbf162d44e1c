using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.ResultInterpreter;
using System.Collections.Generic;
using System.Globalization;

namespace MELVENIX.Sesam
{
    namespace Sif
    {
        namespace ResultInterpreter
        {
            /// <summary>
            /// A class containing the fatigue limit state results.
            /// </summary>
            public class FatigueLimitStateResultElement : IFatigueLimitStateResultElement
            {
                /// <summary>
                /// Create a class for Sesam fatigue limit state results
                /// </summary>
                /// <param name="occurrenceFactor">Time factor to be used for this result.</param>
                /// <param name="flsResult">Fatigue limit state result from Sesam.</param>
                /// <param name="element">Sesam Result Interpreter screening element to be converted.</param>
                public FatigueLimitStateResultElement(double occurrenceFactor, Pvfatdam flsResult, ISifSrlScreeningElement element)
                {
                    // The ids are taken from the damage record; the element supplies only its node
                    // list.
                    ResultCaseId = flsResult.ResultId;
                    CheckPointId = flsResult.CheckPointId;
                    ElementId = flsResult.SesamEntityNumber;
                    CheckPointName = "Checkpoint Id = " + flsResult.CheckPointId.ToString(CultureInfo.InvariantCulture) 
                                     + ", Element Id = " + ElementId.ToString(CultureInfo.InvariantCulture);
                    // The raw side value from the record is cast directly to the enum and is not
                    // range checked.
                    Side = (CoreDefinitions.SesamFatigueCheckPointSide)flsResult.FatigueCheckPointSide;
                    NodeNumbers = element.Nodes;

                    // Scales the damage of flsResult itself by the occurrence factor, so the
                    // caller's Pvfatdam is changed. It must run before GetLfData so that the
                    // stored data is the scaled data.
                    flsResult.InitializeDamage(occurrenceFactor);
                    AccumulatedFlsResultData = flsResult.GetLfData();
                    ElementDamageResults = flsResult.GetElementDamageResults();
                }

                /// <summary>
                /// Create a class for Sesam fatigue limit state results
                /// </summary>
                /// <param name="flsResult">Fatigue limit state result from Sesam.</param>
                /// <param name="previousAccumulatedFlsResultData">Accumulated fatigue limit state result data until now.</param>
                /// <param name="nodes">List of node numbers for the hot spot. If this list contains more entries than 1
                /// it is a hot spot between Sesam elements with the defined nodes numbers.</param>
                public FatigueLimitStateResultElement(Pvfatdam flsResult, double[] previousAccumulatedFlsResultData, List<int> nodes)
                {
                    // The element-name format matches the other constructor, so screening names
                    // stay consistent between first and accumulated results.
                    ResultCaseId = flsResult.ResultId;
                    CheckPointId = flsResult.CheckPointId;
                    ElementId = flsResult.SesamEntityNumber;
                    CheckPointName = "Checkpoint Id = " + flsResult.CheckPointId.ToString(CultureInfo.InvariantCulture) 
                                     + ", Element Id = " + ElementId.ToString(CultureInfo.InvariantCulture);
                    Side = (CoreDefinitions.SesamFatigueCheckPointSide)flsResult.FatigueCheckPointSide;
                    // The list reference is stored as given, so later changes by the caller show
                    // up here.
                    NodeNumbers = nodes;

                    // A fresh Pvfatdam is built from the earlier array, and the new record's
                    // damage is added to it. flsResult is not passed to InitializeDamage on this
                    // path, so no occurrence factor is applied here.
                    var accumulatedFlsResult = new Pvfatdam(previousAccumulatedFlsResultData);
                    accumulatedFlsResult.AccumulateDamage(flsResult);
                    AccumulatedFlsResultData = accumulatedFlsResult.GetLfData();
                    // Per-element results come from the accumulated record, not from flsResult
                    // alone.
                    ElementDamageResults = accumulatedFlsResult.GetElementDamageResults();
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
                /// Which side of the plate (lower/upper, or positive/negative z values at the node definition) 
                /// the check point is for.
                /// </summary>
                public CoreDefinitions.SesamFatigueCheckPointSide Side { get; }

                /// <summary>
                /// List of node numbers belonging to point..
                /// </summary>
                public List<int> NodeNumbers { get; }

                /// <summary>
                /// The accumulated fatigue limit state result data.
                /// </summary>
                public double[] AccumulatedFlsResultData { get; }

                /// <summary>
                /// The element number for this point.
                /// </summary>
                public int ElementId { get; }
                    
                /// <summary>
                /// Name of the screening check point.
                /// </summary>
                public string CheckPointName { get; }

                /// <summary>
                /// Damage result from the different elements hot spot is made of.
                /// </summary>
                public List<(int, double[])> ElementDamageResults { get; }
            }

            /// <summary>
            /// A factory class creating a <see cref="IFatigueLimitStateResultElement"/> object .
            /// </summary>
            public static class FatigueLimitStateResultFactory
            {
                /// <summary>
                /// Create an object of type <see cref="IFatigueLimitStateResultElement"/>.
                /// </summary>
                /// <param name="occurrenceFactor">Time factor to be used for this result.</param>
                /// <param name="flsResult">Fatigue limit state result from Sesam.</param>
                /// <param name="element">Sesam Result Interpreter screening element to be converted.</param>
                /// <returns>Fatigue limit state results for screening point.</returns>
                public static IFatigueLimitStateResultElement Create(double occurrenceFactor, Pvfatdam flsResult, ISifSrlScreeningElement element)
                {
                    // This overload takes an occurrence factor and gives the first, unaccumulated
                    // result.
                    return new FatigueLimitStateResultElement(occurrenceFactor, flsResult, element);
                }

                /// <summary>
                /// Create an object of type <see cref="IFatigueLimitStateResultElement"/>.
                /// </summary>
                /// <param name="flsResult">Fatigue limit state result from Sesam.</param>
                /// <param name="previousAccumulatedFlsResultData">Accumulated fatigue limit state result data until now.</param>
                /// <param name="nodes">List of node numbers for the hot spot. If this list contains more entries than 1
                /// it is a hot spot between Sesam elements with the defined nodes numbers.</param>
                /// <returns>Fatigue limit state results for screening point.</returns>
                public static IFatigueLimitStateResultElement Create(Pvfatdam flsResult, double[] previousAccumulatedFlsResultData, List<int> nodes)
                {
                    // This overload continues accumulation from the data returned by an earlier
                    // result.
                    return new FatigueLimitStateResultElement(flsResult, previousAccumulatedFlsResultData, nodes);
                }

                /// <summary>
                /// Create an object of type <see cref="IFatigueLimitStateResult"/>.
                /// </summary>
                /// <param name="occurrenceFactor">Time factor to be used for this result.</param>
                /// <param name="flsResult">Fatigue limit state result from Sesam.</param>
                /// <param name="checkPointName">Name of the screening check point.</param>
                /// <returns>Fatigue limit state results for hot spot.</returns>
                public static IFatigueLimitStateResult Create(double occurrenceFactor, Pvfatdam flsResult, string checkPointName)
                {
                    // Overloads that take a check point name use the raw record side and the Sesam
                    // entity number as the node.
                    return new FatigueLimitStateResultHotSpot(occurrenceFactor, flsResult, checkPointName);
                }

                /// <summary>
                /// Create an object of type <see cref="IFatigueLimitStateResult"/>.
                /// </summary>
                /// <param name="flsResult">Fatigue limit state result from Sesam.</param>
                /// <param name="previousAccumulatedFlsResultData">Accumulated fatigue limit state result data until now.</param>
                /// <param name="checkPointName">Name of the screening check point.</param>
                /// <returns>Fatigue limit state results for hot spot.</returns>
                public static IFatigueLimitStateResult Create(Pvfatdam flsResult, double[] previousAccumulatedFlsResultData, string checkPointName)
                {
                    return new FatigueLimitStateResultHotSpot(flsResult, previousAccumulatedFlsResultData, checkPointName);
                }

                /// <summary>
                /// Create an object of type <see cref="IFatigueLimitStateResult"/>.
                /// </summary>
                /// <param name="occurrenceFactor">Time factor to be used for this result.</param>
                /// <param name="flsResult">Fatigue limit state result from Sesam.</param>
                /// <param name="hotSpot">Sesam Result Interpreter hotspot.</param>
                /// <returns>Fatigue limit state results for screening point.</returns>
                public static IFatigueLimitStateResult Create(double occurrenceFactor, Pvfatdam flsResult, ISifSrlHotSpot hotSpot)
                {
                    // Overloads that take a hot spot use the side from the hot spot definition and
                    // the hot spot node.
                    return new FatigueLimitStateResultHotSpot(occurrenceFactor, flsResult, hotSpot);
                }

                /// <summary>
                /// Create an object of type <see cref="IFatigueLimitStateResult"/>.
                /// </summary>
                /// <param name="flsResult">Fatigue limit state result from Sesam.</param>
                /// <param name="hotSpot">Sesam Result Interpreter hotspot.</param>
                /// <param name="previousAccumulatedFlsResultData">Accumulated fatigue limit state result data until now.</param>
                /// <returns>Fatigue limit state results for hot spot.</returns>
                public static IFatigueLimitStateResult Create(Pvfatdam flsResult, ISifSrlHotSpot hotSpot, double[] previousAccumulatedFlsResultData)
                {
                    // The order of the array and hot-spot parameters here is reversed compared
                    // with the string overload, so the two are not interchangeable.
                    return new FatigueLimitStateResultHotSpot(flsResult, hotSpot, previousAccumulatedFlsResultData);
                }
            }
        }
    }
}
