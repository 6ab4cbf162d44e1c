using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// This is a simple list that implements IScriptableList.
    /// It can be used as a collection property of IScriptableObject.
    /// If you create an instance of this outside of a scriptable object, it won't work correctly with the journalling service.
    /// Don't do that.
    /// </summary>
    /// <typeparam name="T">Type of elements in the list.</typeparam>
    public class ScriptableList<T> : UndoableList<T>, IScriptableList, IRelationalContainer
    {
        private readonly string propertyName;

        /// <summary>
        /// The property name is used as the list's name in generated scripts and in validation and
        /// change notifications, so it must match the property on the parent.
        /// </summary>
        public ScriptableList(IRelationalObject parent, string propertyName)
            : base(parent)
        {
            this.propertyName = propertyName;
        }

        IRelationalObject IRelationalContainer.GetParent()
        {
            return this.Parent;
        }

        string IRelationalContainer.GetPropertyName()
        {
            return this.propertyName;
        }

        public virtual string BuildCollectionChangeScript(IScriptBuilder scriptBuilder, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables)
        {
            return scriptBuilder.ChangeCollection(this, action, newItems, oldItems, newStartingIndex, oldStartingIndex, variables);
        }

        /// <summary>
        /// Raises the <see cref="E:CollectionChanged" /> event.
        /// </summary>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The base raises the event first, and the parent is validated and notified
            // afterwards.
            base.OnCollectionChanged(e);

            // Lists whose parent is not scriptable skip validation and parent notification.
            if (!(this.Parent is IScriptableObject))
            {
                return;
            }

            ValidatableObject validatable = this.Parent as ValidatableObject;
            if (validatable != null)
            {
                validatable.ValidateProperty(this.propertyName, this);
            }

            Observable propertyObservable = this.Parent as Observable;
            if (propertyObservable != null)
            {
                // Raises a change notification for the owning property, so that watchers of the
                // parent see changes to the contents of the list.
                propertyObservable.RaisePropertyChanged(this.propertyName);
            }
        }
    }
}
