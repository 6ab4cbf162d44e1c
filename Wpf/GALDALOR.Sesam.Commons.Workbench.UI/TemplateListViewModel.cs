/*
 * Backs a template browser that lists concept template files for one concept type and lets the
 * user pick one, or browse for one. Initialize scans the user and shared template folders for
 * custom items, and a Templates folder beside the executable for built-in items. It keeps only
 * files whose imported template names the target type. Picking an item in either list, or
 * browsing, sets SelectedTemplateFile. The IDataErrorInfo indexer validates that file by importing
 * it again, and CanSubmit also requires it to exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using QuantityTypes;
using ApplicationUtilities = GALDALOR.Sesam.Commons.ApplicationCore.ApplicationUtilities;
using DelegateCommand = GALDALOR.Sesam.Commons.PresentationCore.DelegateCommand;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class TemplateListViewModel : DialogViewModel, IDataErrorInfo
    {
        #region Localization Keys
        private enum LocalizationKeys
        {
            [DefaultString("Template Browser")]
            [Description("Display name for dialog")]
            Title,
            [DefaultString("Concept Template Files (*{0})|*" + Constants.ConceptTemplateExtension)]
            [Description("Dialog filter for browsing and saving concept templates. {0} is the extension")]
            TemplateFileFilter,
            [DefaultString("Select more templates from other folders...")]
            [Description("Text on button for user-defined templates to browse for a template")]
            BrowseMoreText,
            [DefaultString("Custom templates")]
            [Description("Header for user-defined templates list")]
            UserDefinedTemplatesHeader,
            [DefaultString("Available templates")]
            [Description("Header for built-in templates list")]
            BuiltInTemplatesHeader,
            [DefaultString("Template path")]
            [Description("Header for template path column")]
            TemplatePathHeader,
            [DefaultString("Selected template is not for concept type '{0}'.")]
            [Description("String shown as the error when the selected template is not for the specified concept type. {0} is the type name")]
            SelectedTemplateIsNotForType
        }
        #endregion

        #region Member Fields and Constants

        /// <summary>
        /// Used both for SelectedTemplateFile change notification and as the key for the
        /// dialog-level Error.
        /// </summary>
        private const string PropertyName = "SelectedTemplateFile";
        private readonly IApplicationConstants applicationConstants;
        private readonly IPreferencesService preferenceService;
        private readonly IConceptTemplateService conceptTemplateService;
        private readonly IOpenFileDialogService openFileDialogService;
        private string selectedTemplateFile;
        private Type targetType;

        #endregion

        public TemplateListViewModel(ILocalizationService localizationService,
                                     IPresentationPreferences presentationPreferences,
                                     IPreferencesService preferencesService,
                                     IApplicationConstants applicationConstants,
                                     IConceptTemplateService conceptTemplateService,
                                     IOpenFileDialogService openFileDialogService)
            : base(localizationService, presentationPreferences)
        {
            Width = 600;
            Height = 400;
            MinWidth = 600;
            MinHeight = 300;
            Title = this.GetLocalizedString(LocalizationKeys.Title);

            this.preferenceService = preferencesService;
            this.conceptTemplateService = conceptTemplateService;
            this.openFileDialogService = openFileDialogService;

            this.UserDefinedTemplates = new List<ConceptTemplateItem>();
            this.BuiltInTemplates = new List<ConceptTemplateItem>();
            this.applicationConstants = applicationConstants;
            this.BrowseTemplateCommand = new DelegateCommand(this.BrowseTemplate, () => true);
        }

        public string UserDefinedTemplatesHeader => this.GetLocalizedString(LocalizationKeys.UserDefinedTemplatesHeader);

        public string BuiltInTemplatesHeader => this.GetLocalizedString(LocalizationKeys.BuiltInTemplatesHeader);

        public string TemplatePathHeader => this.GetLocalizedString(LocalizationKeys.TemplatePathHeader);
        
        /// <summary>
        /// Hides the built-in list when Initialize found no matching templates there.
        /// </summary>
        public Visibility BuiltInTemplatesVisibility => BuiltInTemplates.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

        private ConceptTemplateItem selectedUserDefinedItem;
        public ConceptTemplateItem SelectedUserDefinedItem
        {
            get => selectedUserDefinedItem;
            set
            {
                // Only a real change to a non-null item sets SelectedTemplateFile. Clearing an
                // item keeps the path, so BrowseTemplate can clear both lists without losing the
                // path it sets next.
                if (SetValue(ref selectedUserDefinedItem, value))
                {
                    if (SelectedUserDefinedItem != null)
                    {
                        this.SelectedTemplateFile = SelectedUserDefinedItem.FileName;
                    }
                }
            }
        }

        private ConceptTemplateItem selectedBuiltInItem;
        public ConceptTemplateItem SelectedBuiltInItem
        {
            get => selectedBuiltInItem;
            set
            {
                // Same rule as the custom list; the list touched last decides the file.
                if (SetValue(ref selectedBuiltInItem, value))
                {
                    if (SelectedBuiltInItem != null)
                    {
                        this.SelectedTemplateFile = SelectedBuiltInItem.FileName;
                    }
                }
            }
        }

        public List<ConceptTemplateItem> UserDefinedTemplates { get; private set; }

        public IList<ConceptTemplateItem> BuiltInTemplates { get; private set; }

        public ICommand BrowseTemplateCommand { get; private set; }

        public string BrowseMoreText => this.GetLocalizedString(LocalizationKeys.BrowseMoreText);

        public string SelectedTemplateFile
        {
            get => selectedTemplateFile;
            // Notifies under PropertyName, the same name the indexer validates.
            set => SetValue(ref selectedTemplateFile, value, PropertyName);
        }

        public string Error => ((IDataErrorInfo)this)[PropertyName];

        string IDataErrorInfo.this[string name]
        {
            get
            {
                // Checks only SelectedTemplateFile, and only after Initialize sets a target type.
                // An empty, missing or unreadable file fails too, because IsTemplateOfType returns
                // false for it.
                if (name == "SelectedTemplateFile" && this.targetType != null)
                {
                    if (!IsTemplateOfType(this.targetType, SelectedTemplateFile))
                    {
                        // With a target type named Pipe the message reads: Selected template is
                        // not for concept type 'Pipe'.
                        return string.Format(this.GetLocalizedString(LocalizationKeys.SelectedTemplateIsNotForType), this.targetType.Name);
                    }
                }

                return string.Empty;
            }
        }

        public void Initialize(Type type)
        {
            this.targetType = type;
            // Each folder from GetConceptTemplateFolders adds its matching templates; a folder
            // that does not exist adds nothing.
            GetConceptTemplateFolders().ForEach(x =>
            {
                this.UserDefinedTemplates.AddRange(GetAllTemplateItemsForType(type, x));
            });

            // Remove duplicates
            this.UserDefinedTemplates = this.UserDefinedTemplates.DistinctBy(x => x.FileName).ToList();

            // Built-in templates come from a Templates folder beside the executable and are kept
            // apart from the deduplicated custom list.
            string executableDirectory = ApplicationUtilities.GetExecutableDirectory();
            string builtInTemplatePath = Path.Combine(executableDirectory, "Templates");

            this.BuiltInTemplates = GetAllTemplateItemsForType(type, builtInTemplatePath);
        }

        /// <summary>
        /// Needs a non-blank path to an existing file that passes the type check; each evaluation
        /// imports the template again through Error.
        /// </summary>
        protected override bool CanSubmit() =>
            !string.IsNullOrWhiteSpace(SelectedTemplateFile)
            && File.Exists(SelectedTemplateFile)
            && string.IsNullOrEmpty(((IDataErrorInfo)this).Error);

        /// <summary>
        /// Returns false for a blank or missing path, any import exception or a null template, and
        /// never throws. Otherwise it compares the template's stored type name with the type's
        /// namespace-qualified full name, case-sensitively.
        /// </summary>
        private bool IsTemplateOfType(Type type, string filePath)
        {
            IConceptTemplate importedTemplate = null;

            // Wrap it in a try-catch due to a small possibility of an awkward error situation where the templates cannot be imported
            try
            {
                if (!string.IsNullOrWhiteSpace(filePath) && File.Exists(filePath))
                {
                    importedTemplate = conceptTemplateService.ImportTemplate(filePath);
                }
            }
            catch
            {
                // Do nothing. We want to continue since we have gracefully handled the situation when importedTemplate is null
            }

            return importedTemplate != null && importedTemplate.ConceptTypeName.Equals(type.FullName);
        }

        private void BrowseTemplate()
        {
            var extension = this.applicationConstants.ConceptTemplateExtension;

            this.openFileDialogService.DefaultExtension = extension;
            // The configured extension fills {0} in the localized filter.
            this.openFileDialogService.Filter = string.Format(this.GetLocalizedString(LocalizationKeys.TemplateFileFilter), extension);

            // The starting folder falls back in order: the folder of the current file, then the
            // saved user templates preference, then the default user template folder.
            string initialDirectory = null;
            if (!string.IsNullOrWhiteSpace(this.SelectedTemplateFile))
            {
                initialDirectory = Path.GetDirectoryName(this.selectedTemplateFile);
            }

            if (string.IsNullOrWhiteSpace(initialDirectory))
            {
                initialDirectory = this.preferenceService.Get<string>(PreferenceKeys.UserTemplatesFolder, null);
            }

            if (string.IsNullOrWhiteSpace(initialDirectory))
            {
                initialDirectory = WorkspaceHelper.GetDefaultUserTemplateFolder(applicationConstants);
            }

            this.openFileDialogService.InitialDirectory = initialDirectory;

            // A null dialog result counts as cancel. Both list selections are cleared first, so
            // neither one overwrites the browsed path.
            if (this.openFileDialogService.ShowDialog().GetValueOrDefault())
            {
                this.SelectedBuiltInItem = null;
                this.SelectedUserDefinedItem = null;
                this.SelectedTemplateFile = this.openFileDialogService.FileName;
            }
        }

        /// <summary>
        /// Lists files with the template extension directly in folder, not in subfolders, and
        /// imports each file to keep those whose stored type name matches type. A missing folder
        /// gives an empty list.
        /// </summary>
        private List<ConceptTemplateItem> GetAllTemplateItemsForType(Type type, string folder)
        {
            var templatePathInfo = new DirectoryInfo(folder);
            try
            {
                var items = templatePathInfo.EnumerateFiles("*" + applicationConstants.ConceptTemplateExtension)
                    .Where(x => IsTemplateOfType(type, x.FullName))
                    .Select(y => new ConceptTemplateItem(y.Name, y.FullName))
                    .ToList();

                return items;
            }
            catch (DirectoryNotFoundException)
            {
                return new List<ConceptTemplateItem>();
            }
        }

        /// <summary>
        /// Yields at most two folders, the user templates folder and then the shared one, skipping
        /// each when null or empty.
        /// </summary>
        private IEnumerable<string> GetConceptTemplateFolders()
        {
            // A user-defined Templates folder within the user folder
            string folder = this.preferenceService.GetUserFolder(PreferenceKeys.UserTemplatesFolder, applicationConstants.UserFolder, "Templates");
            if (!string.IsNullOrEmpty(folder))
            {
                yield return folder;
            }

            // A user-specified Templates folder, such as a network share
            string secondFolder = this.preferenceService.Get<string>(PreferenceKeys.SharedTemplatesFolder, null);
            if (!string.IsNullOrEmpty(secondFolder))
            {
                yield return secondFolder;
            }
        }
    }
}
