/*
 * Turns cell selection in registered data grids into highlight messages published on the event
 * aggregator. SetupCellSelectionHighlighting tracks each grid weakly and hooks value-changed
 * notifications for its current cell and selection cell. Each change is folded into a single
 * queued dispatcher operation, so HandleSelectionChange runs once per burst and reads the selected
 * rows. Subscriptions follow the grid's load state: unloading removes them and arms a Loaded
 * handler that sets them up again, and Dispose aborts any pending operation and detaches
 * everything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using PropertyTools.Wpf;
using ConceptDataGrid = PropertyTools.Wpf.DataGrid;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Handlers;

public class DataGridSelectionHighlightHandler : IDataGridSelectionHighlightHandler
{
    /// <summary>
    /// When null, SetupCellSelectionHighlighting returns at once, so no grid is hooked and
    /// HandleSelectionChange never runs.
    /// </summary>
    private readonly IEventAggregator? eventAggregator;
    /// <summary>
    /// Weak references, so tracking alone does not keep a grid alive; Dispose walks this list to
    /// detach the Loaded and Unloaded handlers.
    /// </summary>
    private readonly List<WeakReference<CustomDataGrid>> trackedWorkspaceObjectGrids = new();
    /// <summary>
    /// Keeps the exact descriptor, source and delegate instance, because RemoveValueChanged
    /// detaches only when given the same handler that was added.
    /// </summary>
    private readonly List<(DependencyPropertyDescriptor pd, object source, EventHandler handler)> valueChangedSubscriptions = new();
    /// <summary>
    /// At most one queued HandleSelectionChange exists at a time; a newer change aborts the older
    /// one.
    /// </summary>
    private DispatcherOperation? pendingSelectionChange;

    public DataGridSelectionHighlightHandler(IEventAggregator? eventAggregator)
    {
        this.eventAggregator = eventAggregator;
    }

    public void SetupCellSelectionHighlighting(CustomDataGrid dataGrid)
    {
        if (eventAggregator is null)
        {
            return;
        }

        // Track the grid and drop grids that are no longer alive
        if (!trackedWorkspaceObjectGrids.Any(wr => wr.TryGetTarget(out var g) && ReferenceEquals(g, dataGrid)))
        {
            trackedWorkspaceObjectGrids.Add(new WeakReference<CustomDataGrid>(dataGrid));
        }
        // Pruning runs on every call, so the list keeps only grids that are still alive.
        trackedWorkspaceObjectGrids.RemoveAll(wr => !wr.TryGetTarget(out _));

        // A grid that is already subscribed is not hooked twice; unloading removes its entries, so
        // a reloaded grid passes this check.
        if (valueChangedSubscriptions.Any(s => ReferenceEquals(s.source, dataGrid)))
        {
            return;
        }
        SubscribeValueChanged(ConceptDataGrid.CurrentCellProperty, dataGrid);
        SubscribeValueChanged(ConceptDataGrid.SelectionCellProperty, dataGrid);
        // Removing before adding keeps a single Unloaded handler per grid across repeated setups.
        dataGrid.Unloaded -= OnGridUnloaded;
        dataGrid.Unloaded += OnGridUnloaded;
    }

    public void Dispose()
    {
        pendingSelectionChange?.Abort();
        pendingSelectionChange = null;

        foreach (var sub in valueChangedSubscriptions)
        {
            sub.pd.RemoveValueChanged(sub.source, sub.handler);
        }
        valueChangedSubscriptions.Clear();
        foreach (var wr in trackedWorkspaceObjectGrids)
        {
            if (wr.TryGetTarget(out var g))
            {
                g.Unloaded -= OnGridUnloaded;
                g.Loaded -= OnGridLoaded;
            }
        }
        trackedWorkspaceObjectGrids.Clear();
        GC.SuppressFinalize(this);
    }

    private void OnGridUnloaded(object sender, RoutedEventArgs e)
    {
        if (sender is not CustomDataGrid grid)
        {
            return;
        }
        grid.Unloaded -= OnGridUnloaded;
        foreach (var sub in valueChangedSubscriptions.Where(s => ReferenceEquals(s.source, grid)))
        {
            sub.pd.RemoveValueChanged(sub.source, sub.handler);
        }
        valueChangedSubscriptions.RemoveAll(s => ReferenceEquals(s.source, grid));
        // Armed here so that the next load runs OnGridLoaded and restores the subscriptions
        // removed above; the -= keeps duplicates from stacking.
        grid.Loaded -= OnGridLoaded;
        grid.Loaded += OnGridLoaded;
    }

    private void OnGridLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is not CustomDataGrid grid)
        {
            return;
        }
        grid.Loaded -= OnGridLoaded;
        SetupCellSelectionHighlighting(grid);
    }

    private void SubscribeValueChanged(
        DependencyProperty property,
        CustomDataGrid dataGrid)
    {
        // The descriptor is looked up on the base grid type; a null result silently skips this
        // subscription.
        var pd = DependencyPropertyDescriptor.FromProperty(property, typeof(ConceptDataGrid));
        if (pd is null)
        {
            return;
        }

        EventHandler handler = (sender, _) =>
        {
            if (sender is CustomDataGrid grid)
            {
                ScheduleSelectionChange(grid);
            }
        };
        pd.AddValueChanged(dataGrid, handler);
        valueChangedSubscriptions.Add((pd, dataGrid, handler));
    }

    private void ScheduleSelectionChange(CustomDataGrid grid)
    {
        // Moving the current cell and the selection cell together fires two notifications;
        // aborting the earlier operation means only the last one is handled, at DataBind priority.
        pendingSelectionChange?.Abort();
        pendingSelectionChange = grid.Dispatcher.InvokeAsync(
            () => HandleSelectionChange(grid),
            DispatcherPriority.DataBind);
    }

    private void HandleSelectionChange(CustomDataGrid grid)
    {
        pendingSelectionChange = null;
        var source = grid.ItemsSource;
        if (source is null)
        {
            return;
        }

        // Get the selected row range
        var (rowMin, rowMax) = grid.GetSelectedRowRange();
        // A negative bound means there is no selection; a start at or past the item count means
        // the selection no longer fits the items.
        if (rowMin < 0 || rowMax < 0 || rowMin >= source.Count)
        {
            return;
        }

        // Collect IWorkspaceObjects from selected rows
        var workspaceObjects = new HashSet<IWorkspaceObject>();
        IConcept? parentConcept = null;

        // The upper bound is clamped to the item count: rows 2 to 5 over 4 items visit rows 2 and
        // 3 only.
        for (int i = rowMin; i <= rowMax && i < source.Count; i++)
        {
            if (source[i] is IWorkspaceObject wo)
            {
                workspaceObjects.Add(wo);

                // Get the parent concept from the first workspace object
                if (parentConcept is null)
                {
                    // Taken from the first object whose parent relation target is an IConcept;
                    // objects before it that have no such parent are still collected.
                    parentConcept = wo.GetParentRelation()?.Target as IConcept;
                }
            }
        }

        // Publish highlight message
        if (workspaceObjects.Count > 0 && parentConcept is not null)
        {
            // If objects were found but none has a concept parent, neither branch publishes and
            // the previous highlight stays.
            var highlightMessage = new HighlightWorkspaceObjectsMessage(
                this,
                workspaceObjects,
                parentConcept);
            eventAggregator.Publish(highlightMessage);
            return;
        }

        // Clear highlight when no workspace objects are selected
        if (workspaceObjects.Count == 0)
        {
            // An empty set with a null concept is the clear signal, sent whenever the selected
            // rows hold no workspace objects.
            var clearMessage = new HighlightWorkspaceObjectsMessage(this, Array.Empty<IWorkspaceObject>(), null);
            eventAggregator.Publish(clearMessage);
        }
    }
}
