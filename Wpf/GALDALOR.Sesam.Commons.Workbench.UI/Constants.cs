namespace GALDALOR.Sesam.Commons.Workbench.UI;

/// <summary>Fixed values of the workbench dialogs.</summary>
public static class Constants
{
    /// <summary>
    /// The file extension of a concept template, as the default text of the template file filter shows it
    /// (the app setting <c>ConceptTemplateExtension</c> carries the same value).
    /// </summary>
    public const string ConceptTemplateExtension = ".ctemplate";
}
