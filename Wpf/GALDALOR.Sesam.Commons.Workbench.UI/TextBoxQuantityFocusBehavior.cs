/*
 * While a TextBox has focus, replaces a Text binding that uses a QuantityConverter with a fresh
 * binding on the same path using a new QuantityConverter. The fresh binding copies the culture,
 * parameter, mode and trigger, but not the original converter's own settings. On focus loss, any
 * pending edit is committed and the original binding is put back. The original binding is held in
 * a field between GotFocus and LostFocus, so the two handlers must run in that order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public class TextBoxQuantityFocusBehavior : Behavior<TextBox>
  {
    /// <summary>
    /// Non-null only between a swap in GotFocus and the next LostFocus. When null, LostFocus does
    /// nothing, so text boxes without a QuantityConverter binding are never rebound.
    /// </summary>
    private Binding originalTextPropertyBinding;

    protected override void OnAttached()
    {
      AssociatedObject.GotFocus += AssociatedObjectGotKeyboardFocus;
      AssociatedObject.LostFocus += AssociatedObjectOnLostFocus;

      base.OnAttached();
    }
    protected override void OnDetaching()
    {
      AssociatedObject.GotFocus -= AssociatedObjectGotKeyboardFocus;
      AssociatedObject.LostFocus -= AssociatedObjectOnLostFocus;

      base.OnDetaching();
    }
    private void AssociatedObjectGotKeyboardFocus(object sender, RoutedEventArgs args)
    {
      TextBox textbox = sender as TextBox;
      if (textbox == null)
        return;

      BindingExpression textBinding = textbox.GetBindingExpression(TextBox.TextProperty);
      if (textBinding == null)
        return;

      Binding parentBinding = textBinding.ParentBinding;
      // Leaves any binding without a QuantityConverter alone.
      if (parentBinding.Converter is QuantityConverter == false)
        return;

      originalTextPropertyBinding = parentBinding;

      // Only Path.Path is carried over, with no Source, ElementName or RelativeSource, so the new
      // binding resolves against the DataContext.
      textbox.SetBinding(TextBox.TextProperty, new Binding(originalTextPropertyBinding.Path.Path)
      {
        Converter = new QuantityConverter(),
        ConverterCulture = parentBinding.ConverterCulture,
        ConverterParameter = parentBinding.ConverterParameter,
        Mode = parentBinding.Mode,
        UpdateSourceTrigger = parentBinding.UpdateSourceTrigger
      });
    }
    private void AssociatedObjectOnLostFocus(object sender, RoutedEventArgs args)
    {
      if (originalTextPropertyBinding == null)
        return;

      FrameworkElement textbox = (TextBox)sender;
      BindingExpression be = textbox.GetBindingExpression(TextBox.TextProperty);
      // Pending text is pushed through the editing binding first, because SetBinding replaces that
      // expression and an uncommitted edit would be discarded.
      if (be != null && be.IsDirty)
        be.UpdateSource();

      textbox.SetBinding(TextBox.TextProperty, originalTextPropertyBinding);
      originalTextPropertyBinding = null;
    }
  }
}
