using GALDALOR.Commons.ModelCore;
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// This variation of <see cref="WorkspaceObject" /> overrides <see cref="IWorkspaceObject.OnAttached"/>, <see cref="IWorkspaceObject.OnDetached"/>
    /// and <see cref="IWorkspaceObject.OnDetaching"/> to only send slim attach and detach notifications, such as the <see cref="SlimWorkspaceObjectDetachedMessage"/>.
    /// This slim version also avoids traversing the model, since only this specific object is affected.
    /// So even if references change, this class does not notify others of that fact.
    /// </summary>
    [ScriptableMode(ScriptableMode.ReadProperties)]
    public abstract class WorkspaceObjectSlimAttachDetachNotifications : WorkspaceObject, GALDALOR.Sesam.Commons.ConceptCore.IWorkspaceObject, GALDALOR.Commons.ModelCore.IRelationalObject
    {
        protected WorkspaceObjectSlimAttachDetachNotifications()
        {
        }

        protected WorkspaceObjectSlimAttachDetachNotifications(WorkspaceObject parent, string name)
            : base(parent, name)
        {
        }

        /// <summary>
        /// Note that differentiating on the content of an object implies that
        /// the equality compare-functions are not reflexive, transitive or symmetric.
        /// This might be unintentionally exploited to create unsolvable UI references - do not implement unintentionally.
        /// </summary>
        /// <param name="obj">Object to compare.</param>
        /// <returns>True if objects are the same object.</returns>
        public override bool Equals(object obj)
        {
            // Equality is identity, so two objects with equal content stay distinct in collections
            // and references.
            return ReferenceEquals(this, obj);
        }

        // these are needed to make Equals work in the context of Generics.
        public override int GetHashCode()
        {
            // Identity hash, which matches Equals by reference even if GetHashCode is overridden
            // above.
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        #region IWorkspaceObject
        /// <summary>
        /// Replaces the base handlers. Children are not visited and referrers are not notified;
        /// only this object is reported.
        /// </summary>
        void IWorkspaceObject.OnDetaching()
        {
            UnsubscribeAllMessages();
            GetEventAggregator()?.Publish(new SlimWorkspaceObjectDetachedMessage(this));
        }

        void IWorkspaceObject.OnDetached(IWorkspaceObject oldParent)
        {
            // The service is found through this object's own root, so it is null when detaching
            // has already cut the tie to the workspace.
            var changeNotificationService = GetChangeNotificationService();
            if (changeNotificationService == null) return;
            changeNotificationService.WorkspaceObjectDetached(this, true);
        }

        void IWorkspaceObject.OnAttached()
        {
            var cns = GetChangeNotificationService();
            if (cns == null) return;
            cns.WorkspaceObjectAttached(this, true);
        }
        #endregion //IWorkspaceObject
    }
}
