/*
 * Holds a fixed beam end index and cross-section area, built directly or through the factory;
 * FiniteElementBeamEndResult uses the index to pick the end forces and the area to compute axial
 * stress.
 */
namespace MELVENIX.Sesam.Sif.FiniteElement.Model
{
  public class FiniteElementBeamEnd : SifApi.AnalysisModel.IFiniteElementBeamEnd
  {
    public FiniteElementBeamEnd(int index, double area)
    {
      Index = index;
      Area  = area;
    }

    public int Index { get;  }
    public double Area { get; }
  }

  public static class FiniteElementBeamEndFactory
  {
    public static SifApi.AnalysisModel.IFiniteElementBeamEnd Create(int index, double area)
    {
      return new FiniteElementBeamEnd(index, area);
    }
  }
}
