using System;
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Responsibility:Interface for managing 
/// </summary>
public interface IVisualizationService
{
    /// <summary>
    /// Get visualization views.
    /// </summary>
    IEnumerable<VisualizationViewType> GetVisualizationViews();

    /// <summary>
    /// Get picture export service using Id.
    /// </summary>
    IPictureExportService GetPictureExportService(string id);

    /// <summary>
    /// Register visualization view service.
    /// </summary>
    void RegisterView(string id, string description, Type viewModelType);

    /// <summary>
    /// Set default view service based on id.
    /// </summary>
    void SetDefault(string id);

    /// <summary>
    /// Get default viewmodel for visualization.
    /// </summary>
    VisualizationViewType GetDefault();

    /// <summary>
    /// Registers the picture export service, that has to be implemented by a IView to export itself as picture.
    /// </summary>
    /// <param name="viewId">The viewer id to be used when fetching the right picture export service for a specific viewer.</param>
    /// <param name="pictureExportService">Instance of the interface implementation.</param>
    void RegisterPictureExportService(string viewId, IPictureExportService pictureExportService);
}
