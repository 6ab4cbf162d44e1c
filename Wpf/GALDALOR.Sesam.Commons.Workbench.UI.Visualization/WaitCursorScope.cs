/*
 * Sets the view model's cursor to the wait cursor when constructed and clears it when disposed, so
 * a using block shows a busy cursor throughout.
 */
using System;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization
{
    public class WaitCursorScope : IDisposable
    {
        private readonly VisualizationViewModel viewModel;

        public WaitCursorScope(VisualizationViewModel viewModel)
        {
            this.viewModel = viewModel;
            viewModel.Cursor = System.Windows.Input.Cursors.Wait;
        }

        public void Dispose()
        {
            // Clears the cursor to null instead of restoring an earlier value, so an inner scope
            // ending also removes an outer scope's wait cursor.
            viewModel.Cursor = null;
        }
    }
}
