/*
 * Registers an attached ICommand property named ClickCommand, defaulting to null, with the static
 * getter and setter that XAML needs. This code only stores the command; nothing here invokes it.
 */
using System.Windows;
using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

public static class TextBlockCommands
{
  public static readonly DependencyProperty ClickCommandProperty =
    DependencyProperty.RegisterAttached("ClickCommand", typeof(ICommand), typeof(TextBlockCommands), new PropertyMetadata(null));

  public static ICommand GetClickCommand(DependencyObject obj)
  {
    return (ICommand)obj.GetValue(ClickCommandProperty);
  }

  public static void SetClickCommand(DependencyObject obj, ICommand value)
  {
    obj.SetValue(ClickCommandProperty, value);
  }
}
