using System;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization
{
    /// <summary>
    /// Shows the wait cursor from construction until Dispose; use in a using block so the cursor is
    /// reset even if the work throws.
    /// </summary>
    public class WaitCursorScope : IDisposable
    {
        private readonly VisualizationViewModel v;

        public WaitCursorScope(VisualizationViewModel v)
        {
            this.v = v;
            v.Cursor = System.Windows.Input.Cursors.Wait;
        }

        public void Dispose()
        {
            v.Cursor = null;
        }
    }
}
