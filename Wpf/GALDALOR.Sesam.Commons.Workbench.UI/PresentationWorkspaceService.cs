/*
 * Drives the workspace lifecycle from the UI: it shows file pickers and prompts, then passes the
 * chosen paths to the workspace service to open, create, archive, save as template or command
 * file, or run a script. Open, Create, CloseWithPrompt and the application-exit message all go
 * through TryClose, which checks three things in a fixed order before it clears tasks and closes:
 * running mandatory external processes, running activities, and unsaved changes. Importing is
 * handed to a list of registered handlers, and the first one that reports it can import does the
 * work. The two file-dialog services are single shared instances, and the methods set extension
 * and filter on them before each ShowDialog call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using GALDALOR.Sesam.Commons.PresentationCore.Actipro;
using OBBEBEX.Sigma.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Implements a basic presentation workspace service.
    /// </summary>
    public class PresentationWorkspaceService : IPresentationWorkspaceService, ILocalizable
    {
        /// <summary>
        /// Collaborators are injected once and never reassigned. saveFileDialog and
        /// openFileDialogService are reused by several methods, so properties one method sets can
        /// still be present when the next one shows the same dialog.
        /// </summary>
        private readonly IApplicationPreferences applicationPreferences;
        private readonly IApplicationConstants applicationConstants;
        private readonly IDialogService dialogService;
        private readonly IMessageBoxService messageBoxService;
        private readonly IOpenFileDialogService openFileDialogService;
        private readonly ISaveFileDialogService saveFileDialog;
        private readonly IWorkspaceService workspaceService;
        private readonly ITaskExecutionService taskExecutionService;
        private readonly IProcessService processService;

        /// <summary>
        /// Initializes a new instance of the <see cref="PresentationWorkspaceService"/> class.
        /// </summary>
        /// <param name="localizationService">The localization service.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="applicationPreferences">The application preferences.</param>
        /// <param name="applicationConstants">The application constants.</param>
        /// <param name="workspaceService">The workspace service.</param>
        /// <param name="taskExecutionService">The task execution service.</param>
        /// <param name="saveFileDialog">The save file dialog service.</param>
        /// <param name="openFileDialogService">The open file dialog service..</param>
        /// <param name="messageBoxService">The message box service.</param>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="processService">The process service.</param>
        public PresentationWorkspaceService(
            ILocalizationService localizationService,
            IEventAggregator eventAggregator,
            IApplicationPreferences applicationPreferences,
            IApplicationConstants applicationConstants,
            IWorkspaceService workspaceService,
            ITaskExecutionService taskExecutionService,
            ISaveFileDialogService saveFileDialog,
            IOpenFileDialogService openFileDialogService,
            IMessageBoxService messageBoxService,
            IDialogService dialogService,
            IProcessService processService)
        {
            LocalizationService = localizationService;
            this.applicationPreferences = applicationPreferences;
            this.applicationConstants = applicationConstants;
            this.workspaceService = workspaceService;
            this.taskExecutionService = taskExecutionService;
            this.saveFileDialog = saveFileDialog;
            this.openFileDialogService = openFileDialogService;
            this.messageBoxService = messageBoxService;
            this.dialogService = dialogService;
            this.processService = processService;

            // Application exit is tied to TryClose here. If the user cancels any close prompt, or
            // closing is blocked, the exit is cancelled. This class never removes the
            // subscription.
            eventAggregator.Subscribe<ApplicationExitingMessage>(HandleApplicationExitRequest);

            // The list starts empty. Handlers get in through RegisterCustomImportHandler or by
            // direct access to the public list, and list order decides which handler Import picks.
            ImportHandlers = new List<ImportHandler>();
        }

        /// <summary>
        /// The getter exposes a mutable List, so callers can also add, remove or reorder handlers
        /// directly.
        /// </summary>
        public List<ImportHandler> ImportHandlers { get; private set; }

        /// <summary>
        /// Gets the localization service.
        /// </summary>
        /// <value>The localization service.</value>
        public ILocalizationService LocalizationService { get; }
        
        /// <summary>
        /// Archives the current workspace.
        /// </summary>
        public virtual void ArchiveWorkspace()
        {
            saveFileDialog.DefaultExtension = ".zip";
            saveFileDialog.Filter = this.GetLocalizedString(LocalizationKeys.ArchiveFileFilter);

            // The comparison with true treats both a cancelled dialog (false) and a dialog with no
            // result (null) as "do nothing".
            if (saveFileDialog.ShowDialog() == true)
            {
                workspaceService.Archive(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Gets a value indicating whether it is possible to import anything (checks all ImportHandlers for this).
        /// </summary>
        /// <returns>True if it is possible to import something</returns>
        public virtual bool CanImport()
        {
            // Returns false when no handler is registered. Any stops at the first handler whose
            // CanImport returns true.
            return ImportHandlers.Any(h => h.CanImport());
        }

        /// <summary>
        /// Runs the registered import handler that can handle the import.
        /// </summary>
        public virtual void Import()
        {
            // The earliest registered handler that can import wins. If none can, handler is null,
            // the null-conditional call is skipped, and nothing happens.
            var handler = ImportHandlers.FirstOrDefault(h => h.CanImport());
            handler?.Import();
        }

        public void RegisterCustomImportHandler(ImportHandler handler)
        {
            // Duplicates are not checked. Registering a handler twice adds it twice, which only
            // affects ordering.
            ImportHandlers.Add(handler);
        }

        /// <summary>
        /// Closes the current workspace with a prompt in case the workspace has been modified.
        /// </summary>
        /// <returns>True if the workspace was closed, otherwise false.</returns>
        public virtual bool CloseWithPrompt()
        {
            // All prompting happens inside TryClose. With no workspace open, this returns true
            // straight away.
            return TryClose();
        }

        /// <summary>
        /// Creates a new workspace.
        /// </summary>
        public virtual void Create()
        {
            // ShowDialog may return null, so the dialog is checked for null together with Accepted
            // before any of its values are read.
            var dialog = dialogService.ShowDialog<NewWorkspaceViewModel>();

            if (dialog != null && dialog.Accepted())
            {
                var template = dialog.TemplateFileToUse;
                var inputUnitFile = dialog.SelectedInputUnitDefinitionFile?.FilePath;
                var location = dialog.Location;
                var name = dialog.WorkspaceName;

                // An empty or null location ends creation silently, before any prompt and before
                // the current workspace is touched.
                if (string.IsNullOrEmpty(location))
                {
                    return;
                }

                // A workspace file already exists at the target. Yes opens that existing
                // workspace, No creates a new one at the same location, and Cancel or any other
                // result does nothing. Both Yes and No close the current workspace first and stop
                // if closing is refused.
                if (File.Exists(dialog.WorkspaceFile))
                {
                    var result = messageBoxService.Show(
                        this.GetLocalizedString(LocalizationKeys.WorkspaceExistedMessage),
                        this.GetLocalizedString(LocalizationKeys.WorkspaceExistedTitle),
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Question);

                    switch (result)
                    {
                        case DialogResult.Yes:
                            if (TryClose())
                            {
                                // Open(string) calls TryClose again before opening, after the
                                // close above has already succeeded.
                                Open(dialog.WorkspaceFile);
                            }

                            break;
                        case DialogResult.No:
                            if (TryClose())
                            {
                                // name is passed both as the workspace folder name and as the
                                // workspace name. For example, a name of Beam gives a folder
                                // called Beam and a workspace called Beam. No language argument is
                                // passed, so JavaScript is used.
                                CreateWorkspaceAndExecuteCommandFile(location, name, name, template, dialog.ScriptFile, inputUnitFile);
                            }

                            break;
                    }
                }
                else
                {
                    // No file exists at the target, so the current workspace is closed and a new
                    // one is created, again only if closing succeeds.
                    if (TryClose())
                    {
                        CreateWorkspaceAndExecuteCommandFile(location, name, name, template, dialog.ScriptFile, inputUnitFile);
                    }
                }
            }
        }

        /// <summary>
        /// Opens a new workspace.
        /// </summary>
        public virtual void Open()
        {
            // The filter text is formatted with the workspace extension, and the picker starts in
            // the preferred default workspace folder.
            openFileDialogService.DefaultExtension = applicationConstants.WorkspaceExtension;
            openFileDialogService.Filter =
                this.FormatLocalizedString(
                    LocalizationKeys.WorkspaceFileFilter,
                    applicationConstants.WorkspaceExtension);
            openFileDialogService.InitialDirectory = applicationPreferences.DefaultWorkspaceFolder;

            if (openFileDialogService.ShowDialog() == true)
            {
                Open(openFileDialogService.FileName);
            }
        }

        /// <summary>
        /// Opens the specified workspace.
        /// </summary>
        /// <param name="workspace">The path to the workspace to open.</param>
        public virtual void Open(string workspace)
        {
            // The wait cursor covers both the close prompts and the open call. The using block
            // disposes it even if Open throws.
            using (new WaitCursorScope())
            {
                // If the user cancels or closing is blocked, the requested workspace is not opened
                // and the current one stays.
                if (TryClose())
                {
                    workspaceService.Open(workspace);
                }
            }
        }

        /// <summary>
        /// Executes the command file.
        /// </summary>
        public virtual void ExecuteCommandFile()
        {
            // A workspace must be open, because GetCurrentWorkspace is dereferenced here and
            // below. The default extension stays .js for both languages, and only the filter text
            // depends on ScriptingLanguage.
            openFileDialogService.DefaultExtension = ".js";
            var isPythonWorkspace = workspaceService.GetCurrentWorkspace().ScriptingLanguage == ScriptingLanguage.Python;
            // Unlike the other lookups here, this one passes GetType(), which for a subclass is
            // the derived type rather than PresentationWorkspaceService.
            openFileDialogService.Filter = LocalizationService.GetString(
                isPythonWorkspace ? LocalizationKeys.CommandFileFilterPython : LocalizationKeys.CommandFileFilter,
                GetType());
            // The picker starts in the directory that holds the current workspace file.
            openFileDialogService.InitialDirectory =
                Path.GetDirectoryName(workspaceService.GetCurrentWorkspace().GetFileName());

            if (openFileDialogService.ShowDialog() != true)
            {
                return;
            }

            try
            {
                // Exceptions from the script run are split in two. Fatal ones, as judged by
                // IsFatal, are rethrown with their original stack. All others are shown to the
                // user only as their message text.
                using (new WaitCursorScope())
                {
                    workspaceService.ExecuteCommandFile(openFileDialogService.FileName, true);
                }
            }
            catch (Exception e)
            {
                if (e.IsFatal())
                {
                    throw;
                }

                messageBoxService.Show(e.Message);
            }
        }

        /// <summary>
        /// Saves the concept.
        /// </summary>
        /// <param name="currentConcept">The current concept.</param>
        /// <exception cref="System.ArgumentNullException">currentConcept</exception>
        /// <exception cref="System.ArgumentException">currentConcept is not a Concept.</exception>
        public virtual void SaveAsCommandFile(IConcept currentConcept)
        {
            // Both checks run before any dialog state is changed.
            if (currentConcept == null)
            {
                throw new ArgumentNullException("currentConcept");
            }

            // The concept must also be an IFileObject, because its physical path becomes the
            // folder the save dialog starts in.
            var currentFileBaseConcept = currentConcept as IFileObject;
            if (currentFileBaseConcept == null)
            {
                throw new ArgumentException("currentConcept is not a Concept.");
            }
            saveFileDialog.DefaultExtension = ".js";
            var isPythonWorkspace = workspaceService.GetCurrentWorkspace().ScriptingLanguage == ScriptingLanguage.Python;
            saveFileDialog.Filter = this.GetLocalizedString(
                isPythonWorkspace ? LocalizationKeys.CommandFileFilterPython : LocalizationKeys.CommandFileFilter);
            // The concept's name is suggested as the file name, and the dialog's default extension
            // applies to it.
            saveFileDialog.FileName = currentConcept.Name;
            saveFileDialog.InitialDirectory = currentFileBaseConcept.GetPhysicalPath();

            if (saveFileDialog.ShowDialog() == true)
            {
                workspaceService.SaveAsCommandFile(currentConcept, saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Saves the workspace as a template.
        /// </summary>
        public virtual void SaveAsTemplate()
        {
            // Resets FileName, which SaveAsCommandFile sets to a concept name on this same dialog
            // instance.
            saveFileDialog.FileName = string.Empty;
            saveFileDialog.DefaultExtension = applicationConstants.TemplateExtension;
            saveFileDialog.Filter =
                this.FormatLocalizedString(
                    LocalizationKeys.TemplateFileFilter,
                    applicationConstants.TemplateExtension);
            saveFileDialog.InitialDirectory = applicationPreferences.DefaultTemplateFolder;

            if (saveFileDialog.ShowDialog() == true)
            {
                workspaceService.SaveTemplate(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Creates the workspace and executes the command file.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="workspaceFolderName">Name of the workspace folder.</param>
        /// <param name="name">The name.</param>
        /// <param name="template">The template.</param>
        /// <param name="commandFilePath">The command file path.</param>
        /// <param name="inputUnitFile">The input unit file</param>
        /// <param name="scriptingLanguage">The scripting language to use</param>
        protected virtual void CreateWorkspaceAndExecuteCommandFile(
            string folder,
            string workspaceFolderName,
            string name,
            string template,
            string commandFilePath,
            string inputUnitFile,
            ScriptingLanguage scriptingLanguage = ScriptingLanguage.JavaScript)
        {
            // Save runs directly after Create inside the same try block, so a failure in either
            // step is handled by the same catch clauses.
            using (new WaitCursorScope())
            {
                try
                {
                    workspaceService.Create(
                        applicationConstants.WorkspaceType,
                        folder,
                        workspaceFolderName,
                        name,
                        template,
                        inputUnitFile,
                        applicationConstants.WorkspaceExtension,
                        commandFilePath,
                        scriptingLanguage);

                    workspaceService.Save();
                }
                catch (PathTooLongException pathException)
                {
                    Console.WriteLine("Path too long exception, create workspace failed: " + pathException.Message);
                }
                catch (Exception e)
                {
                    // The messages from e.Flatten() are joined one per line into an error box
                    // titled with the application name.
                    messageBoxService.Show(
                        string.Join(System.Environment.NewLine, e.Flatten().Select(x => x.Message)),
                        ApplicationUtilities.GetApplicationName(),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Tries to close the current workspace.
        /// </summary>
        /// <returns>True if the workspace can be closed, otherwise false.</returns>
        protected virtual bool TryClose()
        {
            // With no workspace open there is nothing to close, so callers go ahead.
            if (workspaceService.GetCurrentWorkspace() == null)
            {
                return true;
            }

            // The checks run in a fixed order: external processes, then running activities, then
            // unsaved changes, and any refusal returns before Close. Because || short-circuits,
            // the modified-workspace prompt only appears after an abort of running activities has
            // been accepted, so cancelling that prompt leaves the abort already started.
            if (!CanCloseWithMandatoryProcesses())
            {
                return false;
            }

            if (!TryCloseActivities() || !CanCloseWithModifiedWorkspace())
            {
                return false;
            }

            // Only the concrete TaskExecutionService is cleared. Other ITaskExecutionService
            // implementations are left untouched.
            if (taskExecutionService is TaskExecutionService service)
            {
                service.Clear();
            }

            // Close runs only after every check has passed.
            workspaceService.Close();

            return true;
        }

        protected virtual bool CanCloseWithMandatoryProcesses()
        {
            // Any returned name blocks closing outright. The user gets just an OK error box and no
            // way to override it. For example, the names A and B appear in the message as "A, B".
            var executableNames = processService.GetRunningExecutableNames(true).ToList();

            if (executableNames.Count > 0)
            {
                var commaSeparatedExecutableList = string.Join(", ", executableNames);
                var applicationName = ApplicationUtilities.GetApplicationName();
                var message = this.FormatLocalizedString(
                    LocalizationKeys.CloseRequiredApplications,
                    commaSeparatedExecutableList,
                    applicationName);

                // The handle may be null, and it is passed to the message box service as is.
                var mainWindowHandle = GetMainWindowHandle();
                messageBoxService.Show(
                    message,
                    applicationName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    mainWindowHandle);

                return false;
            }

            return true;
        }

        protected virtual bool CanCloseWithModifiedWorkspace()
        {
            // An unmodified workspace closes without a prompt.
            if (!workspaceService.IsModified())
            {
                return true;
            }

            var message = this.FormatLocalizedString(
                LocalizationKeys.WorkspaceModifiedMessage,
                workspaceService.GetCurrentWorkspace().Name);

            var title = this.GetLocalizedString(
                LocalizationKeys.WorkspaceModifiedTitle);

            var mainWindowHandle = GetMainWindowHandle();
            
            // Cancel refuses the close. Yes saves and then allows it. No, or any other result,
            // allows the close without saving.
            switch (messageBoxService.Show(message, title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, mainWindowHandle))
            {
                case DialogResult.Cancel:
                    return false;

                case DialogResult.Yes:
                    workspaceService.Save();
                    break;
            }

            return true;
        }

        protected virtual bool TryCloseActivities()
        {
            // Counts activities that report they are not stopped. If the user answers Yes, the
            // abort is started and closing continues straight away, because nothing here waits for
            // the activities to stop.
            if (taskExecutionService.GetActivities().Count(a => !a.IsStopped()) > 0)
            {
                var mainWindowHandle = GetMainWindowHandle();
                var message = this.FormatLocalizedString(
                    LocalizationKeys.RunningActivitiesMessage,
                    workspaceService.GetCurrentWorkspace().Name);

                var title = this.GetLocalizedString(
                    LocalizationKeys.RunningActivitiesTitle);

                if (messageBoxService.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, mainWindowHandle) == DialogResult.No)
                {
                    return false;
                }

                taskExecutionService.AbortRunningActivitiesAsync();
            }

            return true;
        }

        private static WindowHandle GetMainWindowHandle()
        {
            // Application.Current is null outside a running WPF application, and MainWindow may be
            // unset. Either case gives a null handle.
            var mainWindow = System.Windows.Application.Current?.MainWindow;

            return mainWindow != null ? new WindowHandle(mainWindow) : null;
        }

        private void HandleApplicationExitRequest(ApplicationExitingMessage msg)
        {
            // Cancel is set only when closing fails. A successful close leaves the message as it
            // was, so exit goes ahead.
            if (!TryClose())
            {
                msg.Cancel = true;
            }
        }

        /// <summary>
        /// Each member is a key passed to the localization lookups in this class.
        /// </summary>
        private enum LocalizationKeys
        {
            CommandFileFilter,
            CommandFileFilterPython,
            TemplateFileFilter,
            WorkspaceFileFilter,
            WorkspaceModifiedMessage,
            WorkspaceModifiedTitle,
            WorkspaceExistedMessage,
            WorkspaceExistedTitle,
            ArchiveFileFilter,
            RunningActivitiesMessage,
            RunningActivitiesTitle,
            CloseRequiredApplications,
        }
    }
}
