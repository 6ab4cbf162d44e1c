/*
 * Text column whose editing TextBox rejects typed characters that are not digits or a minus sign.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MELVENIX.Sesam.Wind.Helpers.Windows.Xaml
{
    public class DataGridNumericColumn : DataGridTextColumn
    {
        private const string IntegerRegEx = "^-?\\d+$";

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            var edit = editingElement as TextBox;

            if (edit != null)
            {
                edit.PreviewTextInput += OnPreviewTextInput;
            }

            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }

        private static void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each input chunk is checked alone, so '-' passes anywhere in the cell and '7'
            // passes, while '.' or 'a' is swallowed by setting Handled.
            e.Handled = e.Text != "-" && !new Regex(IntegerRegEx).IsMatch(e.Text);
        }
    }
}
