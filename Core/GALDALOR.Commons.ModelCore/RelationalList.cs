// Lists whose items are children of, or references held by, the list's owner; used by the composite
// concepts and the script builders.
using System.Collections.Specialized;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>A list of child objects: each item's parent relation is its place in the list.</summary>
    public class RelationalList<T> : ScriptableList<T>
        where T : class, IRelationalObject
    {
        private readonly bool scoped;

        public RelationalList(IRelationalObject parent, string propertyName)
            : base(parent, propertyName)
        {
        }

        /// <summary>With <paramref name="scoped"/>, each change of the list is one undo step, as in <see cref="ScopedScriptableList{T}"/>.</summary>
        public RelationalList(IRelationalObject parent, string propertyName, bool scoped)
            : this(parent, propertyName)
        {
            this.scoped = scoped;
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!scoped || Parent is not UndoableObject undoable)
            {
                base.OnCollectionChanged(e);
                return;
            }

            using var scope = undoable.BeginUndoScope();
            base.OnCollectionChanged(e);
            scope.Complete();
        }

        /// <summary>Moves the item at <paramref name="oldIndex"/> to <paramref name="newIndex"/>.</summary>
        public void ChangeIndex(int oldIndex, int newIndex) => Move(oldIndex, newIndex);

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            UpdateItemRelations(index);
        }

        protected override void SetItem(int index, T item)
        {
            this[index]?.SetParentRelation(null);
            base.SetItem(index, item);
            item?.SetParentRelation(new ItemRelation(this, index));
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            item?.SetParentRelation(null);
            UpdateItemRelations(index);
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
            UpdateItemRelations(Math.Min(oldIndex, newIndex));
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            items.ForEach(i => i?.SetParentRelation(null));
        }

        private void UpdateItemRelations(int fromIndex)
        {
            for (var i = fromIndex; i < Count; i++)
            {
                this[i]?.SetParentRelation(new ItemRelation(this, i));
            }
        }
    }

    /// <summary>
    /// A list of references to objects held elsewhere: each referenced object knows the owner as a
    /// referrer.
    /// </summary>
    public class ReferentialList<T> : ScriptableList<Reference<T>>
        where T : ScriptableObject
    {
        public ReferentialList(IRelationalObject parent, string propertyName)
            : base(parent, propertyName)
        {
        }

        protected override void InsertItem(int index, Reference<T> item)
        {
            base.InsertItem(index, item);
            item.Value?.AddReferrer(Parent);
        }

        protected override void SetItem(int index, Reference<T> item)
        {
            this[index].Value?.RemoveReferrer(Parent);
            base.SetItem(index, item);
            item.Value?.AddReferrer(Parent);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            item.Value?.RemoveReferrer(Parent);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            items.ForEach(i => i.Value?.RemoveReferrer(Parent));
        }

        public override string BuildCollectionChangeScript(IScriptBuilder scriptBuilder, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables)
        {
            return scriptBuilder.ChangeReferentialList(this, action, newItems, oldItems, newStartingIndex, oldStartingIndex, variables);
        }
    }
}
