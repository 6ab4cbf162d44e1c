using System;
using System.Collections.Generic;
using System.Linq;

using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;


namespace OBBEBEX.Sigma.Workbench.UI.Services;

/// <summary>
/// This class contains a list of the different visualization views.
/// </summary>
public class VisualizationService : IVisualizationService
{
    private readonly IEventAggregator eventAggregator;

    private readonly IPreferencesService preferencesService;

    /// <summary>
    /// Kept in registration order, and ids are unique because RegisterView ignores an id that is
    /// already present.
    /// </summary>
    private readonly List<VisualizationViewType> viewTypes = new ();
    
    /// <summary>
    /// Keyed by view id. The first exporter registered for an id wins, because TryAdd ignores later
    /// ones.
    /// </summary>
    private readonly Dictionary<string, IPictureExportService> pictureExportServices = new ();

    /// <summary>
    /// Empty until SetDefault is called. While no view has this id, GetDefault returns null.
    /// </summary>
    private string defaultViewId = string.Empty;

    public VisualizationService(IEventAggregator eventAggregator, IPreferencesService preferencesService)
    {
        this.eventAggregator = eventAggregator;
        this.preferencesService = preferencesService;
        // Subscribed once at construction, so every OpenVisualizationViewMessage published
        // afterwards opens a view.
        eventAggregator.Subscribe<OpenVisualizationViewMessage>(OpenDocumentView);
    }

    /// <summary>
    /// Get the list of registered views
    /// </summary>
    /// <returns>IEnumerable<VisualizationViewType></returns>
    public IEnumerable<VisualizationViewType> GetVisualizationViews() => viewTypes;

    /// <summary>
    /// Throws KeyNotFoundException when no exporter was registered for the id.
    /// </summary>
    public IPictureExportService GetPictureExportService(string id) => pictureExportServices[id];

    /// <summary>
    /// Register a view type. A view type is the view model (viewModelType). Once the view model is registed with a unique Id,the instace of the view type can be showned in the UI from context menu as view setting
    /// </summary>
    /// <param name="id">Unique Id of the view model/type</param>
    /// <param name="description">A description to display</param>
    /// <param name="viewModelType">A type of view model</param>
    public void RegisterView(string id, string description, Type viewModelType)
    {
        // A repeated id keeps the first description and view model type and does not update them.
        if (viewTypes.Any(v => v.Id == id)) return;
        viewTypes.Add(new VisualizationViewType { Id = id, Description = description, ViewModelType = viewModelType});
    }

    /// <summary>
    /// The id is not checked here. It may be registered later, since GetDefault looks it up at call
    /// time.
    /// </summary>
    public void SetDefault(string id)
    {
        defaultViewId = id;
    }

    public VisualizationViewType GetDefault()
    {
        return viewTypes.SingleOrDefault(v => v.Id == defaultViewId);
    }
    
    public void RegisterPictureExportService(string viewId, IPictureExportService pictureExportService)
    {
        pictureExportServices.TryAdd(viewId, pictureExportService);
    }

    /// <summary>
    /// A window message handler that opens/activates a visualization view
    /// </summary>
    /// <param name="m">A message item that contains the data of a visulation view type with its view setting type</param>
    internal void OpenDocumentView(OpenVisualizationViewMessage m)
    {
        var view3DId = preferencesService.Get("Default3DView", string.Empty);
        // A non-empty "Default3DView" preference takes priority over SetDefault. A preferred id
        // that is not registered does not fall back to the default, so the message then carries a
        // null view model type.
        var viewType = string.IsNullOrEmpty(view3DId) ? GetDefault() : viewTypes.SingleOrDefault(v => v.Id == view3DId);
        eventAggregator.Publish(new OpenDocumentViewMessage(m.ViewSetting, null, viewType?.ViewModelType, false, m.IsUserInitiated));
    }
}
