/*
 * Runs every collection change notification inside an undo transaction opened on the parent when
 * the parent is an UndoableObject, so the actions the change records are grouped into one
 * transaction. With any other parent the notification runs directly.
 */
using System.Collections.Specialized;

namespace GALDALOR.Commons.ModelCore
{
    public class ScopedScriptableList<T> : ScriptableList<T>
    {
        public ScopedScriptableList(IRelationalObject parent, string propertyName)
            : base(parent, propertyName)
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            UndoableObject undoable = this.Parent as UndoableObject;
            if (undoable != null)
            {
                using (var scope = undoable.BeginUndoScope())
                {
                    base.OnCollectionChanged(e);
                    // If the base handler throws, Complete is skipped and disposing the scope
                    // cancels the transaction.
                    scope.Complete();
                }
            }
            else
            {
                base.OnCollectionChanged(e);
            }
        }
    }
}
