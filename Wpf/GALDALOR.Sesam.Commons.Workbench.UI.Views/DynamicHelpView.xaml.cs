/*
 * Code-behind for the dynamic help view. Pressing Enter in the search box starts a search on the
 * view model, and the DataContextChanged handler is attached but has an empty body.
 */
using System.Windows;
using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Views
{
    /// <summary>
    /// Interaction logic for DynamicHelpView.xaml
    /// </summary>
    public partial class DynamicHelpView
    {
        public DynamicHelpView()
        {
            InitializeComponent();

            DataContextChanged += DynamicHelpView_DataContextChanged;
        }

        private void DynamicHelpView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void SearchBoxKeydown(object sender, KeyEventArgs e)
        {
            // DataContext must be a DynamicHelpViewModel here, or the cast throws. Keys other than
            // Enter are ignored.
            if (e.Key == Key.Enter)
            {
                ((DynamicHelpViewModel)DataContext).Search();
            }
        }
    }
}
