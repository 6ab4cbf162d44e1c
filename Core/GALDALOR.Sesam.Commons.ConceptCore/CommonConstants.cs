namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Common constants for concepts
/// </summary>
public static class CommonConstants
{
    /// <summary>
    /// The archive extension i.e. '.zip'
    /// </summary>
    public const string ArchiveExtension = ".zip";

    /// <summary>
    /// The command file extension i.e. '.js'
    /// </summary>
    public const string CommandFileExtension = ".js";
    
    /// <summary>
    /// The csv extension i.e. '.csv'
    /// </summary>
    public const string CsvExtension = ".csv";
    
    /// <summary>
    /// The json extension i.e. '.json'
    /// </summary>
    public const string JsonExtension = ".json";

    /// <summary>
    /// Default input unit file.
    /// </summary>
    public const string DefaultInputUnitDefinitionFile = "Metric (m, kg)";

    /// <summary>
    /// Default template.
    /// </summary>
    public const string DefaultTemplate = "Default";

    /// <summary>
    /// Empty template.
    /// </summary>
    public const string EmptyTemplate = "Empty";

    /// <summary>
    /// The excel extension i.e. '.xlsx'
    /// </summary>
    public const string ExcelExtension = ".xlsx";

    /// <summary>
    /// The help folder
    /// </summary>
    public const string HelpFolder = "Help";

    /// <summary>
    /// The help index
    /// </summary>
    public const string HelpIndex = "Index";

    /// <summary>
    /// Input unit filename extension.
    /// </summary>
    public const string InputUnitDefinitionFileExtension = ".iux";

    /// <summary>
    /// Input unit sub folder.
    /// </summary>
    public const string InputUnitsFolder = "InputUnits";

    /// <summary>
    /// The lis extension i.e. '.lis'
    /// </summary>
    public const string LisExtension = ".lis";

    /// <summary>
    /// Localization sub folder - for e.g. displayunits for inputs.
    /// </summary>
    public const string LocalizationFolder = "Locale";

    /// <summary>
    /// The pdf extension i.e. '.pdf'
    /// </summary>
    public const string PdfExtension = ".pdf";

    /// <summary>
    /// The png extension i.e. '.png'
    /// </summary>
    public const string PngExtension = ".png";

    /// <summary>
    /// The SVG extension i.e. '.svg'
    /// </summary>
    public const string SvgExtension = ".svg";

    /// <summary>
    /// Template sub folder.
    /// </summary>
    public const string TemplatesFolder = "Templates";

    /// <summary>
    /// ReportTemplate sub folder.
    /// </summary>
    public const string ReportTemplatesFolder = "ReportTemplates";

    /// <summary>
    /// The local user documentation folder
    /// </summary>
    public const string UserDocumentationFolder = @"..\Doc";

    /// <summary>
    /// The local user manual folder
    /// </summary>
    public const string UserManualFolder = @"..\Doc\UserManual";

    /// <summary>
    /// The word file extension i.e. '.docx'
    /// </summary>
    public const string WordExtension = ".docx";

    /// <summary>
    /// The word file extension i.e. '.dotx'
    /// </summary>
    public const string WordTemplateExtension = ".dotx";

    /// <summary>
    /// The word legacy extension i.e. '.doc'
    /// </summary>
    public const string LegacyWordExtension = ".doc";

    /// <summary>
    /// The word file extension i.e. '.dot'
    /// </summary>
    public const string LegacyWordTemplateExtension = ".dot";

    /// <summary>
    /// The XML file extension i.e. '.xml' 
    /// </summary>
    public const string XmlExtension = ".xml";

    /// <summary>
    /// The default report template for PDF export.
    /// </summary>
    public const string DefaultReportTemplate = "Default";
}
