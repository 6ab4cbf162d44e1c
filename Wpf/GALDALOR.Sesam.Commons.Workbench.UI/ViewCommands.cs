/*
 * Declares two shared routed commands with shortcuts: Alt+B for ToggleBlackWhite and Ctrl+G for
 * ScreenGrab. Handling is left to command bindings in the UI.
 */
using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public static class ViewCommands
  {
    public static RoutedUICommand ScreenGrab { get; private set; }

    public static RoutedUICommand ToggleBlackWhite { get; private set; }

    static ViewCommands()
    {
      ToggleBlackWhite = new RoutedUICommand();
      ToggleBlackWhite.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Alt));
      ScreenGrab = new RoutedUICommand();
      ScreenGrab.InputGestures.Add(new KeyGesture(Key.G, ModifierKeys.Control));
    }
  }
}
