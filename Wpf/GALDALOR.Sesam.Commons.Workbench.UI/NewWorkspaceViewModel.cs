/*
 * Backs the dialog that collects what a new workspace needs: a name, a parent location, either a
 * template or an imported script, and an input unit definition file. The constructor loads
 * templates and input unit files from their managers, picks selections from saved preferences,
 * then fills Location and a free workspace name. Validation runs through IDataErrorInfo, where
 * Error reports the first failing field and CanSubmit blocks submission while any field fails.
 * Derived paths are recomputed on every read, so setters raise change notifications for the values
 * that depend on them. On an OK close, the items flagged as default are written back to
 * preferences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Acts as both the dialog's state and its validator: WPF bindings query the IDataErrorInfo
    /// indexer per property, and an empty string means the value is acceptable.
    /// </summary>
    public class NewWorkspaceViewModel : DialogViewModel, IDataErrorInfo
    {
        private readonly IFolderDialogService folderDialogService;
        private readonly IApplicationConstants applicationConstants;
        private readonly IOpenFileDialogService openFileDialogService;
        private readonly IPreferencesService preferencesService;
        private readonly ITemplateManager templateManager;
        private readonly IInputUnitManager inputUnitManager;

        /// <summary>
        /// Backing fields for the bound properties; BrowseCommandFile and the SetDefault helpers
        /// read some of them directly rather than through the properties.
        /// </summary>
        private bool importScript;
        private string location;
        private InputUnitFileViewModel selectedInputUnitDefinitionFile;
        private TemplateFileViewModel selectedTemplate;
        private string scriptFile;
        private bool useTemplates;
        private string workspaceName;

        /// <summary>
        /// Matches any single character from the set \ / : * ? " &lt; &gt; |, so a name such as
        /// "a:b" fails CheckIfFileNameIsValid while "ab" passes.
        /// </summary>
        private static readonly Regex InvalidFileNameExpression = new Regex(@"[\\/:*?""<>|]");

        // ReSharper disable UnusedMember.Local
        private enum LocalizationKeys
        {
            /// <summary>
            /// Each member is passed to GetLocalizedString as the lookup key for a user-facing
            /// message or filter.
            /// </summary>
            InvalidLocation,
            CommandFileFilter,
            InvalidScriptFile,
            InvalidWorkspaceName,
            AccessToPathDenied
        }
        // ReSharper restore UnusedMember.Local

        private static string LocalizedTitle => "New workspace";

        public NewWorkspaceViewModel(
            ILocalizationService localizationService,
            IPreferencesService preferencesService,
            IOpenFileDialogService openFileDialogService,
            IFolderDialogService folderDialogService,
            IPresentationPreferences presentationPreferences,
            IApplicationConstants applicationConstants,
            IApplicationPreferences applicationPreferences,
            IWorkspaceService workspaceService,
            ITemplateManager templateManager,
            IInputUnitManager inputUnitManager)
            : base(localizationService, presentationPreferences, true, true)
        {
            this.preferencesService = preferencesService;
            this.openFileDialogService = openFileDialogService;
            this.folderDialogService = folderDialogService;
            this.applicationConstants = applicationConstants;
            this.templateManager = templateManager;
            this.inputUnitManager = inputUnitManager;

            // The title is resolved through an expression naming LocalizedTitle, not through a
            // LocalizationKeys member.
            Title = this.GetLocalizedString(() => LocalizedTitle);

            ImportScript = false;
            UseTemplates = true;

            // The starting size doubles as the minimum, so content-driven sizing can grow the
            // window but never shrink it below 560 by 280.
            Width = 560;
            Height = 280;
            MinWidth = Width;
            MinHeight = Height;
            SizeToContent = System.Windows.SizeToContent.WidthAndHeight;

            // Commands and lists are built before Location is assigned, because setting Location
            // raises notifications that bindings may answer by reading these members.
            InitializeCommands();
            InitializeTemplates();
            InitializeInputUnits();

            Location = applicationPreferences.DefaultWorkspaceFolder;
            // Location must already be set here, because the free-name lookup is made inside that
            // folder; a null result becomes an empty name, which then fails WorkspaceName
            // validation.
            WorkspaceName = workspaceService.GetNextFreeNewWorkspaceName(Location) ?? string.Empty;
        }

        public IList<InputUnitFileViewModel> InputUnitDefinitionFiles { get; } = new List<InputUnitFileViewModel>();

        public IList<TemplateFileViewModel> Templates { get; } = new List<TemplateFileViewModel>();

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                switch (propertyName)
                {
                    case nameof(WorkspaceName):
                        if (!CheckIfFileNameIsValid(WorkspaceName))
                        {
                            return this.GetLocalizedString(LocalizationKeys.InvalidWorkspaceName);
                        }

                        break;

                    case nameof(Location):
                        // A location fails if it cannot be resolved to a full path or does not
                        // exist; only an existing folder goes on to the access check.
                        if (!CheckIfPathIsValid(Location) || !Directory.Exists(Location))
                        {
                            return this.GetLocalizedString(LocalizationKeys.InvalidLocation);
                        }
                        else if (!HasFullControlAccess(Location))
                        {
                            return this.GetLocalizedString(LocalizationKeys.AccessToPathDenied);
                        }

                        break;

                    case nameof(ScriptFile):
                        // The script path is only checked while ImportScript is on, so a stale or
                        // empty path is ignored in template mode.
                        if (importScript && !File.Exists(ScriptFile))
                        {
                            return this.GetLocalizedString(LocalizationKeys.InvalidScriptFile);
                        }

                        break;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Evaluates the fields in a fixed order and returns the first message found, so a bad name
        /// hides a bad location until the name is fixed.
        /// </summary>
        public string Error => new[]
        {
            nameof(WorkspaceName),
            nameof(Location),
            nameof(ScriptFile)
        }
            .Select(p => ((IDataErrorInfo)this)[p])
            .FirstOrDefault(e => !string.IsNullOrEmpty(e)) ?? string.Empty;

        public bool ImportScript
        {
            get => importScript;
            set
            {
                if (SetValue(ref importScript, value))
                {
                    // Turning import on without an existing script opens the file dialog at once.
                    // If the user cancels, the nested assignment switches import back off, and
                    // that inner pass sets UseTemplates to true. The outer pass then reads the
                    // updated field and sets the same value.
                    if (importScript && !File.Exists(ScriptFile) && !BrowseCommandFile())
                    {
                        ImportScript = false;
                    }

                    UseTemplates = !importScript;

                    // ScriptFile's validation depends on importScript, so it is re-announced for
                    // bindings to re-query its error.
                    RaisePropertyChanged(nameof(ScriptFile));
                }
            }
        }

        public ICommand JavaScriptFileBrowse { get; private set; }

        public string Location
        {
            get => location;
            set
            {
                if (SetValue(ref location, value))
                {
                    // Both dependants are re-announced so bindings refresh WorkspaceFile, which is
                    // derived from Location through WorkspaceFolder.
                    RaisePropertyChanged(nameof(WorkspaceName));
                    RaisePropertyChanged(nameof(WorkspaceFile));
                }
            }
        }

        public ICommand LocationBrowse { get; private set; }

        public string ScriptFile
        {
            get => scriptFile;
            set => SetValue(ref scriptFile, value);
        }

        public InputUnitFileViewModel SelectedInputUnitDefinitionFile
        {
            get => selectedInputUnitDefinitionFile;
            set => SetValue(ref selectedInputUnitDefinitionFile, value);
        }

        public TemplateFileViewModel SelectedTemplate
        {
            get => selectedTemplate;
            set => SetValue(ref selectedTemplate, value);
        }

        /// <summary>
        /// When importing a script, the template manager's empty template is used regardless of the
        /// selection. Otherwise the selected template's path is used, or an empty string if nothing
        /// is selected.
        /// </summary>
        public string TemplateFileToUse => ImportScript
            ? templateManager.GetEmptyTemplate()
            : SelectedTemplate?.FilePath ?? string.Empty;

        public bool SetDatabaseUnits { get; set; }

        public ICommand SetDefaultInputUnit { get; private set; }

        public ICommand SetDefaultTemplate { get; private set; }

        public bool UseTemplates
        {
            get => useTemplates;
            set => SetValue(ref useTemplates, value);
        }

        /// <summary>
        /// The file sits inside a folder named after the workspace. For example, Location "C:\Work"
        /// and name " Ship " give the folder "C:\Work\Ship" and the file "C:\Work\Ship\Ship" plus
        /// WorkspaceExtension. The result is empty whenever WorkspaceFolder is empty.
        /// </summary>
        public string WorkspaceFile => CheckIfPathIsValid(WorkspaceFolder) && !string.IsNullOrEmpty(WorkspaceFolder)
            ? Path.GetFullPath(Path.Combine(WorkspaceFolder.Trim(), WorkspaceName.Trim() + applicationConstants.WorkspaceExtension))
            : string.Empty;

        public string WorkspaceName
        {
            get => workspaceName;
            set
            {
                if (SetValue(ref workspaceName, value))
                {
                    RaisePropertyChanged(nameof(WorkspaceFile));
                }
            }
        }

        /// <summary>
        /// Empty when either the location cannot be resolved or the name contains a forbidden
        /// character. Both parts are trimmed before being combined.
        /// </summary>
        private string WorkspaceFolder => !CheckIfPathIsValid(Location) || !CheckIfFileNameIsValid(WorkspaceName)
            ? string.Empty
            : Path.GetFullPath(Path.Combine(Location.Trim(), WorkspaceName.Trim()));

        public override void Close()
        {
            // Preferences are only written for an OK result. If no item is flagged, null is stored
            // for that key.
            if (DialogResult == ApplicationCore.DialogResult.OK)
            {
                var defaultTemplateItem = Templates.FirstOrDefault(t => t.IsDefault);
                preferencesService.Set(PreferenceKeys.DefaultTemplate, defaultTemplateItem?.FilePath);

                var defaultInputUnit = InputUnitDefinitionFiles.FirstOrDefault(i => i.IsDefault);
                preferencesService.Set(PreferenceKeys.DefaultInputUnit, defaultInputUnit?.FilePath);
                preferencesService.Save();
            }

            base.Close();
        }

        public override void OnClosed()
        {
            base.OnClosed();

            // Each command property is replaced with whatever DisposeCommand returns, after the
            // base close handling has run.
            LocationBrowse = DisposeCommand(LocationBrowse);
            SetDefaultTemplate = DisposeCommand(SetDefaultTemplate);
            SetDefaultInputUnit = DisposeCommand(SetDefaultInputUnit);
            JavaScriptFileBrowse = DisposeCommand(JavaScriptFileBrowse);
        }

        protected override bool CanSubmit()
        {
            // Beyond valid fields, submission needs either at least one template to choose from or
            // script import turned on.
            return string.IsNullOrEmpty(((IDataErrorInfo)this).Error) && (Templates.Count > 0 || ImportScript);
        }

        private bool BrowseCommandFile()
        {
            openFileDialogService.Filter = this.GetLocalizedString(LocalizationKeys.CommandFileFilter);
            // The dialog only starts in the workspace location when that location resolves to a
            // full path; otherwise the dialog keeps its own initial directory.
            if (CheckIfPathIsValid(location))
            {
                openFileDialogService.InitialDirectory = Path.GetFullPath(location);
            }

            var result = openFileDialogService.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmation.
            // ImportScript's setter uses the false result to undo the switch.
            if (result == true)
            {
                ScriptFile = openFileDialogService.FileName;
                return true;
            }

            return false;
        }

        private void BrowseFolder()
        {
            var selectedPath = Location;
            // Pre-selects the current location in the folder dialog unless it is blank; a
            // confirmed choice goes through the Location setter and its notifications.
            if (!string.IsNullOrWhiteSpace(selectedPath))
            {
                folderDialogService.SelectedPath = selectedPath;
            }

            var result = folderDialogService.ShowDialog();
            if (result == true)
            {
                Location = folderDialogService.SelectedPath;
            }
        }

        private static bool CheckIfFileNameIsValid(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName) || InvalidFileNameExpression.IsMatch(fileName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A path counts as valid when it is non-empty and Path.GetFullPath resolves it. Malformed
        /// paths that make GetFullPath throw ArgumentException or NotSupportedException yield
        /// false, and other exception types are not caught here. The attribute tells the
        /// nullability analysis that path is non-null whenever true is returned.
        /// </summary>
        private static bool CheckIfPathIsValid([NotNullWhen(true)] string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path))
                {
                    return false;
                }

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Path.GetFullPath(string)' is unsupported on: 'ios', 'maccatalyst', 'tvos'
                return !string.IsNullOrEmpty(Path.GetFullPath(path));
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Path.GetFullPath(string)' is unsupported on: 'ios', 'maccatalyst', 'tvos'
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (NotSupportedException)
            {
                return false;
            }
        }

        private void InitializeCommands()
        {
            LocationBrowse = new DelegateCommand(BrowseFolder);
            SetDefaultTemplate = new DelegateCommand(SetDefaultTemplateItem);
            SetDefaultInputUnit = new DelegateCommand(SetDefaultInputUnitItem);

            // The lambda wraps BrowseCommandFile so the command can discard its bool result.
            JavaScriptFileBrowse = new DelegateCommand(() =>
            {
                BrowseCommandFile();
            });
        }

        private void InitializeInputUnits()
        {
            // The saved preference is compared with string.Equals, so the match is exact and
            // case-sensitive.
            var defaultInputUnit = preferencesService.Get<string>(PreferenceKeys.DefaultInputUnit);
            var inputUnitFiles = inputUnitManager.GetAllInputUnitFiles();
            inputUnitFiles.ForEach(file =>
            {
                var inputUnitFile = new InputUnitFileViewModel(file)
                {
                    IsDefault = string.Equals(file, defaultInputUnit)
                };

                InputUnitDefinitionFiles.Add(inputUnitFile);
            });

            // Selection falls back in three steps: the file matching the saved default, then the
            // one titled "Metric (m, kg)", then the first file. It stays null only when the
            // manager returned no files.
            if (InputUnitDefinitionFiles.Any(x => x.IsDefault))
            {
                SelectedInputUnitDefinitionFile = InputUnitDefinitionFiles.First(x => x.IsDefault);
            }

            SelectedInputUnitDefinitionFile ??= SelectedInputUnitDefinitionFile =
                    InputUnitDefinitionFiles.FirstOrDefault(t => t.Title == "Metric (m, kg)");

            if (SelectedInputUnitDefinitionFile == null && InputUnitDefinitionFiles.Count > 0)
            {
                SelectedInputUnitDefinitionFile = InputUnitDefinitionFiles[0];
            }

            // Re-flags the list so that only the chosen item is the default, even when the
            // preference matched nothing.
            SetDefaultInputUnitItem();
        }

        private void InitializeTemplates()
        {
            var defaultTemplate = preferencesService.Get<string>(PreferenceKeys.DefaultTemplate);
            var templateFiles = templateManager.GetAllTemplates();
            // Null entries and any template whose file name without extension is exactly "Empty"
            // are left out, so the blank template is never offered in the list.
            templateFiles.Where(x => x != null && !Path.GetFileNameWithoutExtension(x).Equals("Empty"))!.ForEach(file =>
            {
                var template = new TemplateFileViewModel(file)
                {
                    IsDefault = file.Equals(defaultTemplate)
                };
                Templates.Add(template);
            });

            // The same three-step fallback as for input units applies, with the title "Default" as
            // the second choice.
            if (Templates.Any(x => x.IsDefault))
            {
                SelectedTemplate = Templates.First(x => x.IsDefault);
            }

            SelectedTemplate ??= SelectedTemplate = Templates.FirstOrDefault(t => t.Title.Equals("Default"));

            if (SelectedTemplate == null && Templates.Count > 0)
            {
                SelectedTemplate = Templates[0];
            }

            SetDefaultTemplateItem();
        }

        private void SetDefaultInputUnitItem()
        {
            // Marks only the currently selected item as default and clears every other item; if
            // nothing is selected, no item stays flagged. Close later persists whichever item
            // carries the flag.
            foreach (var template in InputUnitDefinitionFiles)
            {
                template.IsDefault = template.Equals(selectedInputUnitDefinitionFile);
            }
        }

        private void SetDefaultTemplateItem()
        {
            foreach (var template in Templates)
            {
                // Reads the selectedTemplate field, so the SetDefaultTemplate command promotes the
                // current selection to the default.
                template.IsDefault = template.Equals(selectedTemplate);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Checking if accessible. If not able, this is the intent.")]
        private static bool HasFullControlAccess(string path)
        {
            // A null path counts as no access. Otherwise the check for FullControl rights on the
            // directory is delegated to CurrentUserAccessControl.
            return path != null && new CurrentUserAccessControl().HasAccess(new DirectoryInfo(path), System.Security.AccessControl.FileSystemRights.FullControl);
        }
    }
}
