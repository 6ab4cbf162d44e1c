using System.Collections.Generic;
using StructureWithResults;

namespace MELVENIX.Sesam.Wind.Bladed.Reader
{
    public class BladedDataReaderSettings
    {
        /// <summary>
        /// The full file path to the .bpj file
        /// </summary>
        public string BladedProjectFile { get; set; }
        
        /// <summary>
        /// The full file path to the .%XX file
        /// </summary>
        public string BladedLoadFile { get; set; }
        
        /// <summary>
        /// The full file path to the .ef file
        /// </summary>
        public string BladedEfFile { get; set; }
        
        /// <summary>
        /// Whether to grab all the .ef undeformed nodes
        /// </summary>
        public bool ConvertUndeformedForces { get; set; }
        
        /// <summary>
        /// Beam materials for StructureWithResults
        /// </summary>
        public List<StructureWithResultsBeamMaterial> Materials { get; set; }
    }
}
