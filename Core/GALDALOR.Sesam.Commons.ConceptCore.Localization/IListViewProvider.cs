using System;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore.Localization;

namespace GALDALOR.Sesam.Commons.ConceptCore.Localization;

/// <summary>
/// <see cref="ListView"/> are built through reflection on <see cref="IConcept"/>.  Implement this interface
/// if you want to control the list view construction manually.
/// </summary>
public interface IListViewProvider
{
    /// <summary>
    /// Builds the list view for an instance of the given type
    /// </summary>
    /// <param name="type">The type of the "parent"</param>
    /// <returns>
    /// Returns the list view built for an instance of the provided type, this allows the sharing of view
    /// configuration between multiple instances.
    /// </returns>
    ListView GetListView(Type type);
}
