/*
 * Collects the file paths and options for the element displacement pipeline, and opens the element
 * model from the FEM file on demand.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class SestraElementDisplacementPipelineInput
    {
        private ElementModel? elementModel;

        public string? ResultsInterfaceFile { get; set; }

        public string? InputFilePath { get; set; }

        public string? FemFilePath { get; set; }

        public string LoadFilePath { get; set; }

        public bool CacheDisplacementsOnDisk { get; set; }

        public string? WorkingDirectory { get; set; }

        public int[]? SelectedElements { get; set; }

        public string? SestraPath {  get; set; }

        public IEnumerable<SesamFiniteElementType> ValidElementTypes { get; set; }

        /// <summary>
        /// Opens the FEM file on the first call and caches the model; later calls return the cached
        /// model even if FemFilePath has since changed. A null or missing path throws
        /// FileNotFoundException, since File.Exists returns false for null.
        /// </summary>
        public ElementModel GetElementModel()
        {
            if (elementModel != null)
            {
                return elementModel;
            }

            if (!File.Exists(FemFilePath))
            {
                throw new FileNotFoundException($"FEM file {FemFilePath} not found.");
            }

            return elementModel = ElementModel.Open(FemFilePath!);
        }
    }
}
