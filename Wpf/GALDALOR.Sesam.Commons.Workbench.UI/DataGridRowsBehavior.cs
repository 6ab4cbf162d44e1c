/*
 * Mirrors an ObservableCollection of RowDefinition onto a PropertyTools DataGrid's RowDefinitions
 * through the attached BindableRows property. Binding a new collection subscribes to its change
 * events, removes the grid's existing RowDefinition entries and adds the collection's rows in
 * order. Later Add, Remove, Replace, Move and Reset notifications are applied to the grid one at a
 * time, which relies on both lists sharing the same order.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

using GALDALOR.Sesam.Commons.ApplicationCore;

using Microsoft.Xaml.Behaviors;

using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Helper class for binding a row definition for a datagrid control
    /// </summary>
    public class DataGridRowsBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// The change callback runs whenever the attached value is set to a different object, and
        /// that is when the grid's rows are rebuilt.
        /// </summary>
        public static readonly DependencyProperty BindableRowsProperty =
            DependencyProperty.RegisterAttached(
                "BindableRows",
                typeof(ObservableCollection<RowDefinition>),
                typeof(DataGridRowsBehavior),
                new UIPropertyMetadata(OnDataGridRowsPropertyChanged));

        public static ObservableCollection<RowDefinition> GetBindableRows(DependencyObject element)
        {
            return (ObservableCollection<RowDefinition>)element.GetValue(BindableRowsProperty);
        }

        public static void SetBindableRows(DependencyObject element, ObservableCollection<RowDefinition> value)
        {
            element.SetValue(BindableRowsProperty, value);
        }

        private static void OnDataGridRowsPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            // Only a DataGrid target with a RowDefinition collection is handled; null or another
            // type leaves the rows as they are.
            if (source is not DataGrid dataGrid) return;
            if (e.NewValue is not ObservableCollection<RowDefinition> rows) return;

            RegisterRowsChangedHandler(dataGrid, rows);

            // Existing rows are removed before copying, so the grid ends up with exactly the bound
            // collection's rows in the collection's order.
            dataGrid.RowDefinitions.RemoveWhere(pd => pd is RowDefinition);

            foreach (var row in rows)
                dataGrid.RowDefinitions.Add(row);
        }

        private static void RegisterRowsChangedHandler(DataGrid dataGrid, INotifyCollectionChanged rows)
        {
            rows.CollectionChanged += (sender, args) =>
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Reset:
                        dataGrid.RowDefinitions.Clear();
                        break;
                    case NotifyCollectionChangedAction.Add:
                        if (args.NewItems != null)
                        {
                            // Rows are inserted from the reported start index upward, so three
                            // rows added at index 0 become rows 0, 1 and 2; a negative index
                            // appends them at the end.
                            var index = args.NewStartingIndex;
                            foreach (RowDefinition row in args.NewItems)
                            {
                                if (index < 0) dataGrid.RowDefinitions.Add(row);
                                else dataGrid.RowDefinitions.Insert(index++, row);
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        if (args.OldItems != null)
                        {
                            // Rows are removed by reference, not by index, so each old row is
                            // found wherever it sits in the grid.
                            foreach (RowDefinition row in args.OldItems)
                            {
                                dataGrid.RowDefinitions.Remove(row);
                            }
                        }
                        break;
                    // Only the first replacement row is applied, at the reported index; a Replace
                    // without a RowDefinition falls to the default case and changes nothing.
                    case NotifyCollectionChangedAction.Replace
                        when args.NewItems is { Count: > 0 } && args.NewItems[0] is RowDefinition rowDefinition:
                        dataGrid.RowDefinitions[args.NewStartingIndex] = rowDefinition;
                        break;
                    // The moved row is removed by reference and reinserted at the new index, so a
                    // row moved from 4 to 1 leaves position 4 and lands at 1; a Move without a
                    // RowDefinition in OldItems is ignored.
                    case NotifyCollectionChangedAction.Move
                        when args.OldItems is { Count: > 0 } && args.OldItems[0] is RowDefinition movedRow:
                        dataGrid.RowDefinitions.Remove(movedRow);
                        dataGrid.RowDefinitions.Insert(args.NewStartingIndex, movedRow);
                        break;
                    default:
                        break;
                }
            };
        }
    }
}
