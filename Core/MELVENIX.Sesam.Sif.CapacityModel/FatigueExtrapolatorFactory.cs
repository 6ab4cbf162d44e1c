/*
 * Picks the extrapolator from the argument: a list of result point distances gives
 * FatigueExtrapolatorResultPoints, and extrapolate data gives FatigueExtrapolator.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public static class FatigueExtrapolatorFactory
{
    public static IFatigueExtrapolator Create(List<double> resultPoints)
    {
        return new FatigueExtrapolatorResultPoints(resultPoints);
    }

    public static IFatigueExtrapolator Create(IFatigueExtrapolateData fatigueExtrapolateData)
    {
        return new FatigueExtrapolator(fatigueExtrapolateData);
    }
}
