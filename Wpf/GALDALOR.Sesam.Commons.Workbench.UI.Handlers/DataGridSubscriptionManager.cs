/*
 * Rebuilds a grid's columns when chosen properties change on the object it is bound to.
 * SetupDynamicColumnHandling waits until the grid is loaded, then SetupSubscription finds an
 * INotifyPropertyChanged data context up the tree and attaches a handler that filters on the
 * watched names. A matching change queues a Render-priority refresh that clears the column
 * definitions and rebinds the items. Each subscription is stored under a weak reference to its
 * grid; unloading removes it, and the next load creates a new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using PropertyTools.Wpf;
using PropertyItem = PropertyTools.Wpf.PropertyItem;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Handlers;

public class DataGridSubscriptionManager : IDataGridSubscriptionManager
{
    /// <summary>
    /// WeakReference does not override equality, so keys match by instance; only the exact
    /// reference captured by a subscription's handlers can find or remove its entry.
    /// </summary>
    private readonly Dictionary<WeakReference, DataGridSubscription> dataGridSubscriptions = new();

    public void SetupDynamicColumnHandling(LocalDataGrid dataGrid, PropertyItem property, IReadOnlyCollection<string> watchedProperties)
    {
        // With nothing to watch, no handler is attached at all.
        if (watchedProperties.Count == 0)
        {
            return;
        }

        // Wait for the DataGrid to be fully loaded and in the visual tree
        if (dataGrid.IsLoaded)
        {
            SetupSubscription(dataGrid, watchedProperties);
        }
        else
        {
            // The local handler removes itself on the first Loaded, so setup runs once even if the
            // grid loads repeatedly.
            dataGrid.Loaded += OnLoaded;

            void OnLoaded(object sender, RoutedEventArgs e)
            {
                // Remove the event handler
                dataGrid.Loaded -= OnLoaded;
                SetupSubscription(dataGrid, watchedProperties);
            }
        }
    }

    private void SetupSubscription(LocalDataGrid dataGrid, IReadOnlyCollection<string> watchedProperties)
    {
        var bindingSource = GetBindingSource(dataGrid);
        // Without a notifying data context there is nothing to listen to, and the grid gets no
        // dynamic column handling.
        if (bindingSource is null)
        {
            return;
        }

        // Create weak reference to the DataGrid
        var weakDataGridRef = new WeakReference(dataGrid);

        // Create the handler filtering on the watched properties
        bindingSource.PropertyChanged += Handler;
        DataGridSubscription subscription = new DataGridSubscription
        {
            PropertyChangedHandler = Handler,
            BindingSource = bindingSource,
            WatchedProperties = watchedProperties,
            DataGridElement = dataGrid
        };

        // Each setup creates a new key, so a reload adds a fresh entry rather than replacing an
        // old one.
        dataGridSubscriptions[weakDataGridRef] = subscription;

        // Clean up the subscription when the DataGrid is unloaded
        dataGrid.Unloaded += UnloadedHandler;

        // Clean up any dead references
        CleanupDeadReferences();
        return;

        // Null property names and names outside the watched set are ignored: when watching
        // "Count", a change to "Name" does nothing.
        void Handler(object? sender, PropertyChangedEventArgs eventArgs)
        {
            // Early exit optimization
            if (eventArgs.PropertyName is null || !watchedProperties.Contains(eventArgs.PropertyName))
            {
                return;
            }

            HandleDynamicColumnStructureChange(weakDataGridRef);
        }

        // Cleanup detaches the PropertyChanged handler; the grid then waits for its next Loaded
        // before subscribing again.
        void UnloadedHandler(object a, RoutedEventArgs c)
        {
            CleanupDataGridSubscription(weakDataGridRef);
            if (a is LocalDataGrid grid)
            {
                grid.Unloaded -= UnloadedHandler;
                grid.Loaded += ReloadedHandler;
            }
        }

        void ReloadedHandler(object a, RoutedEventArgs c)
        {
            if (a is LocalDataGrid grid)
            {
                grid.Loaded -= ReloadedHandler;
                // Reruns the full setup, which looks up the binding source afresh and registers a
                // new weak key.
                SetupSubscription(grid, watchedProperties);
            }
        }
    }

    /// <summary>
    /// Search order: the grid's own DataContext, its direct parent, then each ancestor through the
    /// logical tree, falling back to the visual tree where no logical parent exists. Returns the
    /// first DataContext that implements INotifyPropertyChanged, or null.
    /// </summary>
    private static INotifyPropertyChanged? GetBindingSource(LocalDataGrid dataGrid)
    {
        // Try direct DataContext first
        if (dataGrid.DataContext is INotifyPropertyChanged directDataContext)
        {
            return directDataContext;
        }

        // Walk up the visual tree for the DataContext source
        if (dataGrid.Parent is FrameworkElement parentElement &&
            parentElement.DataContext is INotifyPropertyChanged parentDataContext)
        {
            return parentDataContext;
        }

        var parent = dataGrid.Parent;
        // Stops once an ancestor is not a FrameworkElement or the top of the tree is reached.
        while (parent is FrameworkElement element)
        {
            if (element.DataContext is INotifyPropertyChanged elementDataContext)
            {
                return elementDataContext;
            }
            parent = LogicalTreeHelper.GetParent(element) ?? VisualTreeHelper.GetParent(element);
        }

        return null;
    }

    /// <summary>
    /// Does nothing if the grid has already been collected.
    /// </summary>
    private static void HandleDynamicColumnStructureChange(WeakReference dataGridRef)
    {
        // Check if the DataGrid reference is still alive
        if (dataGridRef.Target is not LocalDataGrid dataGrid)
        {
            return;
        }

        // Schedule the operation to run after the current layout pass completes
        dataGrid.Dispatcher.InvokeAsync(() =>
        {
            try
            {
                // Store current state
                var itemsSource = dataGrid.ItemsSource;
                var currentCell = dataGrid.CurrentCell;

                // Clear column definitions
                dataGrid.ColumnDefinitions.Clear();

                // Force a layout refresh cycle
                dataGrid.ItemsSource = null;
                // Laying out with no source empties the grid, so assigning the saved source again
                // below makes it generate columns from the now empty definitions.
                dataGrid.UpdateLayout();

                // Restore items source
                dataGrid.ItemsSource = itemsSource;
                dataGrid.UpdateLayout();

                // Restore current cell if it's still valid
                if (currentCell.Row < dataGrid.Rows && currentCell.Column < dataGrid.Columns)
                {
                    // Restored only within the new bounds: a current cell in column 4 is dropped
                    // if the rebuilt grid has 3 columns.
                    dataGrid.CurrentCell = currentCell;
                }
            }
            catch (Exception)
            {
                // Silently handle any exceptions during column refresh
                // This prevents crashes during dynamic column updates
            }
        }, DispatcherPriority.Render);
    }

    private void CleanupDataGridSubscription(WeakReference dataGridRef)
    {
        // Unknown keys are ignored, so a second call for the same reference does nothing.
        if (dataGridSubscriptions.TryGetValue(dataGridRef, out var subscription))
        {
            // Remove subscription directly from binding source
            subscription.BindingSource.PropertyChanged -= subscription.PropertyChangedHandler;
            dataGridSubscriptions.Remove(dataGridRef);
        }
    }

    public void CleanupDeadReferences()
    {
        // Materialized with ToList because removing entries while enumerating the dictionary's
        // keys would throw; Dispose does the same.
        var deadReferences = dataGridSubscriptions.Keys.Where(wr => !wr.IsAlive).ToList();
        foreach (var deadRef in deadReferences)
        {
            CleanupDataGridSubscription(deadRef);
        }
    }

    public void Dispose()
    {
        foreach (var weakRef in dataGridSubscriptions.Keys.ToList())
        {
            CleanupDataGridSubscription(weakRef);
        }
        dataGridSubscriptions.Clear();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Holds the handler and the source it was attached to, which CleanupDataGridSubscription needs
    /// to detach it.
    /// </summary>
    private record DataGridSubscription
    {
        public required PropertyChangedEventHandler PropertyChangedHandler { get; init; }
        public required INotifyPropertyChanged BindingSource { get; init; }
        public required IReadOnlyCollection<string> WatchedProperties { get; init; }
        public required FrameworkElement DataGridElement { get; init; }
    }
}
