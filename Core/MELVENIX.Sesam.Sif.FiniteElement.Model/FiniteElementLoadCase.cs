/*
 * A load case whose Id is always -1, since nothing sets it.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
namespace MELVENIX.Sesam.Sif.FiniteElement.Model
{
  public class FiniteElementLoadCase : IFiniteElementLoadCase
  {
    public int Id { get; } = -1;
  }
}
