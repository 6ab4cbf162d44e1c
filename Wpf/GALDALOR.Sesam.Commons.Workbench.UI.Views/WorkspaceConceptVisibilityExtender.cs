/*
 * Aggregates visibility for a workspace concept from the folder visibility extenders and the
 * plots-folder extender found among the browser's children when a workspace loads. IsVisible
 * combines their states into true, false or null. Setting IsVisible shows or hides everything in
 * ViewSetting and forwards the value to the plots extender. Visibility-change and attach or detach
 * messages only trigger debouncers, whose callbacks re-raise IsVisible; the attach and detach path
 * first recomputes ShowVisibilityStatus from whether any renderable descendant remains. Nothing is
 * reported until OnWorkspaceLoaded has filled the extender list, and Cleanup unsubscribes and
 * cancels both debouncers.
 */
using OBBEBEX.Sigma.ConceptCore.ViewSettings;

using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views;

/// <summary>
/// ViewModel for Workspace visibility extender
/// </summary>
public class WorkspaceConceptVisibilityExtender : ConceptViewModelExtender
{
    /// <summary>
    /// Filled only by OnWorkspaceLoaded; while it is empty, IsVisible returns false.
    /// </summary>
    private readonly List<FolderConceptVisibilityExtender> _folderConceptVisibilityExtenders = [];
    /// <summary>
    /// Turns bursts of ConceptVisibilityChangedMessage into a single IsVisible notification.
    /// </summary>
    private readonly Debouncer _foldersVisibilityStateDebouncer;
    /// <summary>
    /// Shared by attach and detach messages so that both lead to one status recomputation.
    /// </summary>
    private readonly Debouncer _workspaceVisibilityStatusUpdateDebouncer;
    private readonly IEventAggregator _eventAggregator;
    private readonly List<SubscriptionToken> _subscriptionTokens;
    /// <summary>
    /// Extender of the child item whose concept is a PlotsFolder; null until a workspace load finds
    /// one.
    /// </summary>
    private PlottableConceptViewModelExtender _plottableConceptVisibilityExtender;
    private bool _showVisibilityStatus;
    
    private enum LocalizationKeys
    {
        VisibilityDisabledToolTip
    }

    public WorkspaceConceptVisibilityExtender(
        ConceptViewModel owner,
        ILocalizationService localizationService,
        IEventAggregator eventAggregator)
        : base(owner, localizationService)
    {
        _eventAggregator = eventAggregator;
        _foldersVisibilityStateDebouncer = new Debouncer(ProcessFoldersVisibilityDebouncedChange, 200, 250);
        _workspaceVisibilityStatusUpdateDebouncer = new Debouncer(ProcessWorkspaceVisibilityDebouncedChange, 200);

        _subscriptionTokens =
        [
            _eventAggregator.Subscribe<ConceptVisibilityChangedMessage>(UpdateVisibilityStateOnConceptVisibilityChanged),
            _eventAggregator.Subscribe<WorkspaceLoadedMessage>(OnWorkspaceLoaded),
            _eventAggregator.Subscribe<WorkspaceObjectAttachedMessage>(UpdateVisibilityStateOnConceptAttached),
            _eventAggregator.Subscribe<WorkspaceObjectDetachedMessage>(UpdateVisibilityStateOnConceptDetached),
        ];
    }

    public override bool? IsVisible
    {
        get
        {

            // Non-composite concepts, and workspaces not yet scanned by OnWorkspaceLoaded, report
            // false.
            if (Concept is not CompositeConcept || _folderConceptVisibilityExtenders.Count == 0)
                return false;

            bool? plotVisibility = GetPlotVisibility();

            // Without a ViewSetting only the plots state counts, which is false when the plots
            // extender is absent or hides its status.
            if (ViewSettings is null)
                return plotVisibility;

            bool? folderVisibility = GetFolderVisibility();

            // The folder state is used alone unless the plots extender shows status; for example
            // folders true and plots false combine to null.
            return !(_plottableConceptVisibilityExtender?.ShowVisibilityStatus ?? false)
                ? folderVisibility
                : CombineVisibilities(folderVisibility, plotVisibility);
        }

        set
        {
            if (Concept is not CompositeConcept)
            {
                return;
            }

            // Null counts as false here, so setting the indeterminate value hides everything.
            if (value ?? false)
                ViewSettings?.ShowAll();
            else
                ViewSettings?.HideAll();

            // The plots extender is driven only when it shows status, which is the same condition
            // under which IsVisible reads its state.
            if (_plottableConceptVisibilityExtender is {ShowVisibilityStatus: true })
                _plottableConceptVisibilityExtender.IsVisible = value;
        }
    }

    /// <summary>
    /// Enabled when either source of state exists: a ViewSetting or a plots extender that reports
    /// status.
    /// </summary>
    public override bool IsVisibilityEnabled => ViewSettings is not null || _plottableConceptVisibilityExtender?.ShowVisibilityStatus == true;

    public override bool IsVisibilityStatusVisible => ShowVisibilityStatus;

    public bool ShowVisibilityStatus
    {
        // True when the workspace itself was found to hold renderable content or when the plots
        // extender reports status.
        get => _showVisibilityStatus || _plottableConceptVisibilityExtender?.ShowVisibilityStatus == true;
        set => SetValue(ref _showVisibilityStatus, value);
    }

    public string VisibilityDisabledToolTip
    {
        get
        {
            return ViewSettings is null ? null : this.GetLocalizedString(LocalizationKeys.VisibilityDisabledToolTip);
        }
    }

    public ViewSetting ViewSettings => Owner.BrowserViewModel.ViewSettings;

    public override void HandleActiveConceptChanged()
    {
        RaisePropertyChanged(nameof(ShowVisibilityStatus));
        RaisePropertyChanged(nameof(IsVisible));
        RaisePropertyChanged(nameof(IsVisibilityEnabled));
    }

    public override void Cleanup()
    {
        base.Cleanup();
        
        foreach (SubscriptionToken token in _subscriptionTokens)
        {
            _eventAggregator.Unsubscribe(token);
        }

        // Pending debounced work is cancelled along with the subscriptions.
        _foldersVisibilityStateDebouncer.Cancel();
        _workspaceVisibilityStatusUpdateDebouncer.Cancel();
    }

    /// <summary>
    /// Equal definite states pass through, and any mismatch or null gives null; for example folder
    /// true with plot false gives null, and folder false with plot null also gives null.
    /// </summary>
    private static bool? CombineVisibilities(bool? folderVisibility, bool? plotVisibility)
    {
        return folderVisibility switch
        {
            true when plotVisibility is true => true,
            false when plotVisibility is false => false,
            _ => folderVisibility != false || plotVisibility != false ? null : false
        };
    }

    /// <summary>
    /// Breadth-first search that also tests the start concept and returns the shallowest
    /// IRenderable, skipping null children; a null input gives null.
    /// </summary>
    private static Concept GetFirstRenderableDescendant(Concept concept)
    {
        if (concept is null)
        {
            return null;
        }

        // BFS over the concept tree.
        var queue = new Queue<Concept>(capacity: 128);
        queue.Enqueue(concept);

        while (queue.Count > 0)
        {
            Concept current = queue.Dequeue();

            if (current is IRenderable)
            {
                return current;
            }

            if (current is CompositeConcept composite)
            {
                foreach (Concept child in composite.Children.Where(c => c is not null))
                {
                    queue.Enqueue(child);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Depth-first search over composite children only; unlike GetFirstRenderableDescendant it does
    /// not test the root itself.
    /// </summary>
    private static bool HasAnyRenderableDescendant(CompositeConcept root)
    {
        if (root is null)
        {
            return false;
        }

        // DFS, fewer queue allocations, deeper instructions
        var stack = new Stack<CompositeConcept>(capacity: 32);
        stack.Push(root);

        while (stack.Count > 0)
        {
            CompositeConcept current = stack.Pop();

            foreach (Concept child in current.Children)
            {
                if (child is IRenderable)
                {
                    return true;
                }

                if (child is CompositeConcept childComposite)
                {
                    stack.Push(childComposite);
                }
            }
        }

        return false;
    }

    private bool? GetFolderVisibility()
    {
        // Only extenders that show status take part in the vote.
        List<FolderConceptVisibilityExtender> statusExtenders = 
            _folderConceptVisibilityExtenders
            .Where(e => e.ShowVisibilityStatus)
            .ToList();

        // If there are no extenders to report status for, we treat it as hidden
        if (statusExtenders.Count == 0)
        {
            return false;
        }

        // Check if all reporting extenders are visible (true)
        if (statusExtenders.All(e => e.IsVisible == true))
        {
            return true; 
        }

        // Check if any reporting extender has a mixed visibility state
        if (statusExtenders.Any(e => e.IsVisible == null || e.IsVisible == true))
        {
            return null; 
        }

        // Otherwise, if all extenders are strictly false (user hidden)
        return false; 
    }

    private bool? GetPlotVisibility()
    {
        // An absent plots extender, or one that hides its status, counts as hidden.
        if (!(_plottableConceptVisibilityExtender?.ShowVisibilityStatus ?? false))
        {
            return false;
        }

        return _plottableConceptVisibilityExtender.IsVisible;
    }

    /// <summary>
    /// Use to execute logic when a workspace is loaded.
    /// Eg. extenders that is loaded with workspace specific logic.
    /// </summary>
    private void OnWorkspaceLoaded(WorkspaceLoadedMessage message)
    {
        // Finds the browser's child item for this concept; the extenders of that item's children
        // are the ones scanned below.
        ConceptViewModel browserViewModel = Owner.BrowserViewModel.Children.FirstOrDefault(c => c.Concept == Concept);
        if (browserViewModel is null)
        {
            return;
        }

        foreach (ConceptViewModel conceptViewModel in browserViewModel.Children)
        {
            foreach (ConceptViewModelExtender extender in conceptViewModel.Extenders)
            {
                switch (extender)
                {
                    // Every folder extender is appended, while a plottable extender is kept only
                    // when its concept is a PlotsFolder, and the last match wins.
                    case FolderConceptVisibilityExtender folderConceptVisibilityExtender:
                        _folderConceptVisibilityExtenders.Add(folderConceptVisibilityExtender);
                        break;
                    case PlottableConceptViewModelExtender plottableConceptVisibilityExtender
                        when extender.Concept is PlotsFolder:
                        _plottableConceptVisibilityExtender = plottableConceptVisibilityExtender;
                        break;
                }
            }
        }

        // Status shows only when the workspace or something under it is renderable; the
        // notifications then refresh bindings against the newly found extenders.
        ShowVisibilityStatus = GetFirstRenderableDescendant(Concept) is not null;
        HandleActiveConceptChanged();
    }

    private void ProcessFoldersVisibilityDebouncedChange()
    {
        RaisePropertyChanged(nameof(IsVisible));
    }

    private void ProcessWorkspaceVisibilityDebouncedChange()
    {
        // Attaching or detaching can add or remove the last renderable content, so status is
        // recomputed before IsVisible is re-raised.
        ShowVisibilityStatus = HasAnyRenderableDescendant((CompositeConcept)Concept);
        RaisePropertyChanged(nameof(IsVisible));
    }

    private void UpdateVisibilityStateOnConceptVisibilityChanged(ConceptVisibilityChangedMessage message)
    {
        // Each message only triggers the debouncer; IsVisible is raised when its callback runs.
        _foldersVisibilityStateDebouncer.Trigger();
    }

    private void UpdateVisibilityStateOnConceptAttached(WorkspaceObjectAttachedMessage message)
    {
        _workspaceVisibilityStatusUpdateDebouncer.Trigger();
    }

    private void UpdateVisibilityStateOnConceptDetached(WorkspaceObjectDetachedMessage message)
    {
        _workspaceVisibilityStatusUpdateDebouncer.Trigger();
    }
}
