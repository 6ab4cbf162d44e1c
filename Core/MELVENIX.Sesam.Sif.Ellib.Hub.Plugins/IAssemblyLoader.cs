namespace MELVENIX.Sesam.Sif.Ellib.Hub.Plugins
{
    /// <summary>
    /// Interface for implementors of plug-in loaders. Implementors of
    /// this interface should be registered in the hub dependency injection boot-strapper.
    /// As assemblies containing plug-in(s) are allowed to contain multiple plug-ins,
    /// there may be registered multiple implementations of this interface.
    /// </summary>
    public interface IAssemblyLoader
    {
    }
}
