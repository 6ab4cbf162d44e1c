/*
 * Declares six routed visibility commands, all on Alt shortcuts. S shows the selection only, Q
 * shows the complement, A shows all and D hides all, matching the letters of SelectionCommands but
 * with Alt instead of Ctrl. Plus shows the selection and minus hides it. The commands only route;
 * a CommandBinding in the UI must handle them.
 */
using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public static class VisibilityCommands
  {
    public static RoutedUICommand ShowSelectionOnly { get; private set; }

    public static RoutedUICommand ShowComplement { get; private set; }

    public static RoutedUICommand ShowAll { get; private set; }

    public static RoutedUICommand HideAll { get; private set; }

    public static RoutedUICommand ShowSelection { get; private set; }

    public static RoutedUICommand HideSelection { get; private set; }

    static VisibilityCommands()
    {
      ShowSelectionOnly = new RoutedUICommand();
      ShowSelectionOnly.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Alt));
      ShowComplement = new RoutedUICommand();
      ShowComplement.InputGestures.Add(new KeyGesture(Key.Q, ModifierKeys.Alt));
      ShowAll = new RoutedUICommand();
      ShowAll.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Alt));
      HideAll = new RoutedUICommand();
      HideAll.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Alt));
      ShowSelection = new RoutedUICommand();
      // The keypad key and the main-keyboard key both map to the command, so Alt with either plus
      // key works. The same pairing is used for minus below.
      ShowSelection.InputGestures.Add(new KeyGesture(Key.Add, ModifierKeys.Alt));
      ShowSelection.InputGestures.Add(new KeyGesture(Key.OemPlus, ModifierKeys.Alt));
      HideSelection = new RoutedUICommand();
      HideSelection.InputGestures.Add(new KeyGesture(Key.Subtract, ModifierKeys.Alt));
      HideSelection.InputGestures.Add(new KeyGesture(Key.OemMinus, ModifierKeys.Alt));
    }
  }
}
