/*
 * Exposes the report generator as an IExtension through MEF, handing the imported scripting
 * services to ConceptExtension.
 */
using System.ComponentModel.Composition;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.ConceptCore.ReportGenerator
{
    [Export(typeof(IExtension))]
    public class ReportGeneratorExtension : ConceptExtension
    {
        /// <summary>
        /// Static, so it is shared by every instance and set true by the first instance
        /// constructed.
        /// </summary>
        private static bool isInitialized;

        [ImportingConstructor]
        public ReportGeneratorExtension([Import] IScriptingService scriptingService, [Import] IScriptBuilder scriptBuilder)
            : base(scriptingService, scriptBuilder)
        {
            if (isInitialized)
            {
                return;
            }
            isInitialized = true;
        }
    }
}
