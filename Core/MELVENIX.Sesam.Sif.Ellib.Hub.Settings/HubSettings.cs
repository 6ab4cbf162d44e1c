using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Ellib.Hub.Settings
{
    /// <summary>
    /// Settings class used by Ellib.Hub library
    /// </summary>
    public class HubSettings
    {
        /// <summary>
        /// Paths to folders where assemblies containing plug-ins are located
        /// </summary>
        public List<string> AssemblyPluginFolderPaths { get; set;}
    }
}
