/*
 * Creates damage computers; construction throws unless the specification also implements the
 * compute specification interface.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public static class FatigueDamageComputerFactory
  {
    public static IFatigueDamageComputer Create(ISnCurveSpecification snCurveSpecification, double timeHistoryLength, double stressModificationFactor)
    {
      return new FatigueDamageComputer(snCurveSpecification, timeHistoryLength, stressModificationFactor);
    }
  }
}
