/*
 * Adds a three-state visibility (visible, hidden, mixed as null) to concept view models in a
 * browser tree, for plot folders, plottables and their parts. Reading a visibility combines the
 * IsVisible flags of parts. For folders, only plottables that have an open document are counted.
 * Writing a visibility pushes the flag down to every part. After a change, the code walks up the
 * parent concepts, finds each one's view model by searching the browser tree, and asks its
 * extenders to raise IsVisible and ShowVisibilityStatus again. The constructor subscribes to
 * events, and Cleanup must release those subscriptions.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
	public class PlottableConceptViewModelExtender : ConceptViewModelExtender
	{
		private readonly IEventAggregator                     eventAggregator;
		/// <summary>
		/// Tokens for the event-aggregator subscriptions made in the constructor; Cleanup
		/// unsubscribes each of them.
		/// </summary>
		private readonly List<SubscriptionToken>              subscriptionTokens;
		private readonly IViewManager                                        viewManager;
		/// <summary>
		/// Children of a composite plottable whose changes are watched; stays null for any other
		/// concept, and Cleanup sets it back to null after detaching.
		/// </summary>
		private          RelationalList<Concept>                             plottableChildrenCollection;
		public PlottableConceptViewModelExtender(
			ConceptViewModel     owner
		  , ILocalizationService localizationService
		  , IEventAggregator     eventAggregator
		  , IViewManager         viewManager
		  ) : base(owner, localizationService)
		{
			{
				this.viewManager     = viewManager;
				this.eventAggregator = eventAggregator;
			}
			subscriptionTokens = new List<SubscriptionToken>();
			// Only plot folders react to closed documents, because a folder's visibility depends
			// on which plottables are currently open.
			if (Concept is PlotsFolder)
			{
				subscriptionTokens.Add(this.eventAggregator.Subscribe<DocumentClosedMessage>(UpdateVisibilityStatusAfterDocumentClose));
			}

			if (Concept is IPlottable plottable)
			{
				// A composite plottable watches additions and removals of its children and
				// property changes of its parts, so its mixed state stays current.
				if (plottable is CompositeConcept comp)
				{
					plottableChildrenCollection = comp.Children;
					plottableChildrenCollection.CollectionChanged += OnPlottableChildrenChanged;
					subscriptionTokens.Add(this.eventAggregator.Subscribe<PropertyChangedMessage>(OnPlottablePartPropertyChanged));
				}
			}
		}
		/// <summary>
		/// Null means mixed: some parts are visible and some are hidden.
		/// </summary>
		public override bool? IsVisible
		{
			get { return GetVisibilityForConcept(); }
			set
			{
				// A null value is treated as hidden, because SetVisibilityForConcept compares with
				// true.
				SetVisibilityForConcept(value);
				RaisePropertyChanged(nameof(this.IsVisible));
			}
		}

		public override bool IsVisibilityStatusVisible => ShowVisibilityStatus;

		/// <summary>
		/// ShouldShowVisibilityControls returns null for a concept of none of the handled kinds,
		/// and this shows as false.
		/// </summary>
		public bool ShowVisibilityStatus => ShouldShowVisibilityControls() ?? false;

		public override void Cleanup()
		{
			base.Cleanup();

			foreach (var subscriptionToken in subscriptionTokens)
			{
				eventAggregator.Unsubscribe(subscriptionToken);
			}
			if (plottableChildrenCollection is not null)
			{
				plottableChildrenCollection.CollectionChanged -= OnPlottableChildrenChanged;
			}

			plottableChildrenCollection = null;
		}

		/// <summary>
		/// Called through NotifyExtendersOfActiveConceptChange whenever a related concept's
		/// visibility may have changed.
		/// </summary>
		public override void HandleActiveConceptChanged()
		{
			RaisePropertyChanged(nameof(this.ShowVisibilityStatus));
			RaisePropertyChanged(nameof(this.IsVisible));
		}

		public override void HandleConceptPropertyChanged(PropertyChangedMessage message)
		{
			if (Concept is IPlottablePart && message.PropertyName == nameof(IsVisible))
			{
				RaisePropertyChanged(nameof(this.IsVisible));
			}
		}

		/// <summary>
		/// Returns true as soon as a composite plottable child, here or in any nested subfolder,
		/// has an open document; non-composite plottables are skipped.
		/// </summary>
		private static bool ShouldShowVisibilityForPlotsFolder(PlotsFolder plotFolder, IDocumentViewModel[] openedDocs)
		{
			if (plotFolder.Children.Count == 0)
				return false;

			foreach (var child in plotFolder.Children)
			{
				if (child is IPlottable plottable)
				{
					if (plottable is not CompositeConcept comp)
					{
						continue;
					}
					if (openedDocs.Any(doc => doc.Concept == comp))
					{
						return true;
					}
				}

				if (child is PlotsFolder plotFolderChild && ShouldShowVisibilityForPlotsFolder(plotFolderChild, openedDocs))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Example: parts visible and hidden give null, all hidden give false, all visible give
		/// true, and no parts give false. Children that are not IPlottablePart are ignored.
		/// </summary>
		private static bool? GetPlottableVisibility(IPlottable plottable)
		{
			if (plottable is not CompositeConcept comp)
			{
				// No children, so it cannot be visible 
				return false;
			}

			var atLeastOneChildIsVisible = false;
			var allChildrenVisible = true;
			foreach (var child in comp.Children)
			{
				if (child is IPlottablePart part)
				{
					if (part.IsVisible)
						atLeastOneChildIsVisible = true;
					else
					{
						allChildrenVisible = false;
						// Stops early once both a visible part and a hidden part have been seen,
						// since the result can only be mixed.
						if (atLeastOneChildIsVisible)
							return null;
					}
				}
			}

			if (!atLeastOneChildIsVisible)
				return false;
			return allChildrenVisible ? true : null;
		}

		private static bool GetPlottablePartVisibility(IPlottablePart part)
		{
			return part.IsVisible;
		}

		/// <summary>
		/// Combines the states of open plottable children and of subfolders that counted at least
		/// one state. A subfolder with a count of 0 has nothing open beneath it, so it does not
		/// pull the result towards hidden.
		/// </summary>
		private static VisibilityResult GetPlotsFolderVisibility(PlotsFolder plotFolder, List<IDocumentViewModel> openedPlottableDocumentViewModels)
		{
			if (plotFolder.Children.Count == 0)
			{
				return new VisibilityResult(VisibilityState: false, VisibilityStateCount: 0);
			}

			var visibilityStates = new List<bool?>();

			foreach (var child in plotFolder.Children)
			{
				if (child is IPlottable childPlottable && openedPlottableDocumentViewModels.Any(doc => doc.Concept == childPlottable))
				{
					var plottableState = GetPlottableVisibility(childPlottable);
					visibilityStates.Add(plottableState);
				}
				else if (child is PlotsFolder childPlotsFolder)
				{
					var plotsFolderResult = GetPlotsFolderVisibility(childPlotsFolder, openedPlottableDocumentViewModels);
					if (plotsFolderResult.VisibilityStateCount > 0)
					{
						visibilityStates.Add(plotsFolderResult.VisibilityState);
					}
				}
			}

			var visibleCount = visibilityStates.Count(v => v ?? false);
			var partiallyVisibleCount = visibilityStates.Count(v => !v.HasValue);

			// The && binds first: the result is false when nothing was counted or when every state
			// is false, for example [false, false].
			if (visibilityStates.Count == 0 || visibleCount == 0 && partiallyVisibleCount == 0)
			{
				return new VisibilityResult(VisibilityState: false, VisibilityStateCount: visibilityStates.Count);
			}

			// Any hidden or mixed state alongside a visible one gives mixed, for example [true,
			// false] or [true, null] both give null.
			if (visibleCount != visibilityStates.Count)
			{
				return new VisibilityResult(VisibilityState: null, VisibilityStateCount: visibilityStates.Count);
			}

			return new VisibilityResult(VisibilityState: true, VisibilityStateCount: visibilityStates.Count);
		}

		private static void NotifyExtendersOfActiveConceptChange(ConceptViewModel viewModel)
		{
			foreach (var extender in viewModel.Extenders)
			{
				// Null extenders are skipped.
				extender?.HandleActiveConceptChanged();
			}
		}

		/// <summary>
		/// Depth-first search over the view model tree that returns the first view model whose
		/// Concept equals the given one. Returns null if none matches or if the tree is null.
		/// </summary>
		private static ConceptViewModel FindViewModelForConceptRecursive(Concept concept, IEnumerable<ConceptViewModel> viewModels)
		{
			if (viewModels == null)
				return null;
			foreach (var viewModel in viewModels)
			{
				if (viewModel.Concept == concept)
					return viewModel;
				var result = FindViewModelForConceptRecursive(concept, viewModel.Children);
				if (result != null)
				{
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// VisibilityStateCount is the number of child states that went into VisibilityState.
		/// </summary>
		private record VisibilityResult
		{
			public VisibilityResult(bool? VisibilityState, int VisibilityStateCount)
			{
				this.VisibilityState = VisibilityState;
				this.VisibilityStateCount = VisibilityStateCount;
			}

			public bool? VisibilityState { get; init; }

			public int VisibilityStateCount { get; init; }
		}

		/// <summary>
		/// Queried fresh on each call, so it reflects documents opened or closed since the last
		/// call.
		/// </summary>
		List<IDocumentViewModel> GetOpenedPlottables()
		{
			return viewManager.GetDocuments().Where(d => d.Concept is IPlottable).ToList();
		}

		/// <summary>
		/// Reacts only to IsVisible changes of a direct child part of this concept. It refreshes
		/// the owner's extenders, then every ancestor's extenders.
		/// </summary>
		private void OnPlottablePartPropertyChanged(PropertyChangedMessage message)
		{
			if (message.PropertyName != nameof(IsVisible))
				return;
			if (message.Source is not IPlottablePart part || part is not Concept concept)
				return;
			if (concept.GetParent() != Concept)
				return;
			NotifyExtendersOfActiveConceptChange(Owner);
			if (Concept is { } excludedConcept)
			{
				UpdateVisibilityStateForAncestors(excludedConcept);
			}
		}

		private void OnPlottableChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Move and Replace are ignored, since they do not change which parts exist.
			if (e.Action == NotifyCollectionChangedAction.Add ||
					e.Action == NotifyCollectionChangedAction.Remove ||
					e.Action == NotifyCollectionChangedAction.Reset)
			{
				NotifyExtendersOfActiveConceptChange(Owner);
				if (Concept is { } excludedConcept)
				{
					UpdateVisibilityStateForAncestors(excludedConcept);
				}
			}
		}
		/// <summary>
		/// Closing a plottable document can change what counts for this folder and for all folders
		/// below it, so both directions are refreshed.
		/// </summary>
		private void UpdateVisibilityStatusAfterDocumentClose(DocumentClosedMessage message)
		{
			if (message.Document.Concept is not IPlottable || Concept is not PlotsFolder)
				return;

			UpdateVisibilityStateForDescendants(Concept);
			UpdateVisibilityStateForAncestors(Concept);
		}

		/// <summary>
		/// Only extenders of this type are refreshed. The method then recurses through GetChildren,
		/// skipping children that are not Concept.
		/// </summary>
		private void UpdateVisibilityStateForDescendants(Concept concept)
		{
			if (concept == null)
				return;

			var viewModel = FindViewModelForConcept(concept);
			if (viewModel != null)
			{
				foreach (var extender in viewModel.Extenders)
				{
					if (extender is PlottableConceptViewModelExtender plotViewModelExtender)
					{
						plotViewModelExtender.RaisePropertyChanged(nameof(ShowVisibilityStatus));
						plotViewModelExtender.RaisePropertyChanged(nameof(IsVisible));
					}
				}
			}

			if (concept is CompositeConcept compConcept)
			{
				foreach (var child in compConcept.GetChildren())
				{
					if (child is Concept childConcept)
					{
						UpdateVisibilityStateForDescendants(childConcept);
					}
				}
			}
		}

		/// <summary>
		/// Excluded kinds get false. Otherwise a folder is checked with
		/// ShouldShowVisibilityForPlotsFolder, a plottable by its own open document, and a part by
		/// its parent's open document. Cases are tested in order, so a concept of several kinds
		/// takes the first matching case.
		/// </summary>
		private bool? ShouldShowVisibilityControls()
		{
			if (Concept is IExecutable or IConceptWithoutVisibilityControl)
				return false;

			IDocumentViewModel[] openedDocs = viewManager.GetDocuments().ToArray();

			switch (Concept)
			{
				case PlotsFolder plotFolder:
					return ShouldShowVisibilityForPlotsFolder(plotFolder, openedDocs);

				case IPlottable plottable:
					return openedDocs.Any(od => od.Concept == plottable);

				case IPlottablePart partOfPlottable:
					var plotPart = partOfPlottable as Concept;
					return plotPart != null && openedDocs.Any(od => od.Concept == plotPart.GetParent());
			}
			return null;
		}

		private bool? GetVisibilityForConcept()
		{
			// The case order matches ShouldShowVisibilityControls, so a concept is judged as the
			// same kind in both methods.
			switch (Concept)
			{
				case PlotsFolder plotFolder:
					var openedDocs = GetOpenedPlottables();
					var result = GetPlotsFolderVisibility(plotFolder, openedDocs);
					return result.VisibilityState;

				case IPlottable plottable:
					return GetPlottableVisibility(plottable);

				case IPlottablePart part:
					return GetPlottablePartVisibility(part);

				default:
					return false;
			}
		}

		private void SetVisibilityForConcept(bool? value)
		{
			// Other concept kinds are left unchanged.
			switch (Concept)
			{
				case PlotsFolder plotFolder:
					SetPlotsFolderVisibility(plotFolder, value == true);
					break;
				case IPlottable plottable:
					SetPlottableVisibility(plottable, value == true);
					break;
				case IPlottablePart part:
					SetPlottablePartVisibility(part, value == true);
					break;
			}
		}

		private void SetPlotsFolderVisibility(PlotsFolder plotFolder, bool isVisible)
		{
			// Only plottables with an open document change, matching how GetPlotsFolderVisibility
			// counts them. Each recursive call queries the open documents again.
			var openedDocs = GetOpenedPlottables();

			foreach (var child in plotFolder.Children)
			{
				if (child is IPlottable plottable)
				{
					if (openedDocs.Any(d => d.Concept == plottable))
					{
						SetPlottableVisibility(plottable, isVisible);
					}
				}
				else if (child is PlotsFolder childFolder)
				{
					SetPlotsFolderVisibility(childFolder, isVisible);
				}
			}
		}

		private void SetPlottableVisibility(IPlottable plottable, bool isVisible)
		{
			var parts = plottable.GetChildren();
			foreach (var part in parts)
			{
				// Children that are not parts are skipped.
				if (part is IPlottablePart innerPart)
				{
					SetPlottablePartVisibility(innerPart, isVisible);
				}
			}
		}

		/// <summary>
		/// After setting the flag, this refreshes the part's own view model and then every
		/// ancestor. Setting a folder or a plottable therefore walks the ancestors once per part.
		/// </summary>
		private void SetPlottablePartVisibility(IPlottablePart part, bool isVisible)
		{
			part.IsVisible = isVisible;

			if (part is Concept concept)
			{
				var owningViewModel = FindViewModelForConceptRecursive(concept, Owner.BrowserViewModel?.Children);
				if (owningViewModel != null)
				{
					NotifyExtendersOfActiveConceptChange(owningViewModel);
				}

				UpdateVisibilityStateForAncestors(concept);
			}
		}

		/// <summary>
		/// Walks up to the root. An ancestor without a view model in the browser tree is skipped,
		/// but the walk goes on.
		/// </summary>
		private void UpdateVisibilityStateForAncestors(Concept concept)
		{
			while (true)
			{
				var parentConcept = concept.GetParent();

				if (parentConcept is null)
				{
					return;
				}

				var viewModel = FindViewModelForConcept(parentConcept);
				if (viewModel != null)
				{
					NotifyExtendersOfActiveConceptChange(viewModel);
				}

				concept = parentConcept;
			}
		}

		private ConceptViewModel FindViewModelForConcept(Concept concept)
		{
			var rootViewModel = Owner.BrowserViewModel;
			// Returns null when the owner has no browser view model.
			return rootViewModel != null ? FindViewModelForConceptRecursive(concept, rootViewModel.Children) : null;
		}
	}
}
