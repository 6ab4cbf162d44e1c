/*
 * Keeps a PropertyTools DataGrid's ColumnDefinitions in step with an ObservableCollection of
 * ColumnDefinition bound through the attached BindableColumns property. When the property gets a
 * new collection, the change callback subscribes to that collection's CollectionChanged, removes
 * the grid's current ColumnDefinition entries and copies the collection in order. After that, the
 * subscribed handler applies each Add, Remove, Replace, Move or Reset on the collection to the
 * grid. The handler uses the event's indexes directly on the grid's list, so both lists are
 * expected to keep the same order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

using GALDALOR.Sesam.Commons.ApplicationCore;

using Microsoft.Xaml.Behaviors;

using PropertyTools.Wpf;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Helper class for binding a column definition for a datagrid control
    /// </summary>
    public class DataGridColumnsBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Registered as an attached property so XAML can bind a column collection onto a DataGrid;
        /// the callback runs whenever the bound value changes to a different object.
        /// </summary>
        public static readonly DependencyProperty BindableColumnsProperty =
            DependencyProperty.RegisterAttached(
                "BindableColumns",
                typeof(ObservableCollection<ColumnDefinition>),
                typeof(DataGridColumnsBehavior),
                new UIPropertyMetadata(OnDataGridColumnsPropertyChanged));

        public static void SetBindableColumns(DependencyObject element, ObservableCollection<ColumnDefinition> value)
        {
            element.SetValue(BindableColumnsProperty, value);
        }

        public static ObservableCollection<ColumnDefinition> GetBindableColumns(DependencyObject element)
        {
            return (ObservableCollection<ColumnDefinition>)element.GetValue(BindableColumnsProperty);
        }

        private static void OnDataGridColumnsPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            // Values set on anything other than a DataGrid, and null or other collection types,
            // are ignored and leave the grid's columns untouched.
            if (source is not DataGrid dataGrid) return;
            if (e.NewValue is not ObservableCollection<ColumnDefinition> columns) return;

            // Subscribing before copying means later edits to this collection are applied to this
            // same grid, which the handler captures.
            RegisterColumnsChangedHandler(dataGrid, columns);

            dataGrid.ColumnDefinitions.RemoveWhere(pd => pd is ColumnDefinition);

            foreach (var column in columns)
                dataGrid.ColumnDefinitions.Add(column);
        }

        private static void RegisterColumnsChangedHandler(DataGrid dataGrid,
            INotifyCollectionChanged columns)
        {
            columns.CollectionChanged += (_, args) =>
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Reset:
                        dataGrid.ColumnDefinitions.Clear();
                        break;
                    case NotifyCollectionChangedAction.Add:
                        if (args.NewItems != null)
                        {
                            // Items are inserted from the event's start index onward, so two
                            // columns added at index 2 land at 2 and 3 in their original order; a
                            // negative index means no position was reported, and the items are
                            // appended instead.
                            var index = args.NewStartingIndex;
                            foreach (ColumnDefinition column in args.NewItems)
                            {
                                if (index < 0)
                                    dataGrid.ColumnDefinitions.Add(column);
                                else
                                    dataGrid.ColumnDefinitions.Insert(index++, column);
                            }
                        }

                        break;
                    case NotifyCollectionChangedAction.Remove:
                        if (args.OldItems != null)
                        {
                            foreach (ColumnDefinition column in args.OldItems)
                            {
                                dataGrid.ColumnDefinitions.Remove(column);
                            }
                        }

                        break;
                    // Only the first new item is used, and it overwrites the grid slot at the same
                    // index; a Replace whose new item is not a ColumnDefinition falls to the next
                    // case and does nothing.
                    case NotifyCollectionChangedAction.Replace
                        when args.NewItems is { Count: > 0 } && args.NewItems[0] is ColumnDefinition columnDefinition:
                        dataGrid.ColumnDefinitions[args.NewStartingIndex] = columnDefinition;
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        break;
                    // Moves are replayed by index: with old 1 and new 3, the column at 1 is taken
                    // out and reinserted at 3 of the shortened list, which matches how
                    // ObservableCollection.Move reports positions; a negative index skips the
                    // move.
                    case NotifyCollectionChangedAction.Move
                        when args.OldStartingIndex >= 0 && args.NewStartingIndex >= 0:
                    {
                        var moved = dataGrid.ColumnDefinitions[args.OldStartingIndex];
                        dataGrid.ColumnDefinitions.RemoveAt(args.OldStartingIndex);
                        dataGrid.ColumnDefinitions.Insert(args.NewStartingIndex, moved);
                        break;
                    }
                    case NotifyCollectionChangedAction.Move:
                        break;
                    default:
                        break;
                }
            };
        }
    }
}
