using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Handlers
{
    /// <summary>
    /// Interface for DataGrid selection highlighting handlers.
    /// </summary>
    public interface IDataGridSelectionHighlightHandler : IDisposable
    {
        /// <summary>
        /// Sets up cell selection highlighting for a DataGrid.
        /// </summary>
        /// <param name="dataGrid">The DataGrid to set up highlighting for.</param>
        void SetupCellSelectionHighlighting(CustomDataGrid dataGrid);
    }
}
