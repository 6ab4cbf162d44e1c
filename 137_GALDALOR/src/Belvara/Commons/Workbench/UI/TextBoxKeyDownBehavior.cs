using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  /// <summary>
  /// Makes the numeric keypad decimal key type the current culture's decimal separator instead of
  /// the fixed character the key would produce.
  /// </summary>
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
      if (args.Key == Key.Decimal)
        newChar = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
      else
        return;

      int position = textbox.SelectionStart;
      // Trim only strips selected characters from the ends of the text, not the selection span
      // itself. The insert index is read after Trim, so it can point past a shortened text.
      textbox.Text = textbox.Text.Trim(textbox.SelectedText.ToCharArray()).Insert(textbox.SelectionStart, newChar);
      // Puts the caret after the inserted separator; this assumes the separator is one character
      // long.
      textbox.SelectionStart = position + 1;
      args.Handled = true;
    }
  }
}
