/*
 * Makes Enter commit a TextBox's Text binding at once by pushing the current text to the source,
 * independent of the binding's UpdateSourceTrigger. Subscribes to KeyDown on attach and
 * unsubscribes on detach.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public class TextBoxEnterBehavior : Behavior<TextBox>
  {
    protected override void OnAttached()
    {
      AssociatedObject.KeyDown += OnTextBoxKeyEnterDown;
      base.OnAttached();
    }
    protected override void OnDetaching()
    {
      AssociatedObject.KeyDown -= OnTextBoxKeyEnterDown;
      base.OnDetaching();
    }
    
    private void OnTextBoxKeyEnterDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Enter)
      {
        BindingExpression bindingExpression = AssociatedObject.GetBindingExpression(TextBox.TextProperty);
        if (bindingExpression != null)
          bindingExpression.UpdateSource();
        // Enter is marked handled even when Text has no binding, so handlers further along the
        // route do not see it as unhandled.
        e.Handled = true;
      }
    }
  }
}
