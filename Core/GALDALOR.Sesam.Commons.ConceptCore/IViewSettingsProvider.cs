namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Provides view settings.
/// </summary>
public interface IViewSettingsProvider
{
    /// <summary>
    /// The view settings that picture export uses.
    /// </summary>
    ViewSetting ViewSettings { get; }
}
