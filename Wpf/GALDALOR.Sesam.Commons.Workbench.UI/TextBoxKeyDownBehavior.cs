/*
 * Replaces the numeric keypad's decimal key with the current culture's decimal separator, so
 * keypad entry matches what number parsing expects. Other keys pass through untouched.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public class TextBoxKeyDownBehavior : Behavior<TextBox>
  {
    protected override void OnAttached()
    {
      AssociatedObject.KeyDown += AssociatedObjectKeyDown;
      base.OnAttached();
    }
    protected override void OnDetaching()
    {
      AssociatedObject.KeyDown -= AssociatedObjectKeyDown;
      base.OnDetaching();
    }
    
    private void AssociatedObjectKeyDown(object sender, KeyEventArgs args)
    {
      TextBox textbox = sender as TextBox;
      if (textbox == null)
        return;

      string newChar;
      // Only Key.Decimal is handled. Under a culture whose separator is ",", the keypad key
      // inserts "," whatever the keyboard layout sends.
      if (args.Key == Key.Decimal)
        newChar = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
      else
        return;

      int position = textbox.SelectionStart;
      // Replaces the selected span with the separator, inserted at the start of the selection.
      textbox.Text = textbox.Text.Remove(position, textbox.SelectionLength).Insert(position, newChar);
      // Places the caret after the inserted text, which assumes a one-character separator. For
      // example, "12" with the caret at 2 becomes "12," with the caret at 3.
      textbox.SelectionStart = position + 1;
      args.Handled = true;
    }
  }
}
