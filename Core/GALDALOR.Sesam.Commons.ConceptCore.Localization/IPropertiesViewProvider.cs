using System;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore.Localization;

namespace GALDALOR.Sesam.Commons.ConceptCore.Localization;

/// <summary>
/// <see cref="DynamicPropertiesView"/> are built through reflection on <see cref="IConcept"/>s.  Implement this interface
/// if you want to control the view construction manually.
/// </summary>
public interface IPropertiesViewProvider
{
    /// <summary>
    /// Builds the properties view for an instance of the given type
    /// </summary>
    /// <param name="instanceType">The type of the "parent"</param>
    /// <returns>
    /// Returns the properties view built for an instance of the provided type, this allows the sharing of view
    /// configuration between multiple instances.
    /// </returns>
    PropertiesView GetPropertiesView(Type instanceType);
}
