/*
 * Turns a grid's selected cells into a HighlightWorkspaceObjectsMessage on the event aggregator.
 * Each workspace object is collected once. The target concept comes from the first object whose
 * parent relation has an IConcept target.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public class ExtendedDataGridSelectionHighlightHandler : IExtendedDataGridSelectionHighlightHandler, IDisposable
  {
    private readonly IEventAggregator eventAggregator;

    public ExtendedDataGridSelectionHighlightHandler(IEventAggregator eventAggregator)
    {
      this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
    }

    public void PublishHighlightMessage(object sender, IList<DataGridCellInfo> selectedCells)
    {
      // A set, so that several cells on the same row item add that object only once.
      var selectedWorkspaceObjects = new HashSet<IWorkspaceObject>();
      IConcept target = null;
      foreach (var dataGridCellInfo in selectedCells)
      {
        if (dataGridCellInfo.Item is IWorkspaceObject p)
        {
          selectedWorkspaceObjects.Add(p);
          if(target == null)
            target = p.GetParentRelation()?.Target as IConcept;
        }
      }

      // If objects are selected but none has a concept target, nothing is published; an empty
      // selection publishes an empty message with a null target.
      if (selectedWorkspaceObjects.Count > 0 && target != null)
        eventAggregator.Publish(new HighlightWorkspaceObjectsMessage(sender, selectedWorkspaceObjects, target));
      else if (selectedWorkspaceObjects.Count == 0)
        eventAggregator.Publish(new HighlightWorkspaceObjectsMessage(sender, Array.Empty<IWorkspaceObject>(), null));
    }

    public void Dispose() => GC.SuppressFinalize(this);
  }
}
