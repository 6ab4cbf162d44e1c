/*
 * Subclasses the Sestra element completion base with the given post-processing pipeline and
 * records the properties of each initialized element by internal id.
 */
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using System.Collections.Concurrent;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.AnalysisModel;

namespace MELVENIX.Sesam.Core.Workflow.Sestra
{
    public class ModelCompletion(IPostProcessingPipeline postProcessingPipeline) : SestraElementCompletionBase(postProcessingPipeline)
    {
        /// <summary>
        /// Concurrent, so initialization callbacks can write here from several threads.
        /// </summary>
        private readonly ConcurrentDictionary<int, SestraElementProperties> elementPropertiesOnInternalElementId = new();

        protected override void OnElementInitialized(int internalElementId, SesamFiniteElementType elementType, SestraElementProperties elementProperties, ISesamCoreElement element, ISesamCoreMaterial material)
        {
            // A repeated id overwrites the earlier properties.
            elementPropertiesOnInternalElementId[internalElementId] = elementProperties;
        }
    }
}
