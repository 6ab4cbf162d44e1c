namespace MELVENIX.Sesam.RecTool.HydSim.Interfaces
{
    public static class HydSimFunctionalityInterfaces
    {
    }
}
