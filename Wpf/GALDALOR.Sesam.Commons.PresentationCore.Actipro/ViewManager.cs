/*
 * Keeps the document and tool view models in two observable collections shown by an Actipro
 * DockSite, and activates their dock windows on request. Opening, closing and activating documents
 * or content publish messages through the event aggregator. Layouts are saved to and restored from
 * streams, and a focus-mode event hides or shows the whole DockSite. DockSite must be assigned
 * before ShowTool, ActivateToolView, layout calls or focus-mode events, because those paths use it
 * without a null check.
 */
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;

namespace GALDALOR.Sesam.Commons.PresentationCore.Actipro;

public abstract class ViewManager : ObservableObject, IViewManager
{
    /// <summary>
    /// CollectionChanged is hooked in the constructor, so every add or remove on this list
    /// publishes an opened or closed message.
    /// </summary>
    private readonly ObservableCollection<IDocumentViewModel> documents;
    private readonly ObservableCollection<IToolViewModel> tools;
    private readonly IViewModelFactory viewModelFactory;

    private IContentViewModel activeContent;
    private IDocumentViewModel activeDocument;
    private bool isFullScreen;
    /// <summary>
    /// Stays true only while RestoreLayout runs, so any SaveLayout call made during a restore is
    /// skipped instead of writing a half-loaded layout.
    /// </summary>
    private bool isLoadingLayout;
    protected readonly IEventAggregator eventAggregator;

    public ViewManager(IViewModelFactory viewModelFactory, IEventAggregator eventAggregator)
    {
        this.viewModelFactory = viewModelFactory;
        this.eventAggregator = eventAggregator;

        documents = new ObservableCollection<IDocumentViewModel>();
        tools = new ObservableCollection<IToolViewModel>();

        documents.CollectionChanged += DocumentsCollectionChanged;

        // Subscribe to FocusModeChangedEvent
        this.eventAggregator.Subscribe<FocusModeChangedEvent>(HandleFocusModeChanged);
    }

    public bool IsFullScreen
    {
        get => isFullScreen;
        set => SetValue(ref isFullScreen, value);
    }

    public DockSite DockSite { get; set; }

    public IList<IDocumentViewModel> Documents => documents;

    public IList<IToolViewModel> Tools => tools;

    public IContentViewModel ActiveContent
    {
        get => activeContent;
        set
        {
            var old = activeContent;
            // The previous value is captured before assignment so it can be reported as the
            // deactivated view. SetValue returns true only on a real change, so re-assigning the
            // same content publishes nothing.
            if (SetValue(ref activeContent, value))
                OnActiveContentChanged(value, old);
        }
    }

    public IDocumentViewModel ActiveDocument
    {
        get => activeDocument;
        set
        {
            if (SetValue(ref activeDocument, value))
            {
                // Setting null clears the selection without touching any window, since
                // ActivateDocument throws on null. The change message is still published.
                if (value != null)
                    ActivateDocument(value);
                OnActiveDocumentChanged(value);
            }
        }
    }

    protected IViewModelFactory ViewModelFactory => viewModelFactory;

    public void CloseDocument(IDocumentViewModel document)
    {
        // The document may veto closing. Removal then publishes DocumentClosedMessage through the
        // collection handler.
        if (document.CanClose())
            Documents.Remove(document);
    }

    public IEnumerable<IDocumentViewModel> GetDocuments()
    {
        return documents;
    }

    public void OpenDocument(IDocumentViewModel document)
    {
        ArgumentNullException.ThrowIfNull(document);

        // The add runs first: it publishes DocumentOpenedMessage, and SetupDocument then looks up
        // the dock window for the item. This does not set ActiveDocument; only the window is
        // activated.
        Documents.Add(document);
        SetupDocument(document);

        ActivateDocument(document);
    }

    public abstract void Configure(Type sourceType, Type type);

    public void RestoreLayout(Stream s)
    {
        isLoadingLayout = true;
        try
        {
            // Document windows stored in the layout are discarded, while tool windows named in it
            // are created automatically.
            var layoutSerializer = new DockSiteLayoutSerializer
            {
                DocumentWindowDeserializationBehavior = DockingWindowDeserializationBehavior.Discard, ToolWindowDeserializationBehavior = DockingWindowDeserializationBehavior.AutoCreate
            };
            layoutSerializer.LoadFromStream(s, DockSite);
        }
        finally
        {
            isLoadingLayout = false;
        }
    }

    public void SaveLayout(Stream s)
    {
        if (isLoadingLayout)
            return;
        var layoutSerializer = new DockSiteLayoutSerializer()
        {
            SerializationBehavior = DockSiteSerializationBehavior.All
        };

        layoutSerializer.SaveToStream(s, DockSite);
    }

    public T ShowTool<T>() where T : IToolViewModel
    {
        return (T)ShowTool(typeof(T));
    }

    public IToolViewModel ShowTool(Type toolType)
    {
        // The first existing tool that is an instance of the type is reused, so a subclass
        // instance also matches. Otherwise a new one is created from the factory.
        IToolViewModel tool = Tools.FirstOrDefault(toolType.IsInstanceOfType);
        if (tool == null)
        {
            // If the factory result is not a tool, the cast gives null and the visibility and
            // activation step below is skipped.
            tool = viewModelFactory.CreateViewModel(toolType) as IToolViewModel;
            Tools.Add(tool);
        }

        if (tool != null)
        {
            tool.IsVisible = true;
            // The container can be null, for example before the tool has a window, in which case
            // nothing is activated.
            DockSite.ContainerFromToolItem(tool)?.Activate();
        }

        // ActiveContent is set even when the tool was already active. A message goes out only when
        // the value actually changes.
        ActiveContent = tool;

        return tool;
    }

    public IEnumerable<IToolViewModel> GetTools()
    {
        return tools;
    }

    public void ActivateDocument(IDocumentViewModel document)
    {
        ArgumentNullException.ThrowIfNull(document);

        var docWindow = DockSite?.ContainerFromDocumentItem(document);
        docWindow?.Activate();
    }

    public void ActivateToolView(IContentViewModel toolViewModel)
    {
        ArgumentNullException.ThrowIfNull(toolViewModel);

        DockSite.ContainerFromToolItem(toolViewModel)?.Activate();
    }

    public void RegisterToolViewModel<T>()
    {
        // A type that is neither a ToolViewModel nor a DocumentViewModel is created and then
        // dropped. Documents added here skip SetupDocument and activation but still raise
        // DocumentOpenedMessage.
        var viewModel = viewModelFactory.CreateViewModel(typeof(T));

        if (viewModel is ToolViewModel toolViewModel)
            Tools.Add(toolViewModel);

        if (viewModel is DocumentViewModel documentViewModel)
            Documents.Add(documentViewModel);
    }

    private void SetupDocument(IDocumentViewModel document)
    {
        ArgumentNullException.ThrowIfNull(document);

        var docWindow = DockSite?.ContainerFromDocumentItem(document);

        // need to tell the window to layout, so it'll be rendered large enough for rendering of a 3d view on initial open.
        docWindow?.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        // The window is arranged at the size it desired when measured with unlimited space.
        docWindow?.Arrange(new Rect(docWindow.DesiredSize));
        docWindow?.UpdateLayout();
    }

    private void DocumentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action is NotifyCollectionChangedAction.Remove or
            NotifyCollectionChangedAction.Reset)
        {
            // OldItems can be null, so an empty sequence is used instead.
            foreach (var doc in e.OldItems?.OfType<IDocumentViewModel>() ?? Enumerable.Empty<IDocumentViewModel>())
                OnDocumentClosed(doc);
        }

        if (e.Action is NotifyCollectionChangedAction.Add)
        {
            // Only Add publishes an opened message; Replace and Move publish nothing.
            foreach (var doc in e.NewItems.OfType<IDocumentViewModel>())
                OnDocumentOpened(doc);
        }
    }

    private void OnActiveContentChanged(IContentViewModel activatedView, IContentViewModel deactivatedView)
    {
        eventAggregator.Publish(new ActiveViewChangedMessage(activatedView, deactivatedView));
    }

    private void OnActiveDocumentChanged(IDocumentViewModel doc)
    {
        eventAggregator.Publish(new ActiveDocumentChangedMessage(doc));
    }

    private void OnDocumentClosed(IDocumentViewModel doc)
    {
        eventAggregator.Publish(new DocumentClosedMessage(doc));
    }

    private void OnDocumentOpened(IDocumentViewModel doc)
    {
        eventAggregator.Publish(new DocumentOpenedMessage(doc));
    }

    /// <summary>
    /// Handle FocusModeChangedEvent to update UI visibility
    /// </summary>
    /// <param name="event">The FocusModeChangedEvent</param>
    private void HandleFocusModeChanged(FocusModeChangedEvent @event)
    {
        // Focus mode collapses the entire DockSite, hiding documents and tools together.
        if (@event.IsFocusModeActive)
            DockSite.Visibility = Visibility.Collapsed;
        else
            DockSite.Visibility = Visibility.Visible;
    }
}
