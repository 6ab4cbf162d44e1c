/*
 * Enumerates the preference keys: folders, templates, input units, window and view layout, concept
 * menus, 3D navigation, number formatting, packages and data collection.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// The list of available preferences.
/// </summary>
public enum PreferenceKeys
{
    /// <summary>
    /// DefaultWorkspaceFolder is fixed at 0, and each later member takes the next integer.
    /// Inserting or reordering members therefore shifts the numbers of every key after them, and
    /// any values stored by number would then map to different preferences.
    /// </summary>
    DefaultWorkspaceFolder = 0,
    HomePageUri,
    LocalizationCulture,
    CsvCultureLocal,
    ClipboardSerializationFormat,
    DefaultReportTemplateFile,
    OutputViewFontFamily,
    OutputViewFontSize,
    SharedAddInsFolder,
    ShellWindowIsAlwaysOnTop,
    ShellWindowScale,
    ShellWindowState,
    ShowLicencesDialogOnStartup,
    StartupAction,
    StatusListFeedUri,
    StatusListUri,
    UserAddInsFolder,
    WindowLayout,
    SharedTemplatesFolder,
    UsedLicenceKeys,
    UserTemplatesFolder,
    WorkspaceFolder,
    SharedInputUnitsFolder,
    UserInputUnitsFolder,
    ShowConceptMenuCutCopyPaste,
    ShowConceptMenuRename,
    RotationMode,
    IsInertiaEnabled,
    RotateAroundPoint,
    SelectionMode,
    ZoomAroundPoint,
    ExternalRenderer,
    ShowStandardInputUnits,
    BrowserIndentation,
    RenameNewConcepts,
    ShowAddFilteringFolder,
    DefaultTemplate,
    DefaultInputUnit,
    ShowConceptMenuOpenCommandShell,
    ConceptMenuMaximumAddConceptItems,
    ExternalRendererArguments,
    ShowConceptMenuSelectionItems,
    ShowConceptMenuVisibleModelItems,
    ShowVisualizationToolBarSelectionButtons,
    NumberOfLocalExecutionThreads,
    ShowVisualizationContextMenuVisibilityItems,
    ShowVisualizationContextMenuSelectionItems,
    RibbonQuickAccessToolbar,
    ShowScientificNotationGreaterThanOrEqualTo,
    ShowScientificNotationLessThan,
    NumberOfDigits,
    PackageSources,
    Templates,
    Extensions,
    ExtensionsFolder,
    Default3DView,
    ShowOutputViewWhenUpdated,
    DataCollectionPreference,
    DataCollectionPreferenceTimestamp,
    /// <summary>
    /// New keys added after ReportTemplateFileName leave every existing value unchanged.
    /// </summary>
    ReportTemplateFileName
}
