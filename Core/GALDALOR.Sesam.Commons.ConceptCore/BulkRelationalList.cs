using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
  /// <summary>
  /// A modified <see cref="IRelationalList{T}"/> that is optimized for adding or removing a lot of items at once. In such case only one CollectionChanged event is issued
  /// and single Undo/Redo entry is created.
  /// </summary>
  public sealed class BulkRelationalList<T> :
    ObservableCollection<T>,
    IUndoableList,
    IScriptableList,
    IRelationalContainer,
    IBulkCollection
    where T : class, IRelationalObject
  {
    private readonly IRelationalObject parent;
    private readonly string propertyName;
    private readonly bool isParentPropertyUndoable;
    private bool inBulkMode;

    /// <summary>
    /// Initializes a new instance of the <see cref="BulkRelationalList{T}" /> class.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="propertyName">Name of the property.</param>
    public BulkRelationalList(IRelationalObject parent, string propertyName)
    {
      this.parent = parent;
      this.propertyName = propertyName;

      // A parent that is not undoable counts as undoable, so only an undoable parent can switch
      // recording off per property.
      isParentPropertyUndoable = parent is not IUndoableObject undoableParent || undoableParent.IsPropertyUndoable(propertyName);
    }

    #region IList<T> members

    /// <summary>
    /// Adds the items to the list.
    /// </summary>
    /// <param name="items">The items to add.</param>
    public void AddRange(IList items)
    {
      AddRange(items, Items.Count);
    }

    /// <summary>
    /// Adds the items to the list.
    /// </summary>
    /// <param name="items">The items to add.</param>
    /// <param name="fromIndex">Index to add from and onwards.</param>
    public void AddRange(IList items, int fromIndex)
    {
      ExecuteBulkOperation(() =>
      {
        var index = fromIndex;
        // Cast rather than OfType, so an item of the wrong type throws before anything is
        // inserted.
        var itemsList = items.Cast<T>().ToList();
        var itemsCount = itemsList.Count;
        var addedRelations = new List<T>(itemsCount);

        for (var i = 0; i < itemsCount; i++)
        {
          var newItem = itemsList[i];
          InsertItem(index++, newItem);
          addedRelations.Add(newItem);
        }

        if (addedRelations.Count > 0)
        {
          // Inserts in bulk mode skip renumbering, so every relation from fromIndex onward is
          // rewritten once here.
          UpdateItemRelations(fromIndex);
        }

        if (addedRelations.Count > 0)
        {
          RaiseOnCollectionChanged(new(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedRelations, fromIndex)));
        }
      });
    }

    /// <summary>
    /// Adds or replaces the items in the list.
    /// </summary>
    /// <param name="items">The items to add or replace.</param>
    /// <param name="fromIndex">Index to add or replace from.</param>
    public void AddOrReplaceRange(IList items, int fromIndex)
    {
      ExecuteBulkOperation(() =>
      {
        var itemsList = items.Cast<T>().ToList();

        // Replace as many as possible
        var replacedCount = ReplaceExistingItems(itemsList, fromIndex);

        // Add rest
        AddRemainingItems(itemsList, fromIndex, replacedCount);
      });
    }

    /// <summary>
    /// Replaces as many existing items as possible with new items.
    /// </summary>
    /// <param name="newItems">List of new items.</param>
    /// <param name="fromIndex">Start index from where to replace.</param>
    /// <returns>Number of items actually replaced.</returns>
    private int ReplaceExistingItems(List<T> newItems, int fromIndex)
    {
      var existingItemsCount = Items.Count;
      var replacedItems = new List<T>();
      var changedItems = new List<T>();

      // Replacement stops at the end of the list or when new items run out. Example: 5 items,
      // fromIndex 3, 4 new items gives 2 replaced and 2 appended.
      for (var currentIndex = fromIndex; currentIndex < existingItemsCount && replacedItems.Count < newItems.Count; currentIndex++)
      {
        T newItem = newItems[replacedItems.Count];
        // Remove then insert at the same index keeps the count unchanged, so the loop bound stays
        // valid.
        T replacedItem = RemoveItemInternal(currentIndex);
        InsertItem(currentIndex, newItem);
        changedItems.Add(replacedItem);
        replacedItems.Add(newItem);
      }

      if (replacedItems.Count > 0)
      {
        // Replace args pass new items first and old items second, matching the
        // NotifyCollectionChangedEventArgs constructor order.
        RaiseOnCollectionChanged(new(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, replacedItems, changedItems, fromIndex)));
      }

      return replacedItems.Count;
    }

    /// <summary>
    /// Adds the remaining new items after existing items have been replaced.
    /// </summary>
    /// <param name="newItems">List of all new items.</param>
    /// <param name="fromIndex">Start index from where to add.</param>
    /// <param name="replacedCount">Number of items that were replaced.</param>
    private void AddRemainingItems(List<T> newItems, int fromIndex, int replacedCount)
    {
      var newIndex = fromIndex + replacedCount;
      var initialIndex = newIndex;
      var addedItems = new List<T>();

      for (int i = replacedCount; i < newItems.Count; i++)
      {
        T newItem = newItems[i];
        InsertItem(newIndex++, newItem);
        addedItems.Add(newItem);
      }

      if (addedItems.Count > 0)
      {
        UpdateItemRelations(initialIndex);
      }

      if (addedItems.Count > 0)
      {
        RaiseOnCollectionChanged(new(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedItems, initialIndex)));
      }
    }

    /// <summary>
    /// Removes the items from the list.
    /// </summary>
    /// <param name="items">The items to remove.</param>
    public void RemoveRange(IList items)
    {
      ExecuteBulkOperation(() =>
      {
        // OfType silently drops items of another type, unlike AddRange which throws on them.
        var itemsToRemove = items.OfType<T>().ToList();
        var minIndex = int.MaxValue;
        var removedItems = new List<T>();

        // Remove in reverse order to avoid index shifting issues
        for (int i = itemsToRemove.Count - 1; i >= 0; i--)
        {
          T item = itemsToRemove[i];
          // An item not found in the list is skipped, so duplicates or absent items never fail the
          // call.
          int index = IndexOf(item);

          if (index >= 0)
          {
            minIndex = Math.Min(minIndex, index);
            removedItems.Add(item);
            RemoveItem(index);
          }
        }

        // When the lowest removed index is now past the end, or nothing was removed
        // (int.MaxValue), no relations are left to renumber.
        if (minIndex < Count)
        {
          UpdateItemRelations(minIndex);
        }

        if (removedItems.Count > 0)
        {
          // removedItems is in reverse input order and may not be contiguous, so minIndex is only
          // the lowest position touched.
          RaiseOnCollectionChanged(new(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItems, minIndex != int.MaxValue ? minIndex : -1)));
        }
      });
    }

    /// <summary>
    /// Removes the all items from the list, optimizing it to raise CollectionChanged only once for all removed items.
    /// </summary>
    protected override void ClearItems()
    {
      ExecuteBulkOperation(() =>
      {
        // Get snapshot of items before clearing
        var itemsCopy = this.ToList();

        // Clear without triggering events from base
        foreach (var item in itemsCopy)
        {
          // Parent relations are cut before base.ClearItems because the list is empty afterwards
          // and the items could no longer be reached.
          SetParentRelation(item, null);
        }
        base.ClearItems();

        // Raise CollectionChanged with Reset action
        if (itemsCopy.Count > 0)
        {
          // Undo is recorded as Remove with the item list, while the action override marks it as a
          // Reset.
          RaiseOnCollectionChanged(new(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, itemsCopy), NotifyCollectionChangedAction.Reset));
        }
      });
    }

    private void ExecuteBulkOperation(Action operation)
    {
      // Only a Concept parent gets a buffered transaction; for other parents the operation runs
      // without one.
      var transaction = (parent as Concept)?.BeginBufferedTransaction();
      try
      {
        // While inBulkMode is set, OnCollectionChanged drops base events and per-item relation
        // updates are skipped, leaving the bulk method to raise one notice.
        inBulkMode = true;
        operation();
        // If the operation throws, Complete is skipped; inBulkMode is still reset below, so later
        // single changes on this list raise their events again.
        transaction?.Complete();
      }
      finally
      {
        inBulkMode = false;
        transaction?.Dispose();
      }
    }

    private void RaiseOnCollectionChanged(CollectionChangeEvent collectionChangeEvent)
    {
      // Listeners always get a Reset rather than the detailed args; the detailed args go only to
      // the undo entry.
      base.OnCollectionChanged(new(NotifyCollectionChangedAction.Reset));
      if (parent.GetRoot() is IModifiableObject modifiableRoot)
      {
        modifiableRoot.IsModified = true;
      }

      AddUndoTransaction(collectionChangeEvent);
    }

    #region Modify collection

    /// <summary>
    /// Raises the <see cref="E:CollectionChanged"/> event.
    /// </summary>
    /// <param name="eventArgs">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs eventArgs)
    {
      if (inBulkMode)
      {
        // Events raised during bulk work are dropped so that listeners see one notice and the undo
        // stack gets one entry.
        return;
      }

      base.OnCollectionChanged(eventArgs);

      if (parent.GetRoot() is IModifiableObject modifiableRoot)
      {
        modifiableRoot.IsModified = true;
      }

      AddUndoTransaction(new(eventArgs));
    }

    private void AddUndoTransaction(CollectionChangeEvent collectionChangeEvent)
    {
      if (!isParentPropertyUndoable)
      {
        return;
      }

      // No entry is recorded while the undo service is suspended, for example while an undo or
      // redo is replaying.
      if (((parent as IUndoableObject)?.GetUndoRedoService() is IUndoRedoService undoRedoService) &&
          !undoRedoService.IsSuspended)
      {
        var action = BuildBulkCollectionChangeUndoRedoAction(collectionChangeEvent);
        undoRedoService.AddUndoRedoAction(action);
      }
    }

    private UndoRedoActionBase BuildBulkCollectionChangeUndoRedoAction(CollectionChangeEvent collectionChangeEvent)
    {
      var eventArgs = collectionChangeEvent.EventArgs;
      // ActionOverride lets ClearItems record Reset while still carrying the removed items in
      // OldItems.
      var action = collectionChangeEvent.ActionOverride ?? eventArgs.Action;
      var scriptableObject = parent as IScriptableObject;
      var scriptingService = scriptableObject?.GetScriptingService();
      var scriptBuilder = scriptableObject?.GetScriptBuilder();
      var journalService = scriptableObject?.GetJournalService();
      var script = string.Empty;
      Dictionary<string, object> scriptVariables = null;
      var scriptableList = this as IScriptableList;

      // Do not run script on collection changes if script is deferred and will be run when transaction is committed.
      if ((scriptingService != null) && (scriptBuilder != null) && (journalService != null) && !journalService.IsSuspended)
      {
        if (scriptableObject.IsPropertyScriptable((scriptableList as IRelationalContainer)?.GetPropertyName()))
        {
          var referenceNames = ScriptingUtilities.GetReferenceNames(new object[] { scriptableObject });
          var unboundReferenceNames = scriptingService.RemoveReferencesInContext(referenceNames);
          var referenceStatementsList = scriptBuilder?.BuildReferenceStatements(unboundReferenceNames);
          var collectionChangeScript = scriptableList?.BuildCollectionChangeScript(scriptBuilder, action, eventArgs.NewItems, eventArgs.OldItems, eventArgs.NewStartingIndex, eventArgs.OldStartingIndex, referenceNames);
          script = referenceStatementsList + collectionChangeScript;
          scriptVariables = scriptingService.BindVariables(unboundReferenceNames);
        }
      }

      // Check if the changes are bulk
      var changedItems = eventArgs.NewItems ?? eventArgs.OldItems;
      // More than one changed item uses the bulk undo action; a single item uses the ordinary one.
      if (changedItems != null && changedItems.Count > 1)
      {
        // Use consistent bulk action
        return new BulkCollectionChangeUndoRedoAction(this, action, eventArgs.NewItems, eventArgs.OldItems, eventArgs.NewStartingIndex, eventArgs.OldStartingIndex, script, scriptVariables);
      }

      // Use regular action
      return new CollectionChangeUndoRedoAction(this, action, eventArgs.NewItems, eventArgs.OldItems, eventArgs.NewStartingIndex, eventArgs.OldStartingIndex, script, scriptVariables);
    }

    /// <summary>
    /// Inserts the item in the <see cref="BulkRelationalList{T}"/> at the specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="item">The item to add.</param>
    protected override void InsertItem(int index, T item)
    {
      // The relation is set before the base insert, so it already points at the new index when
      // CollectionChanged fires.
      SetParentRelation(item, new ItemRelation(this, index));
      base.InsertItem(index, item);

      if (!inBulkMode)
      {
        // Single inserts shift later items, so their stored indices are refreshed starting just
        // after the new item.
        UpdateItemRelations(index + 1);
      }
    }

    /// <summary>
    /// Removes an item from the list.
    /// </summary>
    protected override void RemoveItem(int index)
    {
      RemoveItemInternal(index);
    }

    /// <summary>
    /// Sets the item in the <see cref="BulkRelationalList{T}"/> to the specified value.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="item">The item.</param>
    protected override void SetItem(int index, T item)
    {
      // The previous item loses its parent relation before it is replaced.
      var existingItem = this[index];
      SetParentRelation(existingItem, null);
      base.SetItem(index, item);
      SetParentRelation(item, new ItemRelation(this, index));
    }

    /// <summary>
    /// Internal method to remove an item and optionally update relations.
    /// </summary>
    private T RemoveItemInternal(int index)
    {
      var oldItem = this[index];
      SetParentRelation(oldItem, null);
      base.RemoveItem(index);

      if (!inBulkMode)
      {
        // After a single removal, later items move down one place, so renumbering starts at the
        // removed index.
        UpdateItemRelations(index);
      }

      return oldItem;
    }

    /// <summary>
    /// Updates the indices of the relations of the item.
    /// </summary>
    private void UpdateItemRelations(int fromIndex)
    {
      for (var i = fromIndex; i < Items.Count; ++i)
      {
        var item = Items[i];
        SetParentRelation(item, new ItemRelation(this, i));
      }
    }

    private void SetParentRelation(T item, Relation relation)
    {
      item.SetParentRelation(relation);
    }

    #endregion //  Modify collection

    #endregion //  IList<T> members

    #region IUndoableList members

    /// <summary>
    /// Inserts the item at to the specified index;
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="item">The item to add.</param>
    void IUndoableList.InsertItem(int index, object item)
    {
      // A non-T object becomes null through as; the interface cast in SetItem throws instead.
      InsertItem(index, item as T);
    }

    /// <summary>
    /// Removes the item at the specified index.
    /// </summary>
    /// <param name="index">The index.</param>
    void IUndoableList.RemoveItem(int index)
    {
      RemoveItem(index);
    }

    /// <summary>
    /// Replaces the item at the specified index to the specified item.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="item">The item.</param>
    void IUndoableList.SetItem(int index, object item)
    {
      SetItem(index, (T)item);
    }

    /// <summary>
    /// Moves the the item at the specified old index to the specified new index in the list.
    /// </summary>
    /// <param name="oldIndex">Old index.</param>
    /// <param name="newIndex">New index.</param>
    void IUndoableList.MoveItem(int oldIndex, int newIndex)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Clears all items in the list.
    /// </summary>
    void IUndoableList.ClearItems()
    {
      ClearItems();
    }

    #endregion //  IUndoableList members

    #region IRelationalContainer members

    /// <summary>
    /// Gets the parent of the relational object.
    /// </summary>
    IRelationalObject IRelationalContainer.GetParent()
    {
      return parent;
    }

    /// <summary>
    /// Gets the name of the property that holds this list.
    /// </summary>
    string IRelationalContainer.GetPropertyName()
    {
      return propertyName;
    }

    #endregion //  IRelationalContainer members

    #region IScriptableList members

    /// <summary>
    /// Builds the collection-changed script.
    /// </summary>
    /// <param name="scriptBuilder">The script builder.</param>
    /// <param name="action">The action.</param>
    /// <param name="newItems">The new items.</param>
    /// <param name="oldItems">The old items.</param>
    /// <param name="newStartingIndex">The new index to change.</param>
    /// <param name="oldStartingIndex">The old index to change.</param>
    /// <param name="variables">A map of local variables used by script builder.</param>
    string IScriptableList.BuildCollectionChangeScript(IScriptBuilder scriptBuilder, NotifyCollectionChangedAction action, IList newItems, IList oldItems, int newStartingIndex, int oldStartingIndex, Dictionary<string, object> variables)
    {
      return scriptBuilder.ChangeBulkCollection(this, action, newItems, oldItems, newStartingIndex, oldStartingIndex, variables);
    }

    /// <summary>
    /// ActionOverride, when set, replaces EventArgs.Action for the undo and script entry.
    /// </summary>
    private record CollectionChangeEvent(NotifyCollectionChangedEventArgs EventArgs, NotifyCollectionChangedAction? ActionOverride = null);

    #endregion //  IScriptableList members
  }
}
