/*
 * Wraps a LocalDataGrid in an Expander that starts collapsed and opens downward, so a grid can be
 * shown as an expandable section. The grid is created once in the constructor with the given
 * services, a white background and stretched layout, and becomes the Expander's content. The
 * remaining properties and methods forward directly to the inner grid, so callers set editing
 * rights, bindings and header formats through this wrapper.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using PropertyTools.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class LocalExpandableDataGrid : Expander
    {
        public LocalExpandableDataGrid(IDialogService dialogService, IMessageBoxService messageBoxService, ILocalizationService localizationService, IUndoRedoService undoRedoService)
        {
            DataGrid = new LocalDataGrid
            {
                DialogService = dialogService,
                MessageBoxService = messageBoxService,
                LocalizationService = localizationService,
                UndoRedoService = undoRedoService,
                Background = Brushes.White,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };
            Content = DataGrid;
            IsExpanded = false;
            ExpandDirection = ExpandDirection.Down;
        }

        /// <summary>
        /// The same instance for the wrapper's lifetime; exposed so callers can reach grid members
        /// the wrapper does not forward.
        /// </summary>
        public LocalDataGrid DataGrid { get; }

        public bool AutoGenerateColumns
        {
            get => DataGrid.AutoGenerateColumns;
            set => DataGrid.AutoGenerateColumns = value;
        }

        public bool AutoInsert
        {
            get => DataGrid.AutoInsert;
            set => DataGrid.AutoInsert = value;
        }

        public bool CanDelete
        {
            get => DataGrid.CanDelete;
            set => DataGrid.CanDelete = value;
        }

        public bool CanInsert
        {
            get => DataGrid.CanInsert;
            set => DataGrid.CanInsert = value;
        }

        /// <summary>
        /// The binding targets the inner grid, so a path without an explicit source resolves
        /// against the grid's DataContext.
        /// </summary>
        public void SetItemsSourceBinding(Binding binding)
        {
            DataGrid.SetBinding(PropertyTools.Wpf.DataGrid.ItemsSourceProperty, binding);
        }

        public void SetRowHeadersSourceBinding(Binding binding)
        {
            DataGrid.SetBinding(PropertyTools.Wpf.DataGrid.RowHeadersSourceProperty, binding);
        }

        public void SetColumnHeadersSourceBinding(Binding binding)
        {
            DataGrid.SetBinding(PropertyTools.Wpf.DataGrid.ColumnHeadersSourceProperty, binding);
        }

        public string RowHeadersFormatString
        {
            get => DataGrid.RowHeadersFormatString;
            set => DataGrid.RowHeadersFormatString = value;
        }

        public string ColumnHeadersFormatString
        {
            get => DataGrid.ColumnHeadersFormatString;
            set => DataGrid.ColumnHeadersFormatString = value;
        }
    }
}
