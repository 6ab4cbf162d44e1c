// The interfaces that the result interpreter's readers, results and SRL model classes implement; used by
// the floating results reading (FatigueResults).
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.ResultInterpreter;

/// <summary>The fatigue damage (PVFATDAM) of a result file and the check point names (TDPVFATD, TDFATDAM).</summary>
public interface IFatigueLimitStateReader
{
    SortedDictionary<ISifIndex, Pvfatdam> FatigueDamageResult { get; }
    SortedDictionary<ISifIndex, Tdpvfatd> HotSpotNames { get; }
    SortedDictionary<ISifIndex, Tdfatdam> HotSpotNames1 { get; }
}

/// <summary>A result file read together with the hot-spot model it was computed for.</summary>
public interface IFatigueLimitStateReaderHotSpot : IFatigueLimitStateReader
{
    ISifSrlHeader FatigueDamageHeader { get; }
    SortedDictionary<int, ISifSrlHotSpot> HotSpots { get; }
}

/// <summary>A result file read together with the screening model it was computed for.</summary>
public interface IFatigueLimitStateReaderScreening : IFatigueLimitStateReader
{
    ISifSrlHeader FatigueDamageHeader { get; }
    SortedDictionary<int, ISifSrlScreeningElement> Elements { get; }
}

/// <summary>The damage of one check point in one result case, with the accumulated result data.</summary>
public interface IFatigueLimitStateResultDefinition
{
    int ResultCaseId { get; }
    int CheckPointId { get; }
    SesamFatigueCheckPointSide Side { get; }
    List<int> NodeNumbers { get; }
    double[] AccumulatedFlsResultData { get; }
}

/// <summary>A hot spot's largest damages normal and parallel to the weld.</summary>
public interface IFatigueLimitStateResult : IFatigueLimitStateResultDefinition
{
    string HotSpotName { get; }
    double MaxDamageNormalUpper { get; }
    double MaxDamageNormalLower { get; }
    SesamFatigueCheckPointSide SideDamageNormal { get; }
    double MaxDamageParallelUpper { get; }
    double MaxDamageParallelLower { get; }
    SesamFatigueCheckPointSide SideDamageParallel { get; }
}

/// <summary>An element's damage per result point.</summary>
public interface IFatigueLimitStateResultElement : IFatigueLimitStateResultDefinition
{
    int ElementId { get; }
    string CheckPointName { get; }
    List<(int ResultPointNumber, double[] Damage)> ElementDamageResults { get; }
}

public interface ISifSrlHeader
{
    string TimeStamp { get; set; }
    string Program { get; set; }
    string Workspace { get; set; }
}

public interface ISifSrlCoordinates
{
    double X { get; set; }
    double Y { get; set; }
    double Z { get; set; }
}

public interface ISifSrlAngularTolerance
{
    SesamFatigueAngleUnit Unit { get; set; }
    double Angle { get; set; }
}

public interface ISifSrlAlpha
{
    SesamFatigueHotSpotRpc203AlphaMethod Method { get; set; }
    double Value { get; set; }
}

public interface ISifSrlSnCurve
{
    ISifSrlAngularTolerance Start { get; set; }
    ISifSrlAngularTolerance End { get; set; }
    string Institution { get; set; }
    string Name { get; set; }
}

public interface ISifSrlHotSpotPoint
{
    int CheckPointId { get; set; }
    int Node { get; set; }
    ISifSrlCoordinates Coordinates { get; set; }
}

public interface ISifSrlHotSpotPatch
{
    List<int> Elements { get; set; }
}

public interface ISifSrlWeldNormalLine
{
    ISifSrlCoordinates Vector { get; set; }
}

public interface ISifSrlHotSpotDefinition
{
    SesamFatigueCheckPointSide FatigueCheckPointSide { get; set; }
    SesamFatigueHotSpotType HotSpotType { get; set; }
    SesamFatigueHotSpotEffectiveStressMethodS4341 HotSpotMethod { get; set; }
    ISifSrlAngularTolerance AngularTolerance { get; set; }
    ISifSrlAlpha Alpha { get; set; }
    List<ISifSrlSnCurve> SnCurve { get; set; }
}

public interface ISifSrlHotSpot
{
    string Name { get; set; }
    ISifSrlHotSpotPoint HotSpot { get; set; }
    ISifSrlHotSpotPatch HotSpotPatch { get; set; }
    ISifSrlWeldNormalLine WeldNormalLine { get; set; }
    ISifSrlHotSpotDefinition HotSpotDefinition { get; set; }
}

public interface ISifSrlScreeningElement
{
    int CheckPointId { get; set; }
    int Element { get; set; }
    List<int> Nodes { get; set; }
    ISifSrlWeldNormalLine WeldNormalLine { get; set; }
}

public interface ISifSrlScreening
{
    ISifSrlHeader Header { get; set; }
    List<ISifSrlScreeningElement> ScreeningElements { get; set; }
}
