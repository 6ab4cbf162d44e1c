using System;
using System.Windows;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views;

/// <summary>
/// Interface for the browser view factory.
/// </summary>
public interface IBrowserViewFactory
{
    /// <summary>
    /// Register a concept view model extender.
    /// </summary>
    /// <param name="conceptType">The type of the concept.</param>
    /// <param name="viewModelExtenderType">The type of the view model extender.</param>
    /// <param name="extenderViewType">The type of the extender view.</param>
    void RegisterConceptViewModelExtender(Type conceptType, Type viewModelExtenderType, Type extenderViewType);

    /// <summary>
    /// Create a concept view model.
    /// </summary>
    /// <param name="parent">The parent concept view model.</param>
    /// <param name="concept">The concept.</param>
    /// <returns>The concept view model.</returns>
    ConceptViewModel CreateConceptViewModel(ConceptViewModel parent, Concept concept);

    /// <summary>
    /// Get the data template for the extender.
    /// </summary>
    /// <param name="extenderType">The type of the extender.</param>
    /// <returns>The data template.</returns>
    DataTemplate GetExtenderTemplate(Type extenderType);

    /// <summary>
    /// Build an instance of the specified view model type.
    /// </summary>
    /// <param name="viewModelType">The type of the view model.</param>
    /// <param name="inputParameterType">The type of the input parameter.</param>
    /// <param name="argument">The argument.</param>
    /// <returns>The built instance.</returns>
    object BuildInstance(Type viewModelType, Type inputParameterType, object argument);
}
