using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Implements a fatigue run data factory adapter.
/// </summary>
public sealed class FatigueRunDataFactoryAdapter : IFatigueRunDataFactory
{
    /// <summary>
    /// Captured once and handed to every run data instance this adapter creates, so they all share
    /// the host's context.
    /// </summary>
    private readonly SesamCoreContext _sesamCoreContext;

    /// <summary>
    /// Initializes a new instance of the <see cref="FatigueRunDataFactoryAdapter"/> class.
    /// </summary>
    /// <param name="sesamCoreContext">A reentrant SESAM core context owned by the host.</param>
    public FatigueRunDataFactoryAdapter(SesamCoreContext sesamCoreContext)
    {
        _sesamCoreContext = sesamCoreContext;
    }

    /// <summary>
    /// Creates a fatigue run data instance.
    /// </summary>
    /// <param name="snCurveInstitution"> the institution responsible for the SN-curve. </param>
    /// <param name="snCurveName"> the SN-curve name. </param>
    /// <returns> an instance of a fatigue data. </returns>
    public MELVENIX.Sesam.SifApi.CapacityModel.IFatigueRunData Create(
        string snCurveInstitution,
        string snCurveName)
    {
        // Delegates to the static factory, so both routes build identical run data.
        return FatigueRunDataFactory.Create(snCurveInstitution, snCurveName, _sesamCoreContext);
    }
}
