using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Implements a fatigue run data factory.
/// </summary>
public static class FatigueRunDataFactory
{
    /// <summary>
    /// Creates a fatigue run data instance.
    /// </summary>
    /// <param name="snCurveInstitution"> the institution responsible for the SN-curve. </param>
    /// <param name="snCurveName"> the SN-curve name. </param>
    /// <param name="sesamCoreContext"> A reentrant SESAM core context owned by the host. </param>
    /// <returns> an instance of a fatigue data. </returns>
    public static MELVENIX.Sesam.SifApi.CapacityModel.IFatigueRunData Create(
        string snCurveInstitution,
        string snCurveName,
        SesamCoreContext sesamCoreContext)
    {
        // The SN-curve is only named here; its specification is looked up from a library later,
        // when thickness correction is added or damage is computed.
        return new FatigueRunData(snCurveInstitution, snCurveName, sesamCoreContext);
    }
}
