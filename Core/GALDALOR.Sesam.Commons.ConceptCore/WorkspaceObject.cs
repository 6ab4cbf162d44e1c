using OBBEBEX.Sigma.ApplicationCore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Base class for objects that are concepts in a workspace
    /// </summary>
    [ScriptableMode(ScriptableMode.ReadProperties)]
    public abstract class WorkspaceObject : ScriptableObject, IWorkspaceObject, IRelationalObject, IModifiableObject, IUpdatable, IDataErrorInfo
    {
        /// <summary>
        /// Tokens from Subscribe are kept so UnsubscribeAllMessages can remove them on detaching or
        /// closing; the list is cleared only when an event aggregator is reachable.
        /// </summary>
        private readonly List<SubscriptionToken> subscriptionTokens = new List<SubscriptionToken>();

        /// <summary>
        /// Nesting depth of BeginSuspendRequestUpdate calls; requests are dropped while it is above
        /// zero, so every Begin needs a matching End.
        /// </summary>
        private int updateSuspensionCount;
        /// <summary>
        /// Set and cleared by the batch scope; the shown code only stores it and does not read it
        /// when raising events.
        /// </summary>
        private bool suppressPropertyChangedNotifications;

        protected WorkspaceObject()
        {
        }

        protected WorkspaceObject(WorkspaceObject parent, string name)
            : base(parent, name)
        {
        }
        #region IDataErrorInfo
        string IDataErrorInfo.Error
        {
            get { return this.GetErrorsString(null); }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get { return this.GetErrorsString(propertyName); }
        }
        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether this instance is modified.
        /// </summary>
        bool IModifiableObject.IsModified
        {
            // Casts the result of GetWorkspace without a null check, so reading this requires the
            // object to be attached under a WorkspaceBase.
            get => ((IModifiableObject)GetWorkspace()).IsModified;
            set
            {
                IWorkspace workspace = this.GetWorkspace();
                
                if (workspace != null)
                {
                   
                    workspace.IsModified = value;
                }
            }
        }

        /// <summary>
        /// Checks if update has been suspended.
        /// </summary>
        protected bool IsRequestUpdateSuspended => this.updateSuspensionCount > 0;

        /// <summary>
        /// Determines whether the object has direct or indirect child objects with at least one validation error.
        /// </summary>
        /// <returns>
        /// Returns true if the object has direct or indirect child objects with at least one validation error, otherwise false.
        /// </returns>
        [ScriptableAttribute(false)]
        [System.ComponentModel.Browsable(false)]
        public bool HasAnyErrors
        {
            get
            {
                // Walks the whole subtree including this object, so the cost grows with the
                // subtree size and the loop stops at the first error found.
                var workspaceObjects = this.GetDescendants(true).OfType<WorkspaceObject>();
                foreach (var obj in workspaceObjects)
                {
                    if (obj.ErrorsContainer.HasErrors(Severity.Error))
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Determines whether the object has direct or indirect child objects with at least one validation warning.
        /// </summary>
        /// <returns>
        /// Returns true if the object has direct or indirect child objects with at least one validation warning, otherwise false.
        /// </returns>
        [ScriptableAttribute(false)]
        [System.ComponentModel.Browsable(false)]
        public bool HasAnyWarnings
        {
            get
            {
                var workspaceObjects = this.GetDescendants(true).OfType<WorkspaceObject>();
                foreach (var obj in workspaceObjects)
                {
                    if (obj.ErrorsContainer.HasErrors(Severity.Warning))
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Creates a transaction object, which makes it possible to bracket a series of model changes into one undo/redo entry.
        /// </summary>
        /// <returns>A transaction object that must be committed for the changes to take effect.</returns>
        public ModelTransaction BeginTransaction(string scriptCommand = null)
        {
            // The change notification service is passed only if it also implements
            // IChangeNotificationServiceControl; otherwise null is passed.
            return new ModelTransaction(this.GetUndoRedoService(), this.GetChangeNotificationService() as IChangeNotificationServiceControl, null, scriptCommand);
        }

        /// <summary>
        /// The state of the IWorkspaceObject on the initial setting of the root
        /// </summary>
        public virtual bool AreServicesInitialized()
        {
            var workspace = GetWorkspace();
            return workspace != null && workspace.AreServicesInitialized();
        }

        /// <summary>
        /// The default upstream reference state change check that checks if any other WorkspaceObject have a reference to this WorkspaceObject. 
        /// </summary>
        /// <param name="source">The source WorkspaceObject that has triggered the reference state change.</param>
        public virtual void OnReferenceStateChanged(WorkspaceObject source)
        {
        }

        /// <summary>
        /// Creates a list of concepts in the ancestor scope that could be referenced by another part of the model.
        /// </summary>
        /// <typeparam name="T">
        /// The type of concepts to be included.
        /// </typeparam>
        /// <param name="includeEmpty">
        /// Should the null reference be included. If the returned list will be used to show a visible list, this must
        /// be true, otherwise it must be false, since it would be meaningless to have a reference 
        /// to nothing in a required field.
        /// </param>
        /// <returns>
        /// An enumerable sequence of references, possibly including a null reference.
        /// </returns>
        public IEnumerable<Reference<T>> CreateReferenceList<T>(bool includeEmpty = true) where T : WorkspaceObject
        {
            // The empty reference is appended last, so in a visible list the "none" entry follows
            // every real concept.
            return includeEmpty 
                ? this.GetDescendants<T>(false).Select(c => new Reference<T>(c)).Concat(new [] { new Reference<T>() })
                : this.GetDescendants<T>(false).Select(c => new Reference<T>(c));
        }

        /// <summary>
        /// Creates a list of all IReferenceConcepts in the workspace that could be referenced by another part of the model.
        /// </summary>
        /// <typeparam name="T">
        /// The type of concepts to be included.
        /// </typeparam>
        /// <param name="includeEmpty">
        /// Should the null reference be included. If the returned list will be used to show a visible list, this must
        /// be true, otherwise it must be false, since it would be meaningless to have a reference 
        /// to nothing in a required field.
        /// </param>
        /// <returns>
        /// An enumerable sequence of references, possibly including a null reference.
        /// </returns>
        public IEnumerable<Reference<T>> CreateReferenceListByInterface<T>(bool includeEmpty = true)
            where T : class, IReferencableConcept
        {
            return includeEmpty ?
                this.GetDescendants<T>(false).Select(c => new Reference<T>(c)).Concat(new [] { new Reference<T>() }) :
                this.GetDescendants<T>(false).Select(c => new Reference<T>(c));
        }

        /// <summary>Resolves the reference against this object's tree (by id or path).</summary>
        protected Reference<T> ResolveReference<T>(ref Reference<T> field) where T : class, IReferencable<Guid>
        {
            field.Resolve(this);
            return field;
        }

        /// <summary>
        /// Stores a reference (resolved against this object's tree) with change notification, and
        /// moves this object from the old referenced object's referrers to the new one's.
        /// </summary>
        protected bool SetReference<T>(ref Reference<T> field, Reference<T> value, PropertyChangedFlags flags = PropertyChangedFlags.None, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            where T : class, IReferencable<Guid>
        {
            value.Resolve(this);
            var oldValue = field;
            if (!this.SetValue(ref field, value, propertyName, flags))
            {
                return false;
            }

            (oldValue.Value as IRelationalObject)?.RemoveReferrer(this);
            (value.Value as IRelationalObject)?.AddReferrer(this);
            return true;
        }

        /// <summary>As <see cref="SetReference{T}"/>, then calls <paramref name="onValueChanged"/> with the old and new reference.</summary>
        protected bool SetReferenceWithDependencies<T>(ref Reference<T> field, Reference<T> value, string propertyName, PropertyChangedFlags flags, Action<Reference<T>, Reference<T>> onValueChanged)
            where T : class, IReferencable<Guid>
        {
            var oldValue = field;
            if (!SetReference(ref field, value, flags, propertyName))
            {
                return false;
            }

            onValueChanged?.Invoke(oldValue, field);
            return true;
        }

        public virtual WorkspaceBase GetWorkspace()
        {
            // Null whenever the root is not a WorkspaceBase, that is while the object is detached;
            // every service getter below then yields null.
            return this.GetRoot() as WorkspaceBase;
        }

        /// <summary>
        /// Get the exception service
        /// </summary>
        /// <returns></returns>
        public virtual IExceptionService GetExceptionService()
        {
            var workspace = GetWorkspace();
            return ((IWorkspace)workspace)?.GetExceptionService();
        }

        /// <summary>
        /// Override this to be notified when the containing workspace is being closed
        /// </summary>
        public virtual void OnClosing()
        {
            UnsubscribeAllMessages();
        }

        /// <summary>
        /// Override this to be notified when an object being deleted.
        /// This method is only called if the parent of this object is a Concept
        /// </summary>
        /// <param name="deletedObject">The object being deleted</param>
        /// <param name="parent">The parent concept</param>
        public virtual void UpdateForDeletion(WorkspaceObject deletedObject, IConcept parent) { }

        #region Attach / Detach

        /// <summary>
        /// Nestable scope: the update request is sent once, on disposal of the outermost scope,
        /// instead of once per change inside it.
        /// </summary>
        public class BatchRequestUpdateScope : IDisposable
        {
            private readonly WorkspaceObject owner;

            public BatchRequestUpdateScope(WorkspaceObject owner)
            {
                this.owner = owner;
                this.owner.BeginSuspendRequestUpdate();
            }

            public void Dispose()
            {
                this.owner.EndSuspendRequestUpdate();
                // Only the outermost scope fires, because inner scopes still leave the count above
                // zero.
                if (!this.owner.IsRequestUpdateSuspended)
                    this.owner.RequestUpdate();
            }
        }

        void IWorkspaceObject.OnAttached() => OnAttached();
        void IWorkspaceObject.OnDetached(IWorkspaceObject oldParent) => OnDetached(oldParent);
        void IWorkspaceObject.OnDetaching() => OnDetaching();
        internal void InitializeObject() => Initialize();

        /// <summary>
        /// Suspends update for this and all child elements.
        /// </summary>
        protected void BeginSuspendRequestUpdate()
        {
            // Interlocked keeps the counter consistent if scopes are opened and closed on
            // different threads.
            Interlocked.Increment(ref this.updateSuspensionCount);
        }

        /// <summary>
        /// Resume (but does not update) update for this and all child objects.
        /// </summary>
        protected void EndSuspendRequestUpdate()
        {
            Interlocked.Decrement(ref this.updateSuspensionCount);
        }

        protected void Subscribe<TMessage>(Action<TMessage> actionToPerform) where TMessage : class
        {
            var eventAggregator = GetEventAggregator();
            // Detached objects have no aggregator, so a subscription made before attaching is
            // silently skipped and never registered.
            if (eventAggregator == null)
                return;
            this.subscriptionTokens.Add(eventAggregator.Subscribe(actionToPerform));
        }

        protected sealed override void OnParentRelationChanging(Relation newRelation, Relation oldRelation)
        {
            base.OnParentRelationChanging(newRelation, oldRelation);

            // Fires only on real removal (new relation null), before the link is broken, so
            // unsubscribing and the detached message still reach the workspace's aggregator.
            if (newRelation == null && oldRelation != null)
            {
                ((IWorkspaceObject)this).OnDetaching();
            }
        }

        protected override void OnParentRelationChanged(Relation newRelation, Relation oldRelation)
        {
            base.OnParentRelationChanged(newRelation, oldRelation);

            // A relation change that keeps the same parent counts as neither attach nor detach.
            if ((newRelation != null && oldRelation != null) && newRelation.Target == oldRelation.Target) return;

            if (newRelation != null && newRelation.Target != null)
            {
                // Attaching during workspace construction is skipped; objects added before
                // services exist get no attach notifications.
                if (this.AreServicesInitialized())
                {
                    ((IWorkspaceObject) this).OnAttached();
                }
            }
            else if (oldRelation != null && oldRelation.Target != null)
            {
                ((IWorkspaceObject)this).OnDetached((IWorkspaceObject)oldRelation.Target);
            }
        }

        protected virtual void OnAttachedOverride()
        {
        }

        protected virtual void OnDetachedOverride(IWorkspaceObject oldParent)
        {
        }

        private void OnAttached()
        {
            this.GetChangeNotificationService()?.WorkspaceObjectAttached(this);
            // Unlike the other calls, this has no null check and relies on the aggregator
            // existing, which AreServicesInitialized checked earlier.
            GetEventAggregator().Publish(new WorkspaceObjectAttachedMessage(this));
            NotifyReferrers(this);
            // Children are notified only after this object is registered, so a child handler sees
            // its parent already attached.
            AttachChildren();
            OnAttachedOverride();
        }

        private void AttachChildren()
        {
            foreach (var child in this.GetChildren())
            {
                var workspaceObject = child as IWorkspaceObject;
                workspaceObject?.OnAttached();
            }
        }

        private static void NotifyReferrers(WorkspaceObject source)
        {
            // The list is copied first because referrers may change references inside
            // OnReferenceStateChanged.
            foreach (var referrer in source.GetReferrers().ToList())
            {
                var workspaceObject = referrer as WorkspaceObject;
                workspaceObject?.OnReferenceStateChanged(source);
            }
        }

        private void OnDetached(IWorkspaceObject oldParent)
        {
            // At this point the object is already unlinked, so the service is found through the
            // old parent's ancestors, not through this object.
            var changeNotificationService = oldParent.GetAncestor<WorkspaceBase>()?.GetChangeNotificationService();
            if (changeNotificationService != null)
                changeNotificationService.WorkspaceObjectDetached(this);

            // The old parent of this object is passed down unchanged, so every descendant can find
            // the workspace it left.
            DetachChildren(oldParent);

            NotifyReferrers(this);
            OnDetachedOverride(oldParent);
        }

        private void DetachChildren(IWorkspaceObject oldParent)
        {
            foreach (var child in this.GetChildren())
            { 
                var workspaceObject = child as IWorkspaceObject;
                workspaceObject?.OnDetached(oldParent);
            }
        }

        protected virtual void OnDetaching()
        {
            UnsubscribeAllMessages();
            GetEventAggregator()?.Publish(new WorkspaceObjectDetachedMessage(this));
        }

        protected virtual void Initialize()
        {
        }

        protected virtual IChangeNotificationService GetChangeNotificationService()
        {
            return this.GetWorkspace()?.GetChangeNotificationService();
        }

        protected virtual IEventAggregator GetEventAggregator()
        {
            return this.GetWorkspace()?.GetEventAggregator();
        }

        protected virtual IMessageBoxService GetMessageBoxService()
        {
            return this.GetWorkspace()?.GetMessageBoxService();
        }
        protected virtual IOpenFileDialogService GetOpenFileDialogService()
        {
            return this.GetWorkspace()?.GetOpenFileDialogService();
        }

        protected override IJournalService GetJournalService()
        {
            return ((IWorkspace)GetWorkspace())?.GetJournalService();
        }

        protected override IScriptBuilder GetScriptBuilder()
        {
            return ((IWorkspace)GetWorkspace())?.GetScriptBuilder();
        }

        protected override IScriptingService GetScriptingService()
        {
            return ((IWorkspace)GetWorkspace())?.GetScriptingService();
        }

        protected override IUndoRedoService GetUndoRedoService()
        {
            return GetWorkspace()?.GetUndoRedoService();
        }

        protected override string GetVariableName()
        {
            return null;
        }

        #region Request Update

        private void HandleNotification(PropertyChangedEventArgs message)
        {
            // Property changes during loading or while detached trigger no update, validation or
            // render.
            if (!AreServicesInitialized())
            {
                return;
            }

            if (message.AffectsResults())
            {
                RequestUpdate(message.PropertyName);
            }

            if (message.ShouldValidate())
            {
                base.Validate();
            }

            if (message.AffectsRender())
            {
                RaiseRenderRequest();
            }

            if (message.ShouldInvalidate3DView())
            {
                Invalidate3DView();
            }
        }

        private void Invalidate3DView()
        {
            // The 3D view is invalidated only for objects inside a ViewSetting; the concept is
            // null when this is not a Concept.
            if (this.GetAncestor<ViewSetting>() == null)
                return;
            var sourceConcept = this as Concept;
            var viewSetting = this.GetParent() as ViewSetting;
            GetEventAggregator()?.Publish(new Invalidate3DViewMessage(sourceConcept, viewSetting));
        }

        protected virtual void RaiseRenderRequest(bool isChildRequest = false)
        {
            // Cannot just send (this as Concept) since the "this" could be a ViewSetting.
            var concept = (Concept) this.GetAncestor(x => x is IRenderable && x is Concept, true);
            // The request walks up to the nearest renderable Concept, itself included, and is
            // dropped while that concept has update suspended.
            if (concept != null && !concept.IsRequestUpdateSuspended)
                concept?.RaiseRenderRequest(isChildRequest:true);
        }

        protected void RequestUpdate(string propertyName)
        {
            // While suspended, the request is dropped, not queued; BatchRequestUpdateScope sends
            // one request at the end instead.
            if (this.IsRequestUpdateSuspended)
                return;
            this.GetChangeNotificationService()?.RequestUpdate(this, propertyName);
        }

        protected void RequestUpdate()
        {
            if (this.IsRequestUpdateSuspended)
                return;
            this.GetChangeNotificationService()?.RequestUpdate(this, null);
        }

        public void WaitForUpdate()
        {
            // Minus one means wait without a timeout until the pending update completes.
            this.GetChangeNotificationService()?.WaitOnUpdate(-1);
        }

        public bool IsUpdatePending()
        {
            return this.GetChangeNotificationService()?.IsUpdateRequested(this) ?? false;
        }

        #region IUpdatable

        IEnumerable<object> IUpdatable.GetDependencies()
        {
            return this.GetDependencies();
        }

        bool IUpdatable.Ignore(object upstreamDependency, string propertyName)
        {
            return this.Ignore(upstreamDependency, propertyName);
        }

        void IUpdatable.Invalidate()
        {
            this.Invalidate();
        }

        void IUpdatable.Update(CancellationToken cancellationToken)
        {
            Update(cancellationToken);
            // Rendering is requested after every update, even if Update changed nothing.
            RaiseRenderRequestOnUpdate();
        }

        protected virtual void RaiseRenderRequestOnUpdate(bool isChildRequest = false)
        {
            RaiseRenderRequest(isChildRequest);
        }

        #endregion IUpdatable

        protected virtual IEnumerable<object> GetDependencies()
        {
            yield break;
        }

        protected virtual bool Ignore(object upstreamDependency, string propertyName)
        {
            return false;
        }

        protected virtual void Invalidate()
        {
        }

        protected virtual void Update(CancellationToken cancellationToken)
        {
        }

        #endregion Request Update

        /// <summary>
        /// Publishes a validation errors changed message after the errors of this object have changed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnErrorsChanged(DataErrorsChangedEventArgs e)
        {
            base.OnErrorsChanged(e);
            // Published after the base raises ErrorsChanged, so subscribers read the updated
            // errors.
            GetEventAggregator()?.Publish(new ValidationErrorsChangedMessage(this));
        }

        /// <summary>
        /// Gets a relative file path to a file based on the provided base path..
        /// </summary>
        /// <param name="filePath">The full path of the file.</param>
        /// <param name="fileBasePath">The base path to be used to determine the relative path.</param>
        /// <returns>A path string.</returns>
        protected string GetRelativePath(string filePath, string fileBasePath)
        {
            if (string.IsNullOrWhiteSpace(filePath) || string.IsNullOrWhiteSpace(fileBasePath))
            {
                // Blank input is returned as given, which can be null or whitespace.
                return filePath;
            }

            var inputFilePath = filePath;
            // Relative paths are taken from the startup directory, e.g. "a.txt" with startup
            // "C:\w" becomes "C:\w\a.txt"; GetWorkspace must not be null here.
            if (!Path.IsPathRooted(filePath) && this.GetWorkspace().StartupDirectory != null)
            {
                inputFilePath = Path.Combine(this.GetWorkspace().StartupDirectory, filePath);
            }

            if (!PathUtilities.IsFileInDirectory(fileBasePath, inputFilePath))
            {
                // Files outside the base directory keep the absolute path, since no relative path
                // is formed for them.
                return inputFilePath;
            }
            return PathUtilities.GetRelativePath(fileBasePath, inputFilePath);
        }
        /// <summary>
        /// Traces an exception with the model concept.
        /// </summary>
        /// <param name="ex"></param>
        protected void TraceException(Exception ex)
        {
            this.GetExceptionService()?.Trace(ex);
        }
        #endregion Attach / Detach
        /// <summary>
        /// Handles a property change of this object.
        /// </summary>
        /// <param name="e">The <see cref="PropertyChangedEventArgsEx" /> instance containing the event data.</param>
        protected override sealed void OnPropertyChanged(PropertyChangedEventArgsEx e)
        {
            base.OnPropertyChanged(e);

            this.HandleNotification(e);
        }

        /// <summary>
        /// Raises the <see cref=" System.ComponentModel.PropertyChanged" /> event and also publishes a property changed message.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected override sealed void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            //We still always raise the .Net event
            base.RaisePropertyChanged(e);

            //but also publish a message, if there is an event aggregator
            var eventAggregator = GetEventAggregator();
            if (eventAggregator != null)
            {
                if (e is PropertyChangedEventArgsEx ex)
                {
                    eventAggregator.Publish(new PropertyChangedMessage(this, e.PropertyName, ex.Flags));
                }
                else
                {
                    eventAggregator.Publish(new PropertyChangedMessage(this, e.PropertyName));
                }
            }

            // raise this msg to for derived class's own reaction
            RaisePropertyChangedOverride(e);
        }

        [Obsolete("This should be removed.")]
        protected virtual void RaisePropertyChangedOverride(PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Marks the object as modified and handles the table change notification.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">The <see cref="NotifyTableChangedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnTablePropertyChanged(object sender, NotifyTableChangedEventArgs e)
        {
            ((IModifiableObject)this).IsModified = true;

            this.HandleNotification(e);
        }

        /// <summary>
        /// Removes all subscription tokens.
        /// </summary>
        protected void UnsubscribeAllMessages()
        {
            var eventAggregator = GetEventAggregator();

            if (eventAggregator == null)
                return;
            foreach (var token in subscriptionTokens)
            {
                eventAggregator.Unsubscribe(token);
            }

            // If the aggregator is missing, the tokens are kept, and a later call can still remove
            // them.
            subscriptionTokens.Clear();
        }

        #region IDataErrorInfo
        /// <summary>
        /// Gets error message string for the given property.
        /// </summary>
        /// <param name="propertyName">The property for which to return the error string.</param>
        /// <returns></returns>
        /// <remarks>
        /// <para>
        /// If the object has only one error message, the string with that message is returned.
        /// </para><para>
        /// If the object has more than one error, each error is returned as a numbered line:
        /// 
        /// 1. First error
        /// 2. Second error
        /// 3. ...
        /// </para><para>
        /// If the object has no errors, null is returned
        /// </para>
        /// </remarks>
        private string GetErrorsString(string propertyName)
        {
            // Null property name gives the object-level errors used by IDataErrorInfo.Error.
            var nameErrors = this.GetErrors(propertyName).Cast<object>().ToList();

            switch (nameErrors.Count)
            {
                case 0: return null;
                case 1: return nameErrors[0].ToString();
                default:
                    var sb = new StringBuilder();
                    var idx = 1;
                    foreach (var error in nameErrors)
                    {
                        // With two errors the output is "1. A" and "2. B", each on its own line.
                        sb.Append($"{idx++}. {error}");
                        sb.AppendLine();
                    }

                    if (sb.Length > 0) return sb.ToString();
                    break;
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Suspends all concept validation.
        /// </summary>
        public IDisposable BeginBatchOperation()
        {
            return new ValidationNotificationScope(this);
        }

        public override void SuspendValidation()
        {
            // Children are suspended before the base call, so the subtree is suspended before this
            // object.
            WorkspaceObject.SuspendValidationIterative(this);
            base.SuspendValidation();
        }

        public override void ResumeValidation()
        {
            // Resuming an object that is not suspended does nothing and does not touch the
            // children.
            if (!this.IsValidationSuspended()) return;
            WorkspaceObject.ResumeValidationIterative(this);
            base.ResumeValidation();
        }

        public void SuspendPropertyChangedNotifications()
        {
            this.suppressPropertyChangedNotifications = true;
        }

        public void ResumePropertyChangedNotifications()
        {
            if (!this.suppressPropertyChangedNotifications) return;
            this.suppressPropertyChangedNotifications = false;
        }

        /// <summary>
        /// An explicit stack avoids recursion depth limits on deep trees; every descendant is
        /// visited, not just direct children.
        /// </summary>
        private static void SuspendValidationIterative(IRelationalObject obj)
        {
            var stack = new Stack<IRelationalObject>();
            stack.Push(obj);

            while (stack.Count > 0)
            {
                var o = stack.Pop();
                // Children are pushed whether or not they are validatable, so validatable objects
                // below plain nodes are still reached.
                foreach (var child in o.GetChildren())
                {
                    if (child is GALDALOR.Commons.ModelCore.ValidatableObject childObject)
                    {
                        childObject.SuspendValidation();
                    }
                    stack.Push(child);
                }
            }
        }

        private static void ResumeValidationIterative(IRelationalObject obj)
        {
            var stack = new Stack<IRelationalObject>();
            stack.Push(obj);

            while (stack.Count > 0)
            {
                var o = stack.Pop();
                foreach (var child in o.GetChildren())
                {
                    if (child is GALDALOR.Commons.ModelCore.ValidatableObject childObject)
                    {
                        childObject.ResumeValidation();
                    }
                    stack.Push(child);
                }
            }
        }

        /// <summary>
        /// Suspends only what was not suspended already, and on disposal restores only that, so
        /// nested batches leave the outer state in place.
        /// </summary>
        private sealed class ValidationNotificationScope : IDisposable
        {
            private readonly WorkspaceObject owner;
            private readonly bool wasValidationSuspended;
            private readonly bool wereNotificationsSuspended;

            public ValidationNotificationScope(WorkspaceObject owner)
            {
                this.owner = owner;
                this.wasValidationSuspended = owner.IsValidationSuspended();
                this.wereNotificationsSuspended = owner.suppressPropertyChangedNotifications;

                if (!this.wasValidationSuspended)
                {
                    owner.SuspendValidation();
                }
                if (!this.wereNotificationsSuspended)
                {
                    owner.SuspendPropertyChangedNotifications(); 
                }
            }

            public void Dispose()
            {
                // Restored in the reverse order of suspension.
                if (!this.wereNotificationsSuspended)
                {
                    this.owner.ResumePropertyChangedNotifications();
                }
                if (!this.wasValidationSuspended)
                {
                    this.owner.ResumeValidation();
                }
            }
        }
    }
}
