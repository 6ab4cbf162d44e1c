using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Geometry of a hot spot that stresses are extrapolated to: the weld normal line axes, the curve along it and the thickness at the hot spot.
    /// </summary>
    public interface IFatigueExtrapolateData
    {
        double ElementThicknessAtHotSpot { get; set; }
        CoreDefinitions.SesamFatigueHotSpotType SesamFatigueHotSpotActionType { get; }
        CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethodS4341 SesamFatigueHotSpotEffectiveStressRpc203MethodS4341 { get; }
        Point WeldNormalLineXDirection { get; set; }
        Point WeldNormalLineYDirection { get; set; }
        Point WeldNormalLineZDirection { get; set; }
        IFatigueCurveFit CurveOnTheWeldNormalLine { get; set; }
        IFatigueArcLengthComputer ForCurveOnTheWeldNormalLine { get; set; }
        List<FatigueExtrapolateDimension> Dimensions { get; set; }
        IFatigueCheckPointHotSpotGeometryOptions FatigueCheckPointHotSpotGeometryOptions { get; }
    }
}
