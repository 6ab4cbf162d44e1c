/*
 * Collects the inputs for hot-spot stress extrapolation at one check point. The hot spot type,
 * effective stress method and geometry options are fixed by the constructor. Thickness, the three
 * weld normal line directions, the curve and the arc length computer are assigned later, and each
 * is paired with a flag, so reading one before it is assigned throws an ApplicationException
 * instead of returning a default. Dimensions starts empty. FatigueExtrapolator reads its entries
 * at positions 1 and 2, so at least three must be added before that extrapolator is built.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public class FatigueExtrapolateData : IFatigueExtrapolateData
{
    /// <summary>
    /// Backing values for the guarded properties; each one means something only once its matching
    /// flag below is true.
    /// </summary>
    private double                   _elementThicknessAtHotSpot;
    private Point                    _weldNormalLineXDirection;
    private Point                    _weldNormalLineYDirection;
    private Point                    _weldNormalLineZDirection;
    private IFatigueCurveFit         _curveOnTheWeldNormalLine;
    private IFatigueArcLengthComputer _forCurveOnTheWeldNormalLine;
    /// <summary>
    /// One flag per backing value; the property setter sets it to true and this class never clears
    /// it again.
    /// </summary>
    private bool                     _elementThicknessAtHotSpotIsSet;
    private bool                     _weldNormalLineXDirectionIsSet;
    private bool                     _weldNormalLineYDirectionIsSet;
    private bool                     _weldNormalLineZDirectionIsSet;
    private bool                     _curveOnTheWeldNormalLineIsSet;
    private bool                     _forCurveOnTheWeldNormalLineIsSet;
    public FatigueExtrapolateData(
        CoreDefinitions.SesamFatigueHotSpotType sesamFatigueHotSpotActionType,
        CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethodS4341 sesamFatigueHotSpotEffectiveStressRpc203MethodS4341,
        IFatigueCheckPointHotSpotGeometryOptions fatigueCheckPointHotSpotGeometryOptions)
    {
        SesamFatigueHotSpotActionType = sesamFatigueHotSpotActionType;
        SesamFatigueHotSpotEffectiveStressRpc203MethodS4341 = sesamFatigueHotSpotEffectiveStressRpc203MethodS4341;
        FatigueCheckPointHotSpotGeometryOptions = fatigueCheckPointHotSpotGeometryOptions;
        // All guarded values start unassigned, so every guarded getter throws until its setter has
        // run.
        _elementThicknessAtHotSpotIsSet = false;
        _weldNormalLineXDirectionIsSet = false;
        _weldNormalLineYDirectionIsSet = false;
        _weldNormalLineZDirectionIsSet = false;
        _curveOnTheWeldNormalLineIsSet = false;
        _forCurveOnTheWeldNormalLineIsSet = false;
        // Starts as an empty list rather than null, so dimensions can be added right after
        // construction.
        Dimensions = new List<FatigueExtrapolateDimension>();
    }
    public double ElementThicknessAtHotSpot
    {
        get
        {
            // The guard checks the flag, not the value: an assigned thickness of 0.0 is returned,
            // while an unassigned one throws.
            if (_elementThicknessAtHotSpotIsSet)
            {
                return _elementThicknessAtHotSpot;
            }

            throw new ApplicationException("FatigueExtrapolateDimension.ElementThicknessAtHotSpot is not set.");
        }
        set
        {
            // Any value, including zero or a negative number, marks the property as assigned;
            // there is no range check.
            _elementThicknessAtHotSpotIsSet = true;
            _elementThicknessAtHotSpot = value;
        }
    }
    public CoreDefinitions.SesamFatigueHotSpotType SesamFatigueHotSpotActionType { get; }
    public CoreDefinitions.SesamFatigueHotSpotEffectiveStressMethodS4341 SesamFatigueHotSpotEffectiveStressRpc203MethodS4341 { get; }
    public Point WeldNormalLineXDirection
    {
        get
        {
            // Same flag guard as the thickness; reading before the setter has run throws.
            if (_weldNormalLineXDirectionIsSet)
            {
                return _weldNormalLineXDirection;
            }

            throw new ApplicationException("FatigueExtrapolateDimension.WeldNormalLineXDirection is not set.");
        }
        set
        {
            // Assigning marks the direction as set; the value is stored without any normalisation
            // or check.
            _weldNormalLineXDirectionIsSet = true;
            _weldNormalLineXDirection = value;
        }
    }
    public Point WeldNormalLineYDirection
    {
        get
        {
            if (_weldNormalLineYDirectionIsSet)
            {
                return _weldNormalLineYDirection;
            }

            throw new ApplicationException("FatigueExtrapolateDimension.WeldNormalLineYDirection is not set.");
        }
        set
        {
            _weldNormalLineYDirectionIsSet = true;
            _weldNormalLineYDirection = value;
        }
    }
    public Point WeldNormalLineZDirection
    {
        get
        {
            if (_weldNormalLineZDirectionIsSet)
            {
                return _weldNormalLineZDirection;
            }

            throw new ApplicationException("FatigueExtrapolateDimension.WeldNormalLineZDirection is not set.");
        }
        set
        {
            _weldNormalLineZDirectionIsSet = true;
            _weldNormalLineZDirection = value;
        }
    }
    public IFatigueCurveFit CurveOnTheWeldNormalLine
    {
        get
        {
            if (_curveOnTheWeldNormalLineIsSet)
            {
                return _curveOnTheWeldNormalLine;
            }

            throw new ApplicationException("FatigueExtrapolateDimension.CurveOnTheWeldNormalLine is not set.");
        }
        set
        {
            // Assigning null still counts as set, so the getter then returns null rather than
            // throwing.
            _curveOnTheWeldNormalLineIsSet = true;
            _curveOnTheWeldNormalLine = value;
        }
    }
    public IFatigueArcLengthComputer ForCurveOnTheWeldNormalLine
    {
        get
        {
            if (_forCurveOnTheWeldNormalLineIsSet)
            {
                return _forCurveOnTheWeldNormalLine;
            }

            throw new ApplicationException("FatigueExtrapolateDimension.ForCurveOnTheWeldNormalLine is not set.");
        }
        set
        {
            _forCurveOnTheWeldNormalLineIsSet = true;
            _forCurveOnTheWeldNormalLine = value;
        }
    }
    /// <summary>
    /// The public setter lets the whole list be replaced, and FatigueExtrapolator indexes into
    /// whatever list is present when it is constructed.
    /// </summary>
    public List<FatigueExtrapolateDimension> Dimensions { get; set; }
    public IFatigueCheckPointHotSpotGeometryOptions FatigueCheckPointHotSpotGeometryOptions { get; }
}
