/*
 * Declares three routed window commands, CloseAll, ResetWindowLayout and ResetWindowScale, created
 * once with no input gestures. They fire only when invoked from UI elements or code.
 */
using System.Windows.Input;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
  public static class WindowCommands
  {
    public static RoutedUICommand CloseAll { get; private set; }

    public static RoutedUICommand ResetWindowLayout { get; private set; }

    public static RoutedUICommand ResetWindowScale { get; private set; }

    static WindowCommands()
    {
      CloseAll = new RoutedUICommand();
      ResetWindowLayout = new RoutedUICommand();
      ResetWindowScale = new RoutedUICommand();
    }
  }
}
