/*
 * Loads each user preference from the preferences service into backing fields when the model is
 * built, exposes them as properties that a property grid can edit with change notification and
 * validation attributes, and writes them back only in Save. The constructor stores its services,
 * then Initialize reads every stored value with a fallback default, then the localized title and
 * description are set. Reset puts defaults into the same properties without persisting them. Save
 * and Initialize convert the window scale between the stored factor and the percentage shown on
 * the page. Initialize needs the services assigned first, because its defaults come from
 * applicationConstants and visualizationService.
 */
#pragma warning disable CA1416
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml.Serialization;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

/// <summary>
/// Editable copy of the user preferences shown on the options page; values are read from the
/// preferences service when constructed and written back only by Save.
/// </summary>
public class OptionsModel : PreferenceModel
{
    /// <summary>
    /// Source of the default folder and workspace constants used by Initialize, Reset and
    /// ResetDefaultFolders.
    /// </summary>
    private readonly IApplicationConstants applicationConstants;

    private readonly IApplicationPreferences applicationPreferences;

    /// <summary>
    /// Queried on every read of VisualizationViewTypes and once in Initialize for the default view
    /// id.
    /// </summary>
    private readonly IVisualizationService visualizationService;

    private Culture fa;

    private SerializationFormat fb;

    private double fc;

    private string fd;

    private int fe;

    private string ff;

    private bool fg;

    private int fh;

    private bool fi;

    private RotationMode fj;

    private string fk;

    private double fl;

    private StartupAction fm;

    private string fn;

    private string fo;

    private bool fp;

    private double fq;

    private double fr;

    private int fs;

    private bool ft;

    /// <summary>
    /// Like every editable property below, the setter passes its own name to SetValue as a string
    /// literal, so renaming a property means changing that literal too.
    /// </summary>
    public Culture CsvCultureLocal
    {
        get
            {
            return this.fa;
            }
        set
            {
            this.SetValue(ref this.fa, value, PropertyChangedFlags.Meaning, "CsvCultureLocal");
            }
    }

    public SerializationFormat ClipboardSerializationFormat
    {
        get
            {
            return this.fb;
            }
        set
            {
            this.SetValue(ref this.fb, value, PropertyChangedFlags.Meaning, "ClipboardSerializationFormat");
            }
    }

    /// <summary>
    /// Reset restores 16; only negative values fail validation.
    /// </summary>
    [LargerOrEqualTo(0.0)]
    public double BrowserIndentation
    {
        get
            {
            return this.fc;
            }
        set
            {
            this.SetValue(ref this.fc, value, PropertyChangedFlags.Meaning, "BrowserIndentation");
            }
    }

    /// <summary>
    /// The stored string is the Id of one of the VisualizationViewTypes entries, because the
    /// selector takes its items from that property and reads back the Id path.
    /// </summary>
    [ItemsSourceProperty("VisualizationViewTypes")]
    [SelectedValuePath("Id")]
    public string Default3DView
    {
        get
            {
        return this.fd;
            }
        set
        {
            this.SetValue(ref this.fd, value, PropertyChangedFlags.Meaning, "Default3DView");
            }
    }

    /// <summary>
    /// Kept out of XML serialization and the property grid; it only supplies the choices for
    /// Default3DView, matched by Id.
    /// </summary>
    [XmlIgnore]
    [Browsable(false)]
    public IEnumerable<VisualizationViewType> VisualizationViewTypes => this.visualizationService.GetVisualizationViews();

    /// <summary>
    /// Reset restores 6, which lies inside the allowed 1 to 20.
    /// </summary>
    [Range(1, 20)]
    public int ConceptMenuMaximumAddConceptItems
    {
        get
            {
        return this.fe;
            }
        set
            {
            this.SetValue(ref this.fe, value, PropertyChangedFlags.Meaning, "ConceptMenuMaximumAddConceptItems");
            }
    }

    /// <summary>
    /// Required together with ExistingDirectory, so an empty path or a directory that does not
    /// exist leaves the model invalid.
    /// </summary>
    [DirectoryPath]
    [ExistingDirectory(true)]
    [Required]
    public string DefaultWorkspaceFolder
    {
        get
            {
        return this.ff;
            }
        set
        {
            this.SetValue(ref this.ff, value, PropertyChangedFlags.Meaning, "DefaultWorkspaceFolder");
            }
    }

    public bool IsInertiaEnabled
    {
        get
            {
        return this.fg;
            }
        set
            {
            this.SetValue(ref this.fg, value, PropertyChangedFlags.Meaning, "IsInertiaEnabled");
            }
    }

    /// <summary>
    /// Limited to 1 to 32; both Initialize and Reset fall back to
    /// PreferenceDefaults.NumberOfLocalExecutionThreads.
    /// </summary>
    [Range(1, 32)]
    public int NumberOfLocalExecutionThreads
    {
        get
            {
        return this.fh;
            }
        set
            {
            this.SetValue(ref this.fh, value, PropertyChangedFlags.Meaning, "NumberOfLocalExecutionThreads");
            }
    }

    public bool RotateAroundPoint
    {
        get
            {
        return this.fi;
            }
        set
            {
            this.SetValue(ref this.fi, value, PropertyChangedFlags.Meaning, "RotateAroundPoint");
            }
    }

    public RotationMode RotationMode
    {
        get
            {
        return this.fj;
            }
        set
            {
            this.SetValue(ref this.fj, value, PropertyChangedFlags.Meaning, "RotationMode");
            }
    }

    /// <summary>
    /// Unlike DefaultWorkspaceFolder this has no Required attribute, and both Initialize and
    /// ResetDefaultFolders may set it to an empty string.
    /// </summary>
    [DirectoryPath]
    [ExistingDirectory(true)]
    public string SharedTemplatesFolder
    {
        get
            {
        return this.fk;
            }
        set
        {
            this.SetValue(ref this.fk, value, PropertyChangedFlags.Meaning, "SharedTemplatesFolder");
            }
    }

    /// <summary>
    /// Held as a percentage between 50 and 400; the stored preference is a factor, and only
    /// Initialize and Save convert between the two.
    /// </summary>
    [Range(50.0, 400.0)]
    public double ShellWindowScale
    {
        get
            {
        return this.fl;
            }
        set
            {
            this.SetValue(ref this.fl, value, PropertyChangedFlags.Meaning, "ShellWindowScale");
            }
    }

    public StartupAction StartupAction
    {
        get
            {
        return this.fm;
            }
        set
            {
            this.SetValue(ref this.fm, value, PropertyChangedFlags.Meaning, "StartupAction");
            }
    }

    /// <summary>
    /// Both Initialize and ResetDefaultFolders take the fallback from
    /// WorkspaceHelper.GetDefaultUserTemplateFolder, so an unset value and a reset give the same
    /// folder.
    /// </summary>
    [DirectoryPath]
    [ExistingDirectory(true)]
    public string UserTemplatesFolder
    {
        get
            {
        return this.fn;
            }
        set
        {
            this.SetValue(ref this.fn, value, PropertyChangedFlags.Meaning, "UserTemplatesFolder");
            }
    }

    /// <summary>
    /// FilterProperty and DefaultExtensionProperty name TemplateFileNameFilter and
    /// ReportTemplateDocumentExtension by string, so those properties must keep these names.
    /// </summary>
    [InputFilePath]
    [FilterProperty("TemplateFileNameFilter")]
    [DefaultExtensionProperty("ReportTemplateDocumentExtension")]
    [Required]
    [ExistingFile]
    public string DefaultReportTemplateFile
    {
        get
            {
        return this.fo;
            }
        set
        {
            this.SetValue(ref this.fo, value, PropertyChangedFlags.Meaning, "DefaultReportTemplateFile");
            }
    }

    /// <summary>
    /// Looked up through the localization service on every read and never saved.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    public string TemplateFileNameFilter => this.GetLocalizedString(LocalizationKeys.FileNameFilter);

    /// <summary>
    /// The extension is also used through the DefaultExtensionProperty attribute on
    /// DefaultReportTemplateFile, which refers to it by name.
    /// </summary>
    [Browsable(false)]
    [XmlIgnore]
    public static string ReportTemplateDocumentExtension => OptionsModel.GetReportTemplateDocumentExtension();

    public bool ZoomAroundPoint
    {
        get
            {
        return this.fp;
            }
        set
            {
            this.SetValue(ref this.fp, value, PropertyChangedFlags.Meaning, "ZoomAroundPoint");
            }
    }

    /// <summary>
    /// Read-only localized text; Save does not store it.
    /// </summary>
    public string ShowScientificNotationDescription => this.GetLocalizedString(LocalizationKeys.ShowScientificNotationDescription);

    /// <summary>
    /// Numbers at or above this magnitude are shown in scientific notation; it must stay greater
    /// than ShowScientificNotationLessThan (defaults 1E+05 and 0.1).
    /// </summary>
    [GreaterThanZero]
    [GreaterThanValueOf("ShowScientificNotationLessThan")]
    public double ShowScientificNotationGreaterThanOrEqualTo
    {
        get
            {
        return this.fq;
            }
        set
            {
            this.SetValue(ref this.fq, value, PropertyChangedFlags.Meaning, "ShowScientificNotationGreaterThanOrEqualTo");
            }
    }

    /// <summary>
    /// Reset restores 0.1, which keeps it below the restored upper threshold of 100000.
    /// </summary>
    [GreaterThanZero]
    public double ShowScientificNotationLessThan
    {
        get
            {
        return this.fr;
            }
        set
        {
            // The lower threshold's check compares against this value, so it is validated again
            // whenever this value actually changes; otherwise a stale error would remain or a new
            // conflict would go unreported.
            if (this.SetValue(ref this.fr, value, PropertyChangedFlags.Meaning, "ShowScientificNotationLessThan"))
            {
                this.ValidateProperty("ShowScientificNotationGreaterThanOrEqualTo");
            }
            }
    }

    /// <summary>
    /// Reset restores 5, inside the allowed 1 to 15.
    /// </summary>
    [Range(1, 15)]
    public int NumberOfDigits
    {
        get
            {
        return this.fs;
            }
        set
            {
            this.SetValue(ref this.fs, value, PropertyChangedFlags.Meaning, "NumberOfDigits");
            }
    }

    /// <summary>
    /// Reset does not assign this property or Default3DView, so after a Reset both keep whatever
    /// value they had.
    /// </summary>
    public bool ShowOutputViewWhenUpdated
    {
        get
            {
        return this.ft;
            }
        set
            {
            this.SetValue(ref this.ft, value, PropertyChangedFlags.Meaning, "ShowOutputViewWhenUpdated");
            }
    }

    /// <summary>
    /// The base class receives the preferences and localization services before this body runs, and
    /// Initialize and GetLocalizedString both go through the base class.
    /// </summary>
    public OptionsModel(IPreferencesService preferencesService, ILocalizationService localizationService, IApplicationConstants applicationConstants, IApplicationPreferences applicationPreferences, IVisualizationService visualizationService)
        : base(preferencesService, localizationService)
    {
        this.applicationConstants = applicationConstants;
        this.applicationPreferences = applicationPreferences;
        this.visualizationService = visualizationService;
        // Must come after the three assignments above, since Initialize reads applicationConstants
        // and visualizationService.
        this.Initialize();
        // Set after Initialize, so the title and description are the last values assigned during
        // construction.
        base.Title = this.GetLocalizedString(LocalizationKeys.Title);
        base.Description = this.GetLocalizedString(LocalizationKeys.Description);
    }

    /// <summary>
    /// Restores the defaults on the model only; nothing is persisted until Save is called.
    /// DefaultWorkspaceFolder gets the plain default here, not the user-folder lookup Initialize
    /// uses.
    /// </summary>
    public override void Reset()
    {
        // Folders come first; DefaultReportTemplateFile is then built from the default user report
        // template folder plus a fixed file name.
        this.ResetDefaultFolders();
        // This differs from Initialize, whose fallback comes from
        // ReportTemplateUtilities.GetDefaultReportTemplateFile rather than from this path.
        this.DefaultReportTemplateFile = Path.Combine(WorkspaceHelper.GetDefaultUserReportTemplateFolder(this.applicationConstants), "DefaultReportTemplate.docx");
        this.StartupAction = StartupAction.NoAction;
        this.ShellWindowScale = 100.0;
        this.RotationMode = RotationMode.Turntable;
        this.RotateAroundPoint = false;
        this.ZoomAroundPoint = false;
        this.IsInertiaEnabled = false;
        this.CsvCultureLocal = Culture.Invariant;
        this.ClipboardSerializationFormat = SerializationFormat.XML;
        // Same default source as Initialize uses, so a reset and an unset preference give the same
        // thread count.
        this.NumberOfLocalExecutionThreads = PreferenceDefaults.NumberOfLocalExecutionThreads;
        this.BrowserIndentation = 16.0;
        this.ConceptMenuMaximumAddConceptItems = 6;
        this.ShowScientificNotationGreaterThanOrEqualTo = 100000.0;
        // This is set after the upper threshold so the upper threshold's comparison is revalidated
        // against the restored lower value.
        this.ShowScientificNotationLessThan = 0.1;
        this.NumberOfDigits = 5;
    }

    /// <summary>
    /// Writes every edited value to the preferences service; validation attributes are not checked
    /// here, so callers should save only a valid model.
    /// </summary>
    public override void Save()
    {
        // Each property maps to the PreferenceKeys entry of the same name, and the base Set writes
        // it to the preferences service.
        base.Set(PreferenceKeys.DefaultWorkspaceFolder, this.DefaultWorkspaceFolder);
        base.Set(PreferenceKeys.SharedTemplatesFolder, this.SharedTemplatesFolder);
        base.Set(PreferenceKeys.UserTemplatesFolder, this.UserTemplatesFolder);
        base.Set(PreferenceKeys.DefaultReportTemplateFile, this.DefaultReportTemplateFile);
        base.Set(PreferenceKeys.StartupAction, this.StartupAction);
        // The page edits the scale as a percentage while the store keeps a factor, so 150 is saved
        // as 1.5; the factor is clamped to 0.5..4.0, matching the [Range(50, 400)] on the
        // property.
        double scale = this.ShellWindowScale * 0.01;
        // For example, a value of 30 that reached Save unvalidated gives 0.3 and is raised to
        // MinimumShellWindowScale, while 450 gives 4.5 and is lowered to MaximumShellWindowScale.
        if (scale < PresentationConstants.MinimumShellWindowScale)
        {
            scale = PresentationConstants.MinimumShellWindowScale;
        }
        if (scale > PresentationConstants.MaximumShellWindowScale)
        {
            scale = PresentationConstants.MaximumShellWindowScale;
        }
        // The clamped factor is written, never the percentage held by the property.
        base.Set(PreferenceKeys.ShellWindowScale, scale);
        base.Set(PreferenceKeys.BrowserIndentation, this.BrowserIndentation);
        base.Set(PreferenceKeys.ShowOutputViewWhenUpdated, this.ShowOutputViewWhenUpdated);
        base.Set(PreferenceKeys.CsvCultureLocal, this.CsvCultureLocal);
        base.Set(PreferenceKeys.ClipboardSerializationFormat, this.ClipboardSerializationFormat);
        base.Set(PreferenceKeys.RotationMode, this.RotationMode);
        base.Set(PreferenceKeys.RotateAroundPoint, this.RotateAroundPoint);
        base.Set(PreferenceKeys.IsInertiaEnabled, this.IsInertiaEnabled);
        base.Set(PreferenceKeys.ZoomAroundPoint, this.ZoomAroundPoint);
        // Stores only the view Id string, the same form Initialize reads back.
        base.Set(PreferenceKeys.Default3DView, this.Default3DView);
        base.Set(PreferenceKeys.NumberOfLocalExecutionThreads, this.NumberOfLocalExecutionThreads);
        base.Set(PreferenceKeys.ConceptMenuMaximumAddConceptItems, this.ConceptMenuMaximumAddConceptItems);
        base.Set(PreferenceKeys.ShowScientificNotationGreaterThanOrEqualTo, this.ShowScientificNotationGreaterThanOrEqualTo);
        base.Set(PreferenceKeys.ShowScientificNotationLessThan, this.ShowScientificNotationLessThan);
        base.Set(PreferenceKeys.NumberOfDigits, this.NumberOfDigits);
    }

    /// <summary>
    /// Same extension as the DefaultReportTemplate.docx file name that Reset builds.
    /// </summary>
    protected static string GetReportTemplateDocumentExtension()
    {
        return ".docx";
    }

    /// <summary>
    /// MemberNotNull tells the compiler these five properties are non-null once Initialize returns,
    /// which covers the constructor's nullability checks for them.
    /// </summary>
    [MemberNotNull("Default3DView", "DefaultWorkspaceFolder", "SharedTemplatesFolder", "UserTemplatesFolder", "DefaultReportTemplateFile")]
    private void Initialize()
    {
        // Unlike the other settings, the workspace folder is read through GetUserFolder, which
        // also receives the application's workspace folder constant.
        this.DefaultWorkspaceFolder = base.PreferencesService.GetUserFolder(PreferenceKeys.DefaultWorkspaceFolder, this.applicationConstants.WorkspaceFolder, PreferenceDefaults.DefaultWorkspaceFolder);
        // An empty string means no shared templates folder has been chosen.
        this.SharedTemplatesFolder = base.Get<string>(PreferenceKeys.SharedTemplatesFolder, string.Empty);
        // When nothing is stored, the fallback is the default user template folder derived from
        // applicationConstants.
        this.UserTemplatesFolder = base.Get(PreferenceKeys.UserTemplatesFolder, WorkspaceHelper.GetDefaultUserTemplateFolder(this.applicationConstants));
        // The fallback is computed from the preferences service and constants even when a stored
        // value exists, because it is evaluated before Get is called.
        this.DefaultReportTemplateFile = base.Get(PreferenceKeys.DefaultReportTemplateFile, ReportTemplateUtilities.GetDefaultReportTemplateFile(base.PreferencesService, this.applicationConstants));
        // Enum settings are read with typed defaults, NoAction here, Turntable and XML below.
        this.StartupAction = base.Get(PreferenceKeys.StartupAction, StartupAction.NoAction);
        // The stored value is a factor and the page shows a percentage, so a stored 1.25 becomes
        // 125; with nothing stored it defaults to 100.
        this.ShellWindowScale = base.Get(PreferenceKeys.ShellWindowScale, PreferenceDefaults.ShellWindowScale) * 100.0;
        this.ShowOutputViewWhenUpdated = base.Get(PreferenceKeys.ShowOutputViewWhenUpdated, PreferenceDefaults.ShowOutputViewWhenUpdated);
        this.CsvCultureLocal = base.Get(PreferenceKeys.CsvCultureLocal, Culture.Invariant);
        this.ClipboardSerializationFormat = base.Get(PreferenceKeys.ClipboardSerializationFormat, SerializationFormat.XML);
        this.RotationMode = base.Get(PreferenceKeys.RotationMode, RotationMode.Turntable);
        this.RotateAroundPoint = base.Get(PreferenceKeys.RotateAroundPoint, defaultValue: false);
        this.ZoomAroundPoint = base.Get(PreferenceKeys.ZoomAroundPoint, defaultValue: false);
        this.IsInertiaEnabled = base.Get(PreferenceKeys.IsInertiaEnabled, defaultValue: false);
        // With no default view available from the service this becomes an empty id, which will not
        // match any entry in VisualizationViewTypes.
        string defaultValue = this.visualizationService.GetDefault()?.Id ?? string.Empty;
        // A stored id wins over the service default, even if that id no longer matches any
        // available view.
        this.Default3DView = base.Get(PreferenceKeys.Default3DView, defaultValue);
        this.NumberOfLocalExecutionThreads = base.Get(PreferenceKeys.NumberOfLocalExecutionThreads, PreferenceDefaults.NumberOfLocalExecutionThreads);
        this.BrowserIndentation = base.Get(PreferenceKeys.BrowserIndentation, PreferenceDefaults.BrowserIndentation);
        this.ConceptMenuMaximumAddConceptItems = base.Get(PreferenceKeys.ConceptMenuMaximumAddConceptItems, PreferenceDefaults.ConceptMenuMaximumAddConceptItems);
        // The upper threshold is loaded before the lower one, so setting the lower value
        // revalidates the upper threshold against the loaded pair during construction.
        this.ShowScientificNotationGreaterThanOrEqualTo = base.Get(PreferenceKeys.ShowScientificNotationGreaterThanOrEqualTo, PreferenceDefaults.ShowScientificNotationGreaterThanOrEqualTo);
        this.ShowScientificNotationLessThan = base.Get(PreferenceKeys.ShowScientificNotationLessThan, PreferenceDefaults.ShowScientificNotationLessThan);
        this.NumberOfDigits = base.Get(PreferenceKeys.NumberOfDigits, PreferenceDefaults.NumberOfDigits);
    }

    /// <summary>
    /// Restores only the three folder properties; DefaultWorkspaceFolder gets
    /// PreferenceDefaults.DefaultWorkspaceFolder directly, and SharedTemplatesFolder goes back to
    /// the empty value.
    /// </summary>
    private void ResetDefaultFolders()
    {
        this.DefaultWorkspaceFolder = PreferenceDefaults.DefaultWorkspaceFolder;
        this.SharedTemplatesFolder = string.Empty;
        this.UserTemplatesFolder = WorkspaceHelper.GetDefaultUserTemplateFolder(this.applicationConstants);
    }

    /// <summary>
    /// Keys passed to GetLocalizedString: Title and Description by the constructor, FileNameFilter
    /// by TemplateFileNameFilter and ShowScientificNotationDescription by the property of that
    /// name.
    /// </summary>
    public enum LocalizationKeys
    {
        ShowScientificNotationDescription,
        FileNameFilter,
        Title,
        Description
    }
}
