using System;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore.Localization;

namespace GALDALOR.Sesam.Commons.ConceptCore.Localization;

/// <summary>
/// <see cref="ToolsView"/> are built through reflection on <see cref="IConcept"/>.  Implement this interface
/// if you want to control the tools view construction manually.
/// </summary>
public interface IToolsViewProvider
{
    /// <summary>
    /// Builds the tools view for an instance of the given type
    /// </summary>
    /// <param name="instanceType">The type of the "parent"</param>
    /// <returns>
    /// Returns the tools view built for an instance of the provided type, this allows the sharing of view
    /// configuration between multiple instances.
    /// </returns>
    ToolsView GetToolsView(Type instanceType);
}
