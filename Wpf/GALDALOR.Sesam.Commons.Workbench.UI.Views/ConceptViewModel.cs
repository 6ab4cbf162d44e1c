/*
 * Wraps a Concept as a node of a WPF browser tree, keeping a lazily built list of child nodes for
 * every child whose type is not marked invisible, plus a filtered subset that the tree displays.
 * The node listens to its concept's children collection, rebuilds matching child nodes on each
 * change and then reapplies the workspace filter. It also subscribes to event-aggregator messages
 * to refresh name, description and error state. Services are reached through Root, which child
 * nodes copy from their parent. Drag and drop checks targets against the concept model, computes
 * insertion indices and forwards moves, copies and links to the concepts.
 */
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PropertyTools;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views {
    /// <summary>
    /// Equality and hashing go through the wrapped Concept, so two distinct view models of the same
    /// concept compare equal through the typed Equals.
    /// </summary>
    public class ConceptViewModel : ObservableObject, ILocalizable, IEquatable<ConceptViewModel>, IDropTarget, IDragSource {

        #region Fields

        /// <summary>
        /// Null is accepted; in that case no subscriptions are made and the token list stays empty.
        /// </summary>
        protected readonly IEventAggregator EventAggregator;

        /// <summary>
        /// Tokens are kept only so Cleanup can unsubscribe every handler the constructor
        /// registered.
        /// </summary>
        private readonly List<SubscriptionToken> subscriptionTokens;

        /// <summary>
        /// Lazily built by AllChildren and holds child nodes regardless of the filter; null until
        /// first accessed.
        /// </summary>
        private ObservableCollection<ConceptViewModel> allChildren;

        /// <summary>
        /// Filtered subset of allChildren that the tree shows; ApplyFilter keeps it in the same
        /// relative order as allChildren.
        /// </summary>
        private ObservableCollection<ConceptViewModel> children;

        private bool isInRenameMode;

        private bool isSelected;

        /// <summary>
        /// While true, HasAnyErrors reports false even if the concept has errors.
        /// </summary>
        private bool isUpdateRequested;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Root is not assigned here, so a node made with only this constructor has no services
        /// until a derived type sets Root.
        /// </summary>
        public ConceptViewModel(Concept concept, IEventAggregator eventAggregator) {
            Concept = concept ?? throw new ArgumentNullException(nameof(concept));
            EventAggregator = eventAggregator;
            subscriptionTokens = new List<SubscriptionToken>();
            if (eventAggregator == null) return;
            subscriptionTokens.Add(eventAggregator.Subscribe<PropertyChangedMessage>(HandleConceptPropertyChanged));
            subscriptionTokens.Add(eventAggregator.Subscribe<ValidationErrorsChangedMessage>(HandleValidationErrorsChanged));
            subscriptionTokens.Add(eventAggregator.Subscribe<ConceptDeletedMessage>(HandleConceptDeleted));
            subscriptionTokens.Add(eventAggregator.Subscribe<ObjectUpdated>(HandleObjectUpdated));
            subscriptionTokens.Add(eventAggregator.Subscribe<ObjectUpdateRequested>(HandleObjectUpdateRequested));
        }

        /// <summary>
        /// Chains to the other constructor first, so subscriptions exist before Parent and Root are
        /// set; every child shares its parent's workspace.
        /// </summary>
        public ConceptViewModel(ConceptViewModel parent, Concept concept, IEventAggregator eventAggregator) : this(concept, eventAggregator) {
            Parent = parent ?? throw new ArgumentNullException(nameof(parent));
            Root = parent.Root;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// These service properties all dereference Root and need it to be set.
        /// </summary>
        public BrowserViewModel BrowserViewModel => Root.GetBrowserViewModel();
        public IBrowserViewFactory BrowserViewFactory => BrowserViewModel?.BrowserViewFactory;

        /// <summary>
        /// Created on demand and filled only by ApplyFilter, so it stays empty until a filter pass
        /// runs.
        /// </summary>
        public ObservableCollection<ConceptViewModel> Children => children ??= new ObservableCollection<ConceptViewModel>();

        public Concept Concept { get; }
        public string Description => Concept.Description?.Trim();
        public IEnumerable<ConceptViewModelExtender> Extenders { get; private set; } = Array.Empty<ConceptViewModelExtender>();

        public bool IsUpdateRequested {
            get => isUpdateRequested;
            set {
                // HasAnyErrors depends on this flag, so its binding is refreshed only when the
                // flag really changes.
                if (SetValue(ref isUpdateRequested, value, nameof(IsUpdateRequested))) {
                    RaisePropertyChanged(nameof(HasAnyErrors));
                }
            }
        }
        public bool HasAnyErrors => !IsUpdateRequested && Concept.HasAnyErrors;

        public bool HasPhysicalDirectory {
            get {
                var path = PhysicalDirectory;
                return string.IsNullOrWhiteSpace(path) == false && System.IO.Directory.Exists(path);
            }
        }

        public System.Windows.Media.ImageSource Icon => Concept == null ? null : IconProvider.GetConceptIcon(Concept.GetType());

        public bool IsActive => BrowserViewModel.ActiveConcept == Concept;

        public bool IsExpanded {
            // Non-composite concepts always report collapsed; the setter still raises the change
            // so bindings re-read false.
            get => Concept is CompositeConcept compositeConcept && compositeConcept.IsExpanded;
            set {
                if (Concept is CompositeConcept compositeConcept) {
                    compositeConcept.IsExpanded = value;
                }

                RaisePropertyChanged(nameof(IsExpanded));
            }
        }

        public bool IsInRenameMode {
            get => isInRenameMode;
            set => SetValue(ref isInRenameMode, value, nameof(IsInRenameMode));
        }

        public bool IsRoot => Parent == null;

        public bool IsSelected {
            get => isSelected;
            set {
                // The browser is notified only on a real change, not when the same value is set
                // again.
                if (SetValue(ref isSelected, value, nameof(IsSelected))) {
                    BrowserViewModel.SelectionChanged();
                }
            }
        }

        public ILocalizationService LocalizationService => Root.GetLocalizationService();
        public IMessageBoxService MessageBoxService => Root.GetMessageBoxService();

        /// <summary>
        /// The setter raises no change itself; the Name notification arrives later through
        /// HandleConceptPropertyChanged when the rename publishes a PropertyChangedMessage.
        /// </summary>
        public string Name {
            get => Concept.Name;
            set {
                // Unchanged names skip the rename call entirely.
                if (string.Equals(Concept.Name, value)) {
                    return;
                }

                try {
                    ScriptingEnvironment.Rename(Concept, value);
                } catch (ConceptException it) {
                    MessageBoxService.Show(
                        this.FormatLocalizedString(LocalizationKeys.InvalidConceptName, it.Message),
                        this.GetLocalizedString(LocalizationKeys.ConceptRenameErrorTitle),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );
                }
            }
        }

        /// <summary>
        /// Null only for root nodes, which makes IsRoot true and disables dragging.
        /// </summary>
        public ConceptViewModel Parent { get; private set; }

        public string PhysicalDirectory => Concept.GetPhysicalPath();

        public WorkspaceViewModel Root { get; protected set; }

        public string ShortConceptPath => Concept?.GetShortConceptPath();

        #endregion

        #region Properties

        protected IList<ConceptViewModel> AllChildren {
            get {
                // Built once and cached; a non-composite concept, or a composite whose type has
                // InvisibleChildrenAttribute, yields a cached empty collection and no collection
                // handler.
                if (allChildren == null) {
                    allChildren = new ObservableCollection<ConceptViewModel>();
                    if (Concept is CompositeConcept compositeConcept && compositeConcept.GetType().GetAttribute<InvisibleChildrenAttribute>() == null) {
                        //Remove event handler first to make sure we don't add it twice.
                        compositeConcept.Children.CollectionChanged -= OnCollectionChanged;
                        compositeConcept.Children.CollectionChanged += OnCollectionChanged;
                        // Children whose type has InvisibleChildAttribute get no node, so indices
                        // in this list can differ from indices in the concept's own children.
                        foreach (var concept in compositeConcept.Children.Where(c => c.GetType().GetAttribute<InvisibleChildAttribute>() == null)) {
                            // Child nodes come from the factory with this node as parent, so they
                            // inherit Root.
                            var viewModel = BrowserViewFactory.CreateConceptViewModel((this), concept);
                            allChildren.Add(viewModel);
                        }
                    }
                }

                return allChildren;
            }
        }

        protected IClipboardService ClipboardService => Root.GetClipboardService();

        protected IObjectFactory ConceptFactory => Root.GetObjectFactory();

        protected IPreferencesService PreferencesService => Root.GetPreferencesService();

        protected IScriptingEnvironment ScriptingEnvironment => Root.GetScriptingEnvironment();

        protected IWorkspaceService WorkspaceService => Root.GetWorkspaceService();

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Recurses into every child node, then drops subscriptions, extenders and the collection
        /// handler so the discarded subtree stops reacting to messages and concept changes.
        /// </summary>
        public void Cleanup() {
            // Uses the full child list when it has been built, otherwise the visible list.
            foreach (var child in allChildren ?? Children) {
                child.Cleanup();
            }

            // If no aggregator was supplied the token list is empty and this loop does nothing.
            foreach (var token in subscriptionTokens) {
                EventAggregator.Unsubscribe(token);
            }

            foreach (var extender in Extenders) {
                extender.Cleanup();
            }

            if (Concept is CompositeConcept concept) {
                concept.Children.CollectionChanged -= OnCollectionChanged;
            }

            // The field stays non-null after clearing, so AllChildren will not rebuild or reattach
            // its handler later.
            allChildren?.Clear();
        }

        public void ActiveConceptChanged() {
            RaisePropertyChanged(nameof(IsActive));
            foreach (var extender in Extenders) {
                extender.HandleActiveConceptChanged();
            }
        }

        /// <summary>
        /// Filters bottom-up: each child filters its own subtree first, so a folder stays visible
        /// whenever any descendant matches even if its own name does not.
        /// </summary>
        public virtual void ApplyFilter() {
            var filter = Root.Filter;

            // This local refers to the visible Children collection, not to the field of the same
            // name.
            var allChildren = Children;
            // Drops visible nodes whose concepts are gone from the full list, for example after a
            // removal.
            foreach (var remove in Children.Where(c => !AllChildren.Contains(c)).ToList()) {
                allChildren.Remove(remove);
            }

            // Counts kept children so far, giving the insertion position that keeps visible order
            // equal to full-list order. Example: full list [A, B, C] with only A and C kept puts C
            // at index 1.
            var index = 0;
            foreach (var child in AllChildren) {
                var mayBeFiltered = true;
                child.ApplyFilter();
                if (child.Children.Count > 0) {
                    mayBeFiltered = false;
                } else {
                    // Matches on either the concept name or its type name, so filtering by a type
                    // name shows every concept of that type.
                    if (IsFilterMatch(filter, child.Name) || IsFilterMatch(filter, child.Concept.GetType().Name)) {
                        mayBeFiltered = false;
                    }
                }

                if (mayBeFiltered) {
                    if (allChildren.Contains(child)) {
                        allChildren.Remove(child);
                    }
                } else {
                    if (allChildren.Contains(child) == false) {
                        allChildren.Insert(index, child);
                    }

                    index++;
                }
            }
        }

        /// <summary>
        /// Breadth-first over the unfiltered AllChildren, so hidden nodes are returned too and each
        /// visited node builds its child list if needed.
        /// </summary>
        public IEnumerable<ConceptViewModel> EnumerateChildren(bool includeThis = true) {
            var queue = new Queue<ConceptViewModel>();
            if (includeThis) {
                queue.Enqueue(this);
            }

            while (queue.Count > 0) {
                var node = queue.Dequeue();
                if (node == null) {
                    continue;
                }

                yield return node;
                foreach (var child in node.AllChildren) {
                    queue.Enqueue(child);
                }
            }
        }

        /// <summary>
        /// Walks the Parent chain from the nearest parent up to the root.
        /// </summary>
        public IEnumerable<ConceptViewModel> EnumerateParents(bool includeThis = false) {
            if (includeThis) {
                yield return this;
            }

            var node = this;
            while (node.Parent != null) {
                yield return node.Parent;
                node = node.Parent;
            }
        }

        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            // The exact type check means an instance of a derived type is unequal here unless it
            // is the same reference.
            if (obj.GetType() != typeof(ConceptViewModel)) {
                return false;
            }

            return Equals((ConceptViewModel)obj);
        }

        public bool Equals(ConceptViewModel other) {
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            // Reference comparison of the wrapped concepts.
            return other.Concept == Concept;
        }

        /// <summary>
        /// Expands every ancestor so this node becomes visible in the tree; the node itself is not
        /// expanded.
        /// </summary>
        public void ExpandParents() {
            foreach (var parent in EnumerateParents()) {
                parent.IsExpanded = true;
            }
        }

        /// <summary>
        /// Searches this node and every descendant in breadth-first order, filtered-out nodes
        /// included.
        /// </summary>
        public ConceptViewModel Find(Func<ConceptViewModel, bool> predicate) => EnumerateChildren().FirstOrDefault(predicate);

        /// <summary>
        /// Depth-first over the visible Children only, unlike EnumerateChildren, so nodes hidden by
        /// the filter are skipped.
        /// </summary>
        public IEnumerable<ConceptViewModel> GetDescendants(bool includeSource = true) {
            if (includeSource) {
                yield return this;
            }

            var stack = new Stack<ConceptViewModel>(Children);
            while (stack.Count > 0) {
                var child = stack.Pop();
                yield return child;
                foreach (var grandchild in child.Children) {
                    stack.Push(grandchild);
                }
            }
        }

        /// <summary>
        /// Replaces the extender set; later Cleanup, active-concept and property messages go to the
        /// new set only.
        /// </summary>
        public void SetExtenders(IEnumerable<ConceptViewModelExtender> theExtenders) {
            Extenders = theExtenders;
        }

        public override int GetHashCode() {
            // Returns zero for a missing concept, matching Equals, which compares concepts.
            if (Concept == null) {
                return 0;
            }

            return Concept.GetHashCode();
        }

        public override string ToString() {
            if (Concept != null) {
                return Concept.GetConceptPath();
            }

            return base.ToString();
        }

        #endregion

        #region Private Methods

        private void HandleValidationErrorsChanged(ValidationErrorsChangedMessage message) {
            // The source's ancestors are taken with argument true; sources that are not relational
            // objects give an empty list and change nothing.
            var ancestors = (message.Source as IRelationalObject)?.GetAncestors(true) ?? Array.Empty<IRelationalObject>();
            RefreshErrorStateOfAncestors(ancestors);
        }

        private void HandleConceptDeleted(ConceptDeletedMessage message) {
            // After a deletion, the former parent's ancestor chain is refreshed so error markers
            // up the tree can clear.
            var ancestors = message.Parent?.GetAncestors(true) ?? Array.Empty<IRelationalObject>();
            RefreshErrorStateOfAncestors(ancestors);
        }

        private void RefreshErrorStateOfAncestors(IEnumerable<IRelationalObject> ancestors) {
            // Every node receives every message, so each node checks whether its own concept is in
            // the chain before raising.
            if (ancestors.Any(a => a == Concept)) RaisePropertyChanged(nameof(HasAnyErrors));
        }

        private void HandleObjectUpdateRequested(ObjectUpdateRequested message) {
            // Marks the node as pending so errors are hidden until the matching ObjectUpdated
            // message clears the flag.
            if (Concept == message.Target) IsUpdateRequested = true;
        }
        
        private void HandleObjectUpdated(ObjectUpdated message) {
            if (Concept == message.Target) {
                IsUpdateRequested = false;
            }
        }

        private void HandleConceptPropertyChanged(PropertyChangedMessage message) {
            // Messages about other concepts are ignored, including the extender forwarding below.
            if (Concept != message.Source) {
                return;
            }

            var propertyName = message.PropertyName;
            // Property names are compared against member expressions, so a Description change
            // raises only Description and an unrelated property raises neither.
            if (ExpressionUtilities.Equals<IConcept, string>(propertyName, (x => x.Name))) {
                RaisePropertyChanged(nameof(Name));
            }

            if (ExpressionUtilities.Equals<Concept, string>(propertyName, (x => x.Description))) {
                RaisePropertyChanged(nameof(Description));
            }

            foreach (var extender in Extenders) {
                extender.HandleConceptPropertyChanged(message);
            }
        }

        private bool IsFilterMatch(string filter, string name) {
            // A null name throws; an empty or null filter matches everything. Example: filter
            // "pip" matches "Pipe" because the search ignores case.
            ArgumentNullException.ThrowIfNull(name, nameof(name));
            if (string.IsNullOrEmpty(filter)) {
                return true;
            }

            return name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Keeps the full child list in step with the concept's children, then reapplies the filter
        /// so Children reflects the change.
        /// </summary>
        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            switch (e.Action) {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldItems);
                    break;
                // A move is treated as remove and re-add, so the moved child gets a fresh view
                // model at its new position.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    RemoveItems(e.OldItems);
                    AddItems(sender, e.NewItems);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // Each dropped node is cleaned up before clearing so its subscriptions and
                    // handlers are released.
                    allChildren.ForEach(c => c.Cleanup());
                    allChildren.Clear();
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    AddItems(sender, e.NewItems);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace: {
                    // The starting index from the event is used directly as the position in the
                    // full child list.
                    var index = e.NewStartingIndex;
                    for (int i = 0; i < e.NewItems.Count; i++) {
                        var location = index + i;
                        allChildren[location].Cleanup();
                        allChildren[location] = BrowserViewFactory.CreateConceptViewModel(this, (Concept)e.NewItems[i]);
                    }
                    break;
                }
            }

            ApplyFilter();
        }

        private void RemoveItems(System.Collections.IList items) {
            foreach (Concept item in items) {
                // A concept without a node (for example an invisible type) yields null; the remove
                // then does nothing and Cleanup is skipped.
                var childViewModel = allChildren.FirstOrDefault(cvm => cvm.Concept == item);
                allChildren.Remove(childViewModel);
                childViewModel?.Cleanup();
            }
        }

        private void AddItems(object sender, System.Collections.IList items) {
            foreach (var item in items) {
                var attribute = item.GetType().GetAttribute<InvisibleChildAttribute>();
                if (attribute == null) {
                    if (sender is RelationalList<Concept> sourceList) {
                        // The position is computed among visible-type items only. Example: source
                        // [A, Hidden, B, C] adding C gives list [A, B, C], so C goes in at index
                        // 2.
                        var skipList = sourceList.Where(r => r.GetType().GetAttribute<InvisibleChildAttribute>() == null).ToList();
                        var index = skipList.IndexOf((Concept)item);
                        allChildren.Insert(index, BrowserViewFactory.CreateConceptViewModel((this), (Concept)item));
                    } else {
                        // Senders of any other list type append at the end.
                        allChildren.Add(BrowserViewFactory.CreateConceptViewModel((this), (Concept)item));
                    }
                }
            }
        }
        #endregion

        #region IDragSource Members

        /// <summary>
        /// A root node has no parent to move out of, so it cannot be dragged.
        /// </summary>
        bool IDragSource.IsDraggable => !IsRoot;

        #endregion

        #region Move / copy / create link operations

        /// <summary>
        /// Rejects drops onto non-composite concepts, onto the dragged concept itself or onto any
        /// of its descendants, then asks both sides whether the type fits.
        /// </summary>
        public bool CanAdd(Concept conceptToAdd) {
            if (this.Concept is not CompositeConcept parentConcept) {
                return false;
            }

            if (DoesCreateCircularReference(parentConcept, conceptToAdd)) {
                return false;
            }
            
            Type conceptToAddType = conceptToAdd.GetType();
            return parentConcept.CanAdd(conceptToAddType) && conceptToAdd.CanBeAddedTo(parentConcept);
        }

        /// <summary>
        /// Folder is always refused, filtering folders are refused unless the type equals this
        /// concept's own type and subfolders are allowed, and referential concepts are refused,
        /// before the composite decides.
        /// </summary>
        public bool CanAddConcept(Type type, bool includeMultiplicityCheck = true) {
            if (type == typeof(Folder)) {
                return false;
            }

            if (type != this.Concept.GetType() && typeof(FilteringFolder).IsAssignableFrom(type)) {
                return false;
            }

            if (this.Concept is FilteringFolder filteringFolder && typeof(FilteringFolder).IsAssignableFrom(type) && !filteringFolder.AllowsSubFolders()) {
                return false;
            }

            if (type.IsSubclassOf(typeof(ReferentialConceptBase))) {
                return false;
            }

            return this.Concept is CompositeConcept composite && composite.CanAdd(type, includeMultiplicityCheck: includeMultiplicityCheck);
        }

        /// <summary>
        /// Skips the folder restrictions above and always applies the multiplicity check.
        /// </summary>
        public bool CanAddFolder(Type type) {
            return this.Concept is CompositeConcept composite && composite.CanAdd(type, includeMultiplicityCheck: true);
        }

        public bool CanRename() => Concept.CanRename();

        #endregion

        #region State operations

        /// <summary>
        /// Does nothing when the target is not composite; the tree updates through the collection
        /// handlers, not here.
        /// </summary>
        public void MoveTo(ConceptViewModel newParent, int newIndex) {
            if (newParent.Concept is CompositeConcept composite) {
                this.Concept.MoveTo(composite, newIndex);
            }
        }

        public void Copy(ConceptViewModel target, int index) {
            if (target.Concept is CompositeConcept composite) {
                this.Concept.Copy(composite, index);
            }
        }

        public void CreateLink(ConceptViewModel parentOfLink, int index) {
            if (parentOfLink.Concept is CompositeConcept parentOfParentConcept) {
                this.Concept.CreateLink(parentOfParentConcept, index);
            }
        }

        public void Rename() {
            // Only switches the view into editing; the actual rename happens when the Name setter
            // is called.
            if (CanRename()) {
                IsInRenameMode = true;
            }
        }

        #endregion

        #region IDragSource Members

        void IDragSource.Detach() {
            return;
        }

        #endregion

        #region IDropTarget Members

        bool IDropTarget.CanDrop(IDragSource node, PropertyTools.DropPosition mode, DragDropEffect effect) {
            if (node is not ConceptViewModel conceptViewModel) {
                return false;
            }

            // Child drops check this node; before/after drops check the parent instead, because
            // the item would become this node's sibling.
            switch (mode) {
                case PropertyTools.DropPosition.DropAsChild: {
                        return CanAdd(conceptViewModel.Concept);
                    }
                case PropertyTools.DropPosition.DropAfter:
                case PropertyTools.DropPosition.DropBefore: {
                        var parentViewModel = Parent;
                        if (parentViewModel == null) {
                            return false;
                        }

                        // If the effect is copy from the same parent, then it's ok to drop the item at the same level
                        if (effect == DragDropEffect.Copy && parentViewModel.Concept == conceptViewModel.Concept.GetParent()) {
                            return true;
                        }

                        return parentViewModel.CanAdd(conceptViewModel.Concept);
                    }
                default: {
                        return false;
                    }
            }
        }

        void IDropTarget.Drop(System.Collections.Generic.IEnumerable<IDragSource> items, DropPosition mode, DragDropEffect effect, DragDropKeyStates initialKeyStates) {
            var itemsArray = items.ToArray();
            // A right-button drag shows a menu instead of acting, and each entry replays the drop
            // with a fixed effect.
            if (initialKeyStates == DragDropKeyStates.RightMouseButton) {
                var contextMenu = new ContextMenu();
                // For sibling drops the menu checks against this concept's parent, because that is
                // where the items would land.
                CompositeConcept parent = this.Concept as CompositeConcept;
                if (mode != PropertyTools.DropPosition.DropAsChild) {
                    parent = this.Concept.GetParent();
                }

                // Copy is offered only if the parent accepts every dragged type with multiplicity
                // limits applied.
                if (parent != null && itemsArray.All(item => parent.CanAdd(((ConceptViewModel)item).Concept.GetType(), includeMultiplicityCheck: true))) {
                    contextMenu.Items.Add(new MenuItem {
                        Header = this.GetLocalizedString(LocalizationKeys.CopyHere),
                        Command = new DelegateCommand(() => Drop(itemsArray, mode, DragDropEffect.Copy))
                    });
                }

                contextMenu.Items.Add(new MenuItem {
                    Header = this.GetLocalizedString(LocalizationKeys.MoveHere),
                    Command = new DelegateCommand(() => Drop(itemsArray, mode, DragDropEffect.Move))
                });
                // Reference creation is offered only on a Section target and only when at least
                // one dragged concept carries ReferencableConceptAttribute.
                if (itemsArray.Select(item => ((ConceptViewModel)item).Concept).Any(IsReferencableConcept) && this.Concept is Section) {
                    contextMenu.Items.Add(new MenuItem {
                        Header = this.GetLocalizedString(LocalizationKeys.CreateReferenceHere),
                        Command = new DelegateCommand(() => Drop(itemsArray, mode, DragDropEffect.Link))
                    });
                }

                contextMenu.Items.Add(new Separator());
                // Cancel has no command, so choosing it just closes the menu.
                contextMenu.Items.Add(new MenuItem {
                    Header = this.GetLocalizedString(LocalizationKeys.Cancel)
                });

                contextMenu.IsOpen = true;
            } else {
                Drop(itemsArray, mode, effect);
            }
        }

        private static bool DoesCreateCircularReference(Concept dropTarget, Concept draggedItem) {
            // Null on either side counts as no cycle.
            if (dropTarget == null || draggedItem == null) {
                return false;
            }

            if (dropTarget == draggedItem) {
                return true;
            }

            // The dragged item is an ancestor of the target, so dropping would make it its own
            // descendant.
            return IsDescendantOf(dropTarget, draggedItem);
        }

        /// <summary>
        /// Walks the parent chain upward using reference comparison, stopping at the top of the
        /// tree.
        /// </summary>
        private static bool IsDescendantOf(Concept potentialDescendant, Concept potentialAncestor) {
            if (potentialAncestor == null || potentialDescendant == null) {
                return false;
            }

            var currentParent = potentialDescendant.GetParent();

            while (currentParent != null) {
                if (ReferenceEquals(currentParent, potentialAncestor)) {
                    return true;
                }
                currentParent = currentParent.GetParent();
            }

            return false;
        }

        private static bool IsReferencableConcept(IConcept concept) {
            var attribute = System.Reflection.CustomAttributeExtensions.GetCustomAttribute<ReferencableConceptAttribute>(concept.GetType());
            return attribute != null;
        }

        private void Drop(System.Collections.Generic.IEnumerable<IDragSource> items, DropPosition mode, DragDropEffect effect) {
            // Child drops land in this node; before/after drops land in this node's parent. Other
            // modes stop the drop.
            var parent = mode switch {
                PropertyTools.DropPosition.DropAsChild => this,
                PropertyTools.DropPosition.DropAfter => Parent,
                PropertyTools.DropPosition.DropBefore => Parent,
                _ => null
            };

            if (parent == null) {
                return;
            }

            if (parent.Concept is not CompositeConcept composite) {
                throw new InvalidOperationException($"The new parent concept must be a {nameof(CompositeConcept)}.");
            }

            var list = items.ToList();
            // For sibling drops this is this node's position among the parent's children; child
            // drops ignore it.
            var originalDropIndex = composite.Children.IndexOf(Concept);

            for (var i = 0; i < list.Count; i++) {
                if (list[i] is not ConceptViewModel itemViewModel) {
                    continue;
                }

                var droppedConcept = itemViewModel.Concept;
                if (droppedConcept == null) {
                    continue;
                }

                var oldParent = droppedConcept.GetParent();
                // The same-parent test compares with this concept's parent, which is the target
                // for sibling drops.
                var dropTarget = Concept.GetParent();
                var isFromTheSameParent = oldParent == dropTarget;
                var droppedConceptCurrentIndex = composite.Children.IndexOf(droppedConcept);
                // The loop position offsets each item so several dropped items keep their relative
                // order.
                var newIndex = EstimateNewIndexOfDroppedItem(mode, originalDropIndex, i, isFromTheSameParent, droppedConceptCurrentIndex);
                Drop(itemViewModel, effect, newIndex, parent);
            }
        }

        private void Drop(ConceptViewModel itemViewModel, DragDropEffect effect, int newIndex, ConceptViewModel newParentVm) {
            // A negative index from the estimator means the drop is skipped.
            if (newIndex < 0) {
                return;
            }

            // Effects other than move, copy and link are ignored.
            switch (effect) {
                case DragDropEffect.Move:
                    itemViewModel.MoveTo(newParentVm, newIndex);
                    break;
                case DragDropEffect.Copy:
                    itemViewModel.Copy(newParentVm, newIndex);
                    break;
                case DragDropEffect.Link:
                    itemViewModel.CreateLink(newParentVm, newIndex);
                    break;
            }
        }

        /// <summary>
        /// Adjusts for the dragged item leaving its old slot in the same parent. Example for
        /// DropAfter with target index 2: an item at index 5 goes to 3, but an item at index 0 goes
        /// to 2, because removing it shifts the target down one.
        /// </summary>
        private int EstimateNewIndexOfDroppedItem(DropPosition mode, int targetDropIndex, int arrayElementAdjustment, bool isFromTheSameParent, int droppedConceptCurrentIndex) {
            switch (mode) {
                case PropertyTools.DropPosition.DropAfter when isFromTheSameParent: {
                        return droppedConceptCurrentIndex > targetDropIndex
                            ? targetDropIndex + arrayElementAdjustment + 1
                            : targetDropIndex;
                    }
                case PropertyTools.DropPosition.DropAfter: {
                        return targetDropIndex + arrayElementAdjustment + 1;
                    }
                case PropertyTools.DropPosition.DropBefore when isFromTheSameParent: {
                        // Example for DropBefore with target index 3: an item at index 1 goes to
                        // 2, while an item at index 5 goes to 3 plus its loop position.
                        return droppedConceptCurrentIndex > targetDropIndex
                            ? targetDropIndex + arrayElementAdjustment
                            : targetDropIndex - 1;
                    }
                case PropertyTools.DropPosition.DropBefore: {
                        return targetDropIndex + arrayElementAdjustment;
                    }
                case PropertyTools.DropPosition.DropAsChild: {
                        // Child drops append after every existing child node, hidden ones
                        // included.
                        return AllChildren.Count;
                    }
                default: {
                        return -1;
                    }
            }
        }
        /// <summary>
        /// Keys passed to the localization extension methods of ILocalizable when building messages
        /// and context-menu headers.
        /// </summary>
        private enum LocalizationKeys {
            InvalidConceptName,
            ConceptRenameErrorTitle,
            CopyHere,
            MoveHere,
            CreateReferenceHere,
            Cancel,
        }

        #endregion
    }
}
