/*
 * Flattens a composite model tree into one list in depth-first pre-order: each composite comes
 * before its children, and nested composites are expanded recursively.
 */
using System.Collections.Generic;
using OBBEBEX.One.Graphics;

namespace GALDALOR.Belvara.Commons.Workbench.UI.Visualization
{
  public static class CompositeModelExtensions
  {
    public static List<Model> GetAllModels(this CompositeModel compositeModel)
    {
      List<Model> result = new List<Model>();

      result.Add(compositeModel);
      foreach (var model in compositeModel.Children)
      {
        var child = model as CompositeModel;
        if (child != null)
          result.AddRange(GetAllModels(child));
        else
          result.Add(model);
      }
      return result;
    }
  }
}
