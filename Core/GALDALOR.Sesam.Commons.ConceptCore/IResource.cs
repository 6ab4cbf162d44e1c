using System.IO;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Interface to represent a resource that has to be opened.
    /// </summary>
    public interface IResource
    {
        /// <summary>
        /// Opens a stream to the workspace resource.    
        /// </summary>
        Stream OpenRead(IWorkspace workspace);
    }
}
