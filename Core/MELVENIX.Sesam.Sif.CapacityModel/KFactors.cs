using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// A (read-write) class implementing IKfactor.
/// </summary>
public class KFactors : IKFactors
{
    private double _geometricStressFactor;

    private double _weldStressFactor;

    private double _eccentricityStressFactor;

    private double _angularMismatchFactor;

    private double _lateralPanelLoadFactor;

    private double _hotSpotBendingStressReductionFactor;
    
    /// <summary>
    /// Default constructor
    /// </summary>
    public KFactors()
    {
        // Every factor starts at 1.0, so a default object gives a ResultingKFactor of exactly 1.0.
        _geometricStressFactor = SetFactor(1.0);
        _weldStressFactor = SetFactor(1.0);
        _eccentricityStressFactor = SetFactor(1.0);
        _angularMismatchFactor = SetFactor(1.0);
        _lateralPanelLoadFactor = SetFactor(1.0);
        _hotSpotBendingStressReductionFactor = SetFactor(1.0);
    }

    /// <summary>
    /// Constructor that take at set of factors
    /// </summary>
    public KFactors(double geometricStressFactor, double weldStressFactor,
        double eccentricityStressFactor, double angularMismatchFactor, double lateralPanelLoadFactor,
        double hotSpotBendingStressReductionFactor = 1.0)
    {
        // If the factors are defined to be less than or equal to 0, the stress concentration factor is unchanged
        _geometricStressFactor = SetFactor(geometricStressFactor);
        _weldStressFactor = SetFactor(weldStressFactor);
        _eccentricityStressFactor = SetFactor(eccentricityStressFactor);
        _angularMismatchFactor = SetFactor(angularMismatchFactor);
        _lateralPanelLoadFactor = SetFactor(lateralPanelLoadFactor);
        _hotSpotBendingStressReductionFactor = SetFactor(hotSpotBendingStressReductionFactor);
    }

    /// <summary>
    /// Total multiplication factor, delivered by LRFD combinations as K-factors, see
    /// MELVENIX-OS-C101 Sec. 2. Not to be mixed up with K-factors used in CBFD according to Rules for Classification Ships
    /// OBBEBEX-RU-SHIP Pt.3 Ch.1 Sec.1 [8].4.
    /// The ResultingKFactor is the multiplied product of the geometric-, weld-, eccentricity- and angular mismatch
    /// stress concentration factors, the lateral pressure load factor and the hot spot bending stress reduction factor.
    /// </summary>
    public double ResultingKFactor
    {
        get
        {
            // Because SetFactor never stores a value at or below zero, this product is always
            // positive. Example: 1.05 * 1.35 * 1.0 * 1.0 * 1.15 * 1.0 = 1.630125.
            return _geometricStressFactor *
                   _weldStressFactor *
                   _eccentricityStressFactor *
                   _angularMismatchFactor *
                   _lateralPanelLoadFactor *
                   _hotSpotBendingStressReductionFactor;
        }
    }

    /// <summary>
    /// The geometric stress concentration factor
    /// </summary>
    public double GeometricStressConcentrationFactor 
    { 
        get => _geometricStressFactor;
        // Setters pass through SetFactor too, so assigning 0 or a negative value later stores 1.0
        // rather than the given value.
        set => _geometricStressFactor = SetFactor(value);
    }

    /// <summary>
    /// The weld stress concentration factor
    /// </summary>
    public double WeldStressConcentrationFactor 
    { 
        get =>  _weldStressFactor;
        set => _weldStressFactor = SetFactor(value);
    }

    /// <summary>
    /// The eccentricity stress concentration factor
    /// </summary>
    public  double EccentricityStressConcentrationFactor 
    { 
        get =>  _eccentricityStressFactor;
        set => _eccentricityStressFactor = SetFactor(value);
    }

    /// <summary>
    /// The angular mismatch factor
    /// </summary>
    public  double AngularMismatchFactor 
    { 
        get =>  _angularMismatchFactor;
        set => _angularMismatchFactor = SetFactor(value);
    }

    /// <summary>
    /// The lateral panel load factor
    /// </summary>
    public  double LateralPanelLoadFactor { 
        get =>  _lateralPanelLoadFactor;
        set => _lateralPanelLoadFactor = SetFactor(value);
    }

    /// <summary>
    /// The hot spot bending stress reduction factor
    /// </summary>
    public  double HotSpotBendingStressReductionFactor { 
        get =>  _hotSpotBendingStressReductionFactor;
        set => _hotSpotBendingStressReductionFactor = SetFactor(value);
    }

    /// <summary>
    /// Sets the factor if greater than 0.0, otherwise returns 1.0
    /// </summary>
    private static double SetFactor(double factor)
    {
        // If the factors are defined to be less than or equal to 0, the stress concentration factor is unchanged
        return factor > 0.0 ? factor : 1.0;
    }
}
