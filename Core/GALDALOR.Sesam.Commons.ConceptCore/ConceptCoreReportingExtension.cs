/*
 * Exports, through MEF, an extension that passes its two imported scripting services to the
 * concept extension base and adds nothing of its own.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using System.ComponentModel.Composition;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    [Export(typeof(IExtension))]
    public class ConceptCoreReportingExtension : ConceptExtension
    {
        /// <summary>
        /// The base receives the services in the opposite order to these parameters.
        /// </summary>
        [ImportingConstructor]
        public ConceptCoreReportingExtension([Import] IScriptBuilder scriptBuilder, [Import] IScriptingService scriptingService)

            : base(scriptingService, scriptBuilder)
        {

        }


    }
}
