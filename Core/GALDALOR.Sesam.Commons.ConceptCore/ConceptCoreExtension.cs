/*
 * MEF-exported extension that registers WorkspaceHistoryItem, built with its parameterless
 * constructor, with the script builder and the scripting service.
 */
using System.ComponentModel.Composition;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore {
    /// <summary>
    /// ConceptCoreExtension
    /// </summary>
    [Export(typeof(IExtension))]
    public class ConceptCoreExtension : ConceptExtension {
        static bool isInitialized;

        [ImportingConstructor]
        public ConceptCoreExtension([Import] IScriptBuilder scriptBuilder, [Import] IScriptingService scriptingService)
            : base(scriptingService, scriptBuilder) {
            // The static flag limits registration to once per process; later instances only run
            // the base constructor.
            if (isInitialized) {
                return;
            }

            isInitialized = true;

            this.RegisterType<WorkspaceHistoryItem>(x => new WorkspaceHistoryItem());
        }
    }
}
