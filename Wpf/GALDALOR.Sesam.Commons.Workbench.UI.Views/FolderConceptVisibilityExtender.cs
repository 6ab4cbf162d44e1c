/*
 * Computes a three-state visibility value for a composite concept from the renderable concepts
 * beneath it, and pushes a new value down to every renderable descendant through ViewSettings. The
 * constructor subscribes to visibility, attach, detach and workspace-load messages. The first
 * three handlers act only on concepts below this extender's concept and trigger a debouncer, which
 * recomputes ShowVisibilityStatus and raises IsVisible. Setting IsVisible writes to the
 * descendants first, then walks up the ancestors so their extenders re-read the new state. Cleanup
 * unsubscribes the tokens gathered in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using OBBEBEX.Sigma.ConceptCore.ViewSettings;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
  public class FolderConceptVisibilityExtender : ConceptViewModelExtender
  {
    /// <summary>
    /// Collapses bursts of triggers from the message handlers into a call of
    /// ProcessFoldersVisibilityDebouncedChange.
    /// </summary>
    private readonly Debouncer foldersVisibilityStateDebouncer;
    private readonly IEventAggregator eventAggregator;
    /// <summary>
    /// Kept so that Cleanup can unsubscribe each handler.
    /// </summary>
    private readonly List<SubscriptionToken> subscriptionTokens;
    private bool showVisibilityStatus;

    public FolderConceptVisibilityExtender(ConceptViewModel owner, ILocalizationService localizationService,
      IEventAggregator eventAggregator) : base(owner, localizationService)
    {
      this.eventAggregator = eventAggregator;

      // Runs before any subscription, so the status is set from the start rather than waiting for
      // the first message.
      UpdateShowVisibilityStatus();

      foldersVisibilityStateDebouncer = new Debouncer(ProcessFoldersVisibilityDebouncedChange, 200);

      subscriptionTokens =
      [
        this.eventAggregator.Subscribe<ConceptVisibilityChangedMessage>(UpdateVisibilityStateOnConceptVisibilityChanged),
        this.eventAggregator.Subscribe<WorkspaceObjectAttachedMessage>(UpdateVisibilityStateOnConceptAttached),
        this.eventAggregator.Subscribe<WorkspaceObjectDetachedMessage>(UpdateVisibilityStateOnConceptDetached),
        this.eventAggregator.Subscribe<WorkspaceLoadedMessage>(_ => { UpdateShowVisibilityStatus(); })
      ];
    }

    #region Overrides

    public override bool? IsVisible
    {
      get
      {
        // Leaf concepts and views without settings report false rather than null.
        if (ViewSettings == null || Concept is not CompositeConcept compositeConcept)
        {
          return false;
        }

        var renderableDescendants = GetRenderableDescendants(compositeConcept);

        return DetermineVisibilityState(renderableDescendants);
      }
      set
      {
        if (ViewSettings == null || Concept is not CompositeConcept compositeConcept)
        {
          return;
        }

        // Descendants are written first so that the ancestors notified next read the updated
        // state.
        PropagateVisibilityToDescendants(compositeConcept, value);
        UpdateVisibilityStateInUiHierarchy(compositeConcept);
      }
    }
    public override bool IsVisibilityEnabled => ViewSettings != null;

    public override bool IsVisibilityStatusVisible => ShowVisibilityStatus;

    public bool ShowVisibilityStatus
    {
      get => showVisibilityStatus;
      set => SetValue(ref showVisibilityStatus, value);
    }

    public string VisibilityDisabledToolTip => ViewSettings != null
      ? this.GetLocalizedString(LocalizationKeys.VisibilityDisabledToolTip)
      : null;

    public ViewSetting ViewSettings => Owner.BrowserViewModel.ViewSettings;

    public override void HandleActiveConceptChanged()
    {
      RaisePropertyChanged(nameof(IsVisible));
      RaisePropertyChanged(nameof(IsVisibilityEnabled));
    }

    public override void Cleanup()
    {
      base.Cleanup();

      foreach (var subscriptionToken in subscriptionTokens)
      {
        eventAggregator.Unsubscribe(subscriptionToken);
      }
    }

    #endregion

    #region Visibility/ConceptCore/Load

    private void ProcessFoldersVisibilityDebouncedChange()
    {
      UpdateShowVisibilityStatus();

      RaisePropertyChanged(nameof(IsVisible));
    }

    /// <summary>
    /// True when Concept itself or any concept beneath it is renderable.
    /// </summary>
    private void UpdateShowVisibilityStatus() => ShowVisibilityStatus = GetFirstRenderableDescendant(Concept) != null;

    /// <summary>
    /// Empty gives false, any half-visible gives null, all visible gives true, and a mix gives
    /// null. For example, with two visible and one hidden, not all are visible but some are, so the
    /// result is null; with none visible it is false.
    /// </summary>
    private bool? DetermineVisibilityState(List<Concept> renderableDescendants)
    {
      if (renderableDescendants.Count == 0)
      {
        return false;
      }

      if (renderableDescendants.Any(ViewSettings.IsConceptHalfVisible))
      {
        return null;
      }

      if (renderableDescendants.All(ViewSettings.IsConceptVisible))
      {
        return true;
      }

      return renderableDescendants.Any(ViewSettings.IsConceptVisible) ? null : false;
    }

    private void PropagateVisibilityToDescendants(CompositeConcept compositeConcept, bool? value)
    {
      // A composite that is itself renderable gets no propagation here.
      if (compositeConcept is IRenderable)
      {
        return;
      }

      // A null value toggles from the current computed state: fully visible becomes Hidden, and
      // anything else (false or mixed) becomes Visible. IsVisible is read here before any child
      // changes.
      var visibility = !value.HasValue
        ? IsVisible == true ? Visibility.Hidden : Visibility.Visible
        : value.Value
          ? Visibility.Visible
          : Visibility.Hidden;

      ApplyVisibilityToChildren(compositeConcept, visibility);
    }

    private void ApplyVisibilityToChildren(CompositeConcept compositeConcept, Visibility visibility)
    {
      // Depth-first recursion over non-null children. Renderable composites get the visibility
      // themselves and are still descended into. Each SetVisibility call runs inside
      // ExecuteWithUndoRedoSuspend.
      foreach (var child in compositeConcept.Children.Where(child => child != null))
      {
        if (child is IRenderable)
        {
          ViewSettings?.ExecuteWithUndoRedoSuspend(() =>
          {
            ViewSettings?.SetVisibility(child, visibility);
          });
        }

        if (child is CompositeConcept compositeChild)
        {
          ApplyVisibilityToChildren(compositeChild, visibility);
        }
      }
    }

    private void UpdateVisibilityStateInUiHierarchy(Concept conceptNode)
    {
      // Walks from the node itself up through GetParent. Concepts without a view model in the
      // browser tree are skipped, not treated as the end.
      for (Concept current = conceptNode; current != null; current = current.GetParent())
      {
        var viewModel = GetViewModelForConcept(current);
        if (viewModel == null)
        {
          continue;
        }

        foreach (var extender in viewModel.Extenders)
        {
          switch (extender)
          {
            case FolderConceptVisibilityExtender folderVisibilityExtender:
              // Raises IsVisible on the other extender, so that ancestor folders recompute their
              // own three-state value.
              folderVisibilityExtender.RaisePropertyChanged(nameof(IsVisible));
              break;
            case RenderableConceptViewModelExtender renderableConceptViewModelExtender:
              renderableConceptViewModelExtender.HandleActiveConceptChanged();
              break;
          }
        }
      }
    }

    /// <summary>
    /// Null browser or concept yields null; otherwise the whole browser tree is searched from its
    /// root children.
    /// </summary>
    private ConceptViewModel GetViewModelForConcept(Concept concept)
    {
      var browser = Owner.BrowserViewModel;
      return browser == null || concept == null
        ? null
        : FindViewModelForConcept(browser.Children, concept);
    }
    #endregion

    #region Visibility/ConceptCore/Events

    private void UpdateVisibilityStateOnConceptVisibilityChanged(ConceptVisibilityChangedMessage message)
    {
      // Changes outside this extender's subtree are ignored, so only folders containing the
      // concept recompute.
      if (!IsNearestAncestorHandler(message.Concept))
      {
        return;
      }

      foldersVisibilityStateDebouncer.Trigger();
    }

    private void UpdateVisibilityStateOnConceptAttached(WorkspaceObjectAttachedMessage message)
    {
      if (message.WorkspaceObject is not Concept attachedConcept)
      {
        return;
      }

      if (!IsNearestAncestorHandler(attachedConcept))
      {
        return;
      }

      foldersVisibilityStateDebouncer.Trigger();
    }

    private void UpdateVisibilityStateOnConceptDetached(WorkspaceObjectDetachedMessage message)
    {
      if (message.WorkspaceObject is not Concept detachedConcept)
      {
        return;
      }

      if (!IsNearestAncestorHandler(detachedConcept, detachedConcept.GetParent()))
      {
        return;
      }

      // Only two are needed to tell whether the detached concept was the sole renderable one
      // found. For example, [detached] gives false, [] gives false, and [detached, other] gives
      // true. The status is set at once; the debounced recompute follows.
      var firstTwo = GetFirstTwoRenderableDescendants(Concept);

      var isOnlyRenderable = firstTwo.Count == 1 && ReferenceEquals(firstTwo[0], detachedConcept);
      var hasRenderables = firstTwo.Count > 0;

      ShowVisibilityStatus = !isOnlyRenderable && hasRenderables;

      foldersVisibilityStateDebouncer.Trigger();
    }

    /// <summary>
    /// True only when Concept is a strict ancestor of changedConcept: the search starts at the
    /// parent, so the concept itself never matches.
    /// </summary>
    private bool IsNearestAncestorHandler(Concept changedConcept, Concept parent = null)
    {
      var searchStart = parent ?? changedConcept.GetParent();

      for (var current = searchStart; current != null; current = current.GetParent())
      {
        if (ReferenceEquals(current, Concept))
        {
          return true;
        }
      }

      return false;
    }
    #endregion

    #region Visibility/ConceptCore/Descendants

    /// <summary>
    /// Breadth-first walk that includes the start concept itself. A renderable composite with
    /// children is collected but not entered, so its own renderables are not counted separately.
    /// Non-renderable composites are expanded, and null children are skipped.
    /// </summary>
    private static List<Concept> GetRenderableDescendants(Concept concept)
    {
      if (concept == null)
      {
        return [];
      }

      var renderableDescendants = new List<Concept>(128);
      var queue = new Queue<Concept>(32);

      queue.Enqueue(concept);

      while (queue.Count > 0)
      {
        var current = queue.Dequeue();

        if (current is CompositeConcept { Children: not null } and IRenderable)
        {
          renderableDescendants.Add(current);
          continue;
        }

        if (current is IRenderable)
        {
          renderableDescendants.Add(current);
        }

        if (current is not CompositeConcept { Children: not null } compositeConcept)
        {
          continue;
        }

        foreach (var child in compositeConcept.Children)
        {
          if (child != null)
          {
            queue.Enqueue(child);
          }
        }
      }

      return renderableDescendants;
    }

    /// <summary>
    /// Returns the first renderable concept in breadth-first order, which may be the start concept;
    /// null if none exists.
    /// </summary>
    private static Concept GetFirstRenderableDescendant(Concept concept)
    {
      if (concept == null)
      {
        return null;
      }

      var queue = new Queue<Concept>(32);
      queue.Enqueue(concept);

      while (queue.Count > 0)
      {
        var current = queue.Dequeue();

        if(current is IRenderable)
        {
          return current;
        }

        if (current is not CompositeConcept { Children: not null } compositeConcept)
        {
          continue;
        }

        foreach (var child in compositeConcept.Children)
        {
          if (child != null)
          {
            queue.Enqueue(child);
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Unlike GetRenderableDescendants, this walk also enters renderable composites, and it stops
    /// as soon as two renderable concepts are found.
    /// </summary>
    private static List<Concept> GetFirstTwoRenderableDescendants(Concept concept)
    {
      if (concept == null)
      {
        return [];
      }

      var firstTwo = new List<Concept>(2);
      var queue = new Queue<Concept>(16);

      queue.Enqueue(concept);

      while (queue.Count > 0 && firstTwo.Count < 2)
      {
        var current = queue.Dequeue();

        if (current is IRenderable)
        {
          firstTwo.Add(current);
          if (firstTwo.Count == 2)
          {
            return firstTwo;
          }
        }

        if (current is not CompositeConcept { Children: not null } compositeConcept)
        {
          continue;
        }

        foreach (var child in compositeConcept.Children)
        {
          if (child != null)
          {
            queue.Enqueue(child);
          }
        }
      }

      return firstTwo;
    }
    /// <summary>
    /// Depth-first search by reference; returns the first view model whose Concept is the same
    /// instance, or null.
    /// </summary>
    private static ConceptViewModel FindViewModelForConcept(IEnumerable<ConceptViewModel> viewModels, Concept concept)
    {
      foreach (var viewModel in viewModels)
      {
        if (ReferenceEquals(viewModel.Concept, concept))
        {
          return viewModel;
        }

        var nestedMatch = FindViewModelForConcept(viewModel.Children, concept);
        if (nestedMatch != null)
        {
          return nestedMatch;
        }
      }

      return null;
    }

    #endregion

    #region Nested type: LocalizationKeys

    private enum LocalizationKeys
    {
      VisibilityDisabledToolTip
    }

    #endregion
  }
}
