// Missing own classes of this namespace, written from their callers (the composite concepts of 060,
// the script builders): lists whose items are children of, or references held by, the list's owner.
using System.Collections.Specialized;

namespace GALDALOR.Commons.ModelCore
{
    /// <summary>A list of child objects: each item's parent relation is its place in the list.</summary>
    public class RelationalList<T> : ScriptableList<T>
        where T : class, IRelationalObject
    {
        public RelationalList(IRelationalObject parent, string propertyName)
            : base(parent, propertyName)
        {
        }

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

    /// <summary>A list of references to objects held elsewhere: each item knows the owner as a referrer.</summary>
    public class ReferentialList<T> : ScriptableList<T>
        where T : ScriptableObject
    {
        public ReferentialList(IRelationalObject parent, string propertyName)
            : base(parent, propertyName)
        {
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item?.AddReferrer(Parent);
        }

        protected override void SetItem(int index, T item)
        {
            this[index]?.RemoveReferrer(Parent);
            base.SetItem(index, item);
            item?.AddReferrer(Parent);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            item?.RemoveReferrer(Parent);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            items.ForEach(i => i?.RemoveReferrer(Parent));
        }

        public override string BuildCollectionChangeScript(IScriptBuilder scriptBuilder, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables)
        {
            return scriptBuilder.ChangeReferentialList(this, action, newItems, oldItems, newStartingIndex, oldStartingIndex, variables);
        }
    }
}
