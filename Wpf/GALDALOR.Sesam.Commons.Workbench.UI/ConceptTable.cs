/*
 * Data grid of concepts whose routed insert and delete commands, and its own new-row creation, all
 * go through WorkspaceService. Inserting only works when DataContext is a CompositeConcept; the
 * element type of ItemsSource decides what kind of concept is created. Deletion maps the selected
 * visual rows to source indices and deletes those concepts one by one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GALDALOR.Sesam.Commons.ConceptCore;
using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

public class ConceptTable : CustomDataGrid
{
  public static readonly ICommand InsertConceptCommand = new RoutedCommand("InsertConcept", typeof(ConceptTable));
  public static readonly ICommand DeleteConceptCommand = new RoutedCommand("DeleteConcept", typeof(ConceptTable));

  /// <summary>
  /// Must be set at construction; every insert, create and delete call goes through it.
  /// </summary>
  public required IWorkspaceService WorkspaceService { get; set; }

  public ConceptTable()
  {
    CommandBindings.Add(new CommandBinding(InsertConceptCommand,
      (_, _) => InsertConcept(),
      (_, e) => e.CanExecute = CanInsertConcept()));
    CommandBindings.Add(new CommandBinding(DeleteConceptCommand,
      (_, _) => DeleteConcept(),
      (_, e) => e.CanExecute = CanDeleteConcept()));
    // The base grid calls this delegate when a row is added. It returns the concept that the
    // workspace created, or null when there is no composite parent.
    CreateItem = CreateNewItem;
    IsMoveAfterEnterEnabled = false;
    // Rows are ordered with a natural comparer, so visual row order can differ from ItemsSource
    // order. GetSelectedRowIndices accounts for this.
    CustomSort = new NaturalSortDescriptionComparer();
  }

  private bool CanDeleteConcept()
  {
    return GetSelectedRowIndices().Any();
  }

  private void DeleteConcept()
  {
    var concepts = ItemsSource.OfType<Concept>().ToList();
    // ElementAtOrDefault plus the null filter drops indices outside the list. ToArray turns every
    // selected row into its concept before the first delete changes the grid.
    foreach (var concept in GetSelectedRowIndices().Select(i => concepts.ElementAtOrDefault(i)).Where(c => c != null).ToArray())
      WorkspaceService.DeleteConcept(concept);
  }

  private bool CanInsertConcept()
  {
    if (DataContext is CompositeConcept composite)
    {
      // The concept type to add is the element type of the bound list, so one grid class serves
      // lists of any concept type.
      var elementType = ItemsSource.GetType().GetListElementType();
      return composite.CanAdd(elementType, false, true);
    }
    return false;
  }

  private void InsertConcept()
  {
    if (DataContext is CompositeConcept composite)
    {
      var elementType = ItemsSource.GetType().GetListElementType();
      WorkspaceService.CreateConcept(elementType, composite, null, false);
    }
  }

  private object CreateNewItem()
  {
    if (DataContext is CompositeConcept composite)
    {
      var elementType = ItemsSource.GetType().GetListElementType();
      return WorkspaceService.CreateConcept(elementType, composite, null, false);
    }
    else return null;
  }

  private IEnumerable<int> GetSelectedRowIndices()
  {
    var selection = GetSelectionRange();
    // Yields nothing unless the selection spans the grid's Columns, so selecting only some cells
    // disables delete.
    if (selection.Columns != Columns)
      yield break;
    // Maps each visual row to its index in ItemsSource, which matters because sorting reorders
    // rows.
    for (int row = selection.TopRow; row <= selection.BottomRow; row++)
      yield return Operator.GetItemsSourceIndex(row);
  }
}
