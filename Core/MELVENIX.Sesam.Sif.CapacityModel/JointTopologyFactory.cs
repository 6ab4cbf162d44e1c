using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// JointTopologyFactory with the purpose of providing create methods for JointTopology objects;
/// </summary>
public static class JointTopologyFactory
{
    /// <summary>
    /// Create new JointTopology
    /// </summary>
    public static IJointTopology Create(IFiniteElementModel finiteElementModel)
    {
        // Callers get the interface, so the concrete class can change without touching them.
        return new JointTopology(finiteElementModel);
    }
}
