namespace MELVENIX.Sesam.RecTool.HydSim.Interfaces
{
    /// <summary>
    /// The home of shared helpers of the hydrodynamic simulation interfaces, which RecTool1 imports statically; the
    /// reconstruction calls none of them yet.
    /// </summary>
    public static class HydSimFunctionalityInterfaces
    {
    }
}
