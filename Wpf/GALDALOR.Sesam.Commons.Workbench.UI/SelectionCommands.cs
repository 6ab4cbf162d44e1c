/*
 * Declares three shared selection commands with Ctrl shortcuts: A selects all, Q selects the
 * complement and D selects none. The commands only route; a CommandBinding in the UI must handle
 * them.
 */
using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public static class SelectionCommands
  {
    public static RoutedUICommand SelectAll { get; private set; }

    public static RoutedUICommand SelectComplement { get; private set; }

    public static RoutedUICommand SelectNone { get; private set; }

    static SelectionCommands()
    {
      SelectComplement = new RoutedUICommand();
      SelectComplement.InputGestures.Add(new KeyGesture(Key.Q, ModifierKeys.Control));
      SelectAll = new RoutedUICommand();
      SelectAll.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Control));
      SelectNone = new RoutedUICommand();
      SelectNone.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control));
    }
  }
}
