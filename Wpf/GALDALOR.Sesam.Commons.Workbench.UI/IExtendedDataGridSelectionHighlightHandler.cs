using System.Collections.Generic;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Interface for extended DataGrid selection highlighting handlers with a single PublishHighlightMessage method.
    /// </summary>
    public interface IExtendedDataGridSelectionHighlightHandler : System.IDisposable
    {
        /// <summary>
        /// Publishes highlight messages for the specified cells of a DataGrid.
        /// </summary>
        /// <param name="sender">The sender of the message.</param>
        /// <param name="selectedCells">List of selected cells to highlight.</param>
        void PublishHighlightMessage(object sender, IList<DataGridCellInfo> selectedCells);
    }
}
