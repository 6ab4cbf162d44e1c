namespace GALDALOR.Sesam.Commons.ConceptCore.Localization;

/// <summary>
/// Enumeration of possible styles for a selector.
/// </summary>
public enum SelectorStyle
{
    /// <summary>
    /// Auto is the default value, since it comes first.
    /// </summary>
    Auto,
    RadioButtons,
    ComboBox,
    ListBox,
    ContextMenu,
    VisualSelector
}
