using System;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore.Localization;

namespace GALDALOR.Sesam.Commons.ConceptCore.Localization;

/// <summary>
/// <see cref="ResultsView"/> are built through reflection on <see cref="IConcept"/>.  Implement this interface
/// if you want to control the tools view construction manually.
/// </summary>
public interface IResultsViewProvider
{
    /// <summary>
    /// Builds the results view for an instance of the given type
    /// </summary>
    /// <param name="instanceType">The type of the "parent"</param>
    /// <returns>
    /// Returns the results view built for an instance of the provided type, this allows the sharing of view
    /// configuration between multiple instances.
    /// </returns>
    ResultsView GetResultsView(Type instanceType);
}
