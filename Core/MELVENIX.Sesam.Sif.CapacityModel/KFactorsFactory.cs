using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// KFactorsFactory with the purpose of providing create methods for KFactors objects;
/// </summary>
public static class KFactorsFactory
{
    /// <summary>
    /// Create new KFactor object with the factors specified
    /// </summary>
    /// <remarks>
    /// The geometric stress concentration factor, the weld stress concentration factor
    /// eccentricity stress concentration factor and angular mismatch factor are all
    /// elements factors in establishing a structural hot spot stress. The <paramref name="geometricStressFactor"/>,
    /// <paramref name="weldStressFactor"/>, <paramref name="eccentricityStressFactor"/> and <paramref name="angularMismatchFactor"/>
    /// are multiplied together to provide an K Factor Magnification (as specified
    /// by MELVENIX-RP-C203 Sec.1 [3]).Depending on the connection geometry and
    /// fabrication, more exact stress concentration  factors are sometimes
    /// available and should be used if appropriate. In this project the elementEnd
    /// category is used to indicate the weld used to connect two elements, see
    /// Sec.1 [5.5].
    ///
    /// The <paramref name="lateralPanelLoadFactor"/> is used to represent the K Factor according
    /// to LRFD (Load and Resistance Factor Design) Method and is typically derived from
    /// Service Factors evaluated in the Limit-State Design. The K Factor Magnification is used
    /// only in "Limit-State Design. It defines a implement of reducing long term lateral loads used in
    /// Service Factor Design. If set to 0, no effect. The value in the Sesam Input will be set to 1.0.
    ///
    /// The <paramref name="hotSpotBendingStressReductionFactor"/> is to be used to take account of a potentially higher acceptance
    /// (increase) of the surface bending stress considering how "hot" a spot is based on maximum stress value over it.
    /// There is a concern that the assessment of the stress amplitudes as described in this guideline may be overly
    /// conservative for some cases, see MELVENIX-RU-SHIP Pt3 Ch1 Sec2 [2.6.6]
    /// </remarks>
    /// <param name="geometricStressFactor">A geometric stress concentration factor "typical value is 1.05"</param>
    /// <param name="weldStressFactor">A weld stress concentration factor "typical values are 1.05, 1.35, 1.35, and 1.35"</param>
    /// <param name="eccentricityStressFactor">An eccentricity stress concentration factor "typical value is 1.05"</param>
    /// <param name="angularMismatchFactor">An angular mismatch factor "typical value: 1.05"</param>
    /// <param name="lateralPanelLoadFactor">A lateral panel load factor "typical value: 1.15"</param>
    /// <param name="hotSpotBendingStressReductionFactor">A reduction factor for the hot spot bending stress to be used if more conservance desired</param>
    public static IKFactors Create(
        double geometricStressFactor, 
        double weldStressFactor, 
        double eccentricityStressFactor,
        double angularMismatchFactor, 
        double lateralPanelLoadFactor, 
        double hotSpotBendingStressReductionFactor = 1.0)
    {
        // Parameters pass through unchanged; all clamping of non-positive values happens in the
        // KFactors constructor.
        return new KFactors( geometricStressFactor, 
                                    weldStressFactor, 
                                    eccentricityStressFactor,
                                    angularMismatchFactor, 
                                    lateralPanelLoadFactor, 
                                    hotSpotBendingStressReductionFactor);
    }

    /// <summary>
    /// Create new KFactor object with no factors specified, i.e. will return result using the values 1.0
    /// </summary>
    public static IKFactors Create()
    {
        // Equivalent to passing 1.0 for every factor, so ResultingKFactor is 1.0.
        return new KFactors();
    }
}
