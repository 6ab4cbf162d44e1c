using GALDALOR.Sesam.Commons.ConceptCore.Localization;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace OBBEBEX.Sigma.ConceptCore.Localization;

/// <summary>
/// <see cref="DynamicPropertiesView"/> are built through reflection on <see cref="IConcept"/>s. Implement this interface
/// if you want to control the view construction manually.
/// </summary>
public interface IHaveDynamicPropertiesView
{
    /// <summary>
    /// Build a <see cref="DynamicPropertiesView"/> on your own
    /// </summary>
    PropertiesView GetPropertiesView();
}
