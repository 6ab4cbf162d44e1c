/*
 * Walks up from a model through its parents and returns the first one, the model itself included,
 * that is an ISelectionHost, or null if none is found.
 */
using OBBEBEX.One.Graphics;


namespace GALDALOR.Belvara.Commons.Workbench.UI.Visualization
{
  public static class GestureHandlerHelper
  {
    public static ISelectionHost GetPartModelHost(Model model)
    {
      while (model != null)
      {
        if (model is ISelectionHost selectionHost)
          return selectionHost;
        model = model.Parent;
      }
      return null;
    }
  }
}
