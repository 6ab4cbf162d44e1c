/*
 * Keeps a selection in only one of the built-in and user-defined template lists: choosing an item
 * in either list clears the other's selection.
 */
using System.Windows.Controls;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public partial class TemplateListView : UserControl
    {
        public TemplateListView()
        {
            InitializeComponent();

            BuiltInTemplateList.SelectionChanged += (sender, args) =>
                {
                    // The null check stops the cleared list's own SelectionChanged from clearing
                    // the first list in turn.
                    if (BuiltInTemplateList.SelectedItem != null)
                    {
                        UserDefinedTemplateList.SelectedItem = null;
                    }
                };

            UserDefinedTemplateList.SelectionChanged += (sender, args) =>
                {
                    if (UserDefinedTemplateList.SelectedItem != null)
                    {
                        BuiltInTemplateList.SelectedItem = null;
                    }
                };
        }
    }
}
