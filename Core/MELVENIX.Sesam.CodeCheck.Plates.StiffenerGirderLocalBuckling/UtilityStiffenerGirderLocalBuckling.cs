using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerGirderLocalBuckling;

/// <summary>
/// Utility methods to get limits for local buckling of a stiffener/girder.
/// </summary>
public class UtilityStiffenerGirderLocalBuckling
{
    /// <summary>
    /// Get limit flange for local buckling of MarineStiffenerBeam type Stiffener and Girder.
    /// </summary>
    public static double LocalBucklingStiffenerGirderFlangeLimitValue(double tf, double epsilon, SectionType fabricationOption)
    {
        // The limit scales with tf times epsilon. With tf = 10 and epsilon = 1, it is 150 for
        // rolled sections and 140 for all others.
        double capLimit = tf * epsilon;

        if (fabricationOption == SectionType.Rolled)
        {
            return capLimit * 15;
        }
        else
        {            
            return capLimit * 14;
        }
    }

    /// <summary>
    /// Get limit web height for local buckling of MarineStiffenerBeam type Stiffener and Girder.
    /// </summary>
    public static double LocalBucklingStiffenerGirderWebLimitValue( double tw, double epsilon)
    {
        // With tw = 10 and epsilon = 1, the limit web height is 420.
        return 42 * tw * epsilon;
    }
}
