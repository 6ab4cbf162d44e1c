using System.Windows;
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    /// <summary>
    /// Interaction logic for LicenceSelectionView.xaml
    /// </summary>
    public partial class LicenceSelectionView : UserControl
    {
        public LicenceSelectionView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The header shows the row index plus one, so the first row reads "1".
        /// </summary>
        private void LicencesDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Using 1-based indexing in the row header
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }
    }
}
