/*
 * Registers an extension through a MEF export. Its importing constructor receives the
 * localization, dialog, workspace, message box and application services and stores them. Its
 * extension-management step opens the extension manager dialog. Only when that dialog is accepted
 * and the user then answers Yes to a localized reopen warning does it save the workspace and
 * restart. LocalizationKeys supplies the keys that GetLocalizedString resolves to text.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using System.ComponentModel.Composition;

// The licence keys the work of the workbench asks for (the workflows' ExecutionRequiresLicence keys); the start leases them.
[assembly: RequiredLicences(false, "HydroD", "WIND")]

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    [Export(typeof(IExtension))]
    public class Extension : IExtension, ILocalizable
    {
        #region Public members.

        /// <summary>
        /// MEF builds the extension through this constructor and resolves each [Import] parameter
        /// from the container.
        /// </summary>
        [ImportingConstructor]
        public Extension([Import] ILocalizationService localizationService,
                         [Import] IDialogService dialogService,
                         [Import] IWorkspaceService workspaceService,
                         [Import] IMessageBoxService messageBoxService,
                         [Import] IApplicationService applicationService)
        {
            LocalizationService = localizationService;
            this.dialogService = dialogService;
            this.workspaceService = workspaceService;
            this.messageBoxService = messageBoxService;
            this.applicationService = applicationService;
        }

        public ILocalizationService LocalizationService { get; }

        /// <summary>
        /// Returning null means the extension offers no extension container.
        /// </summary>
        public IExtensionContainer GetExtensionContainer() => null;

        #endregion

        #region Private members.

        private void ManageWorkspaceExtensions(Workspace workspace)
        {
            var result = dialogService.ShowDialog<ExtensionManagerViewModel>();
            // Because the && short-circuits, the warning appears only after an accepted dialog,
            // and SaveAndRestart runs only on Yes.
            if (result.Accepted() && messageBoxService.Show(this.GetLocalizedString(LocalizationKeys.ReopenWarning), this.GetLocalizedString(LocalizationKeys.ReopenWarningTitle), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                workspaceService.SaveAndRestart();
            }
        }

        #endregion

        #region Private fields.

        readonly IDialogService dialogService;
        readonly IWorkspaceService workspaceService;
        readonly IMessageBoxService messageBoxService;
        readonly IApplicationService applicationService;

        #endregion
        /// <summary>
        /// The member names act as the localization keys passed to GetLocalizedString.
        /// </summary>
        public enum LocalizationKeys
        {
            ManageWorkspaceExtensions,
            ReopenWarning,
            ReopenWarningTitle

        }
    }
}
