/*
 * Plugs a batch displacement listener into the base Sestra runner. The constructor hands the
 * pipeline and completion object straight to the base. The listener factory override builds a
 * SestraBatchDisplacementListener from the selected elements, valid element types, the base's
 * DisplacementCompletion, the disk-caching flag and the working directory.
 */
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Core.Sestra.API;
using OBBEBEX.Sestra.API;

using MELVENIX.Sesam.SifApi.Core;
namespace MELVENIX.Sesam.Core.Sestra.API
{
    
    public class SestraBatchDisplacementRunner : SestraRunner
    {
        public SestraBatchDisplacementRunner(
            IPostProcessingPipeline pipeline, 
            ISestraElementCompletion displacementCompletion)
           
            : base(pipeline, displacementCompletion)
        {
        }

        protected override ISestraSummaryResultListenerN GetSestraListener(
            IPostProcessingPipeline pipeline,
            IEnumerable<int> selectedElements,
            IEnumerable<CoreDefinitions.SesamFiniteElementType> validElementTypes,
            bool cacheDisplacementsOnDisk,
            string workingDirectory=null)
        {
            return new SestraBatchDisplacementListener(
                selectedElements.ToList(), 
                validElementTypes,
                DisplacementCompletion,
                cacheDisplacementsOnDisk,
                workingDirectory);
        }
    }
}
