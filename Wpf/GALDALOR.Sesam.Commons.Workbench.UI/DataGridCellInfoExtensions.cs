/*
 * Extension telling whether a DataGrid cell reference has both a row item and a column.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public static class DataGridCellInfoExtensions
    {
        public static bool IsValid(this DataGridCellInfo cellInfo)
        {
            return cellInfo.Item != null && cellInfo.Column != null;
        }
    }
}
