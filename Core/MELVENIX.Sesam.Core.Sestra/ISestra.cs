using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Sestra
{
    /// <summary>
    /// Interface for Sestra related methods
    /// </summary>
    public interface ISestra
    {
        /// <summary>
        /// Runs Sestra in order to extract element displacements
        /// </summary>
        /// <param name="selectedElements">Elements that must have displacements after the process is completed</param>
        /// <param name="inputFilePath">Path of the SETSTRA input file</param>
        /// <param name="femFilePath">Path of the model file</param>
        /// <param name="loadFilePath">Path of the exported loads</param>
        void RunSestra(IEnumerable<int> selectedElements, IEnumerable<SesamFiniteElementType> validElementTypes, string inputFilePath, string femFilePath, string loadFilePath, bool cacheDisplacementsOnDisk, string sestraPath, string workingDirectory);
    }
}
