/*
 * Declares a contract exposing three read-only strings of debug and stress text.
 */
namespace MELVENIX.Sesam.Sif.CapacityModel
{
  public interface IUlsThisModelDebugInfo
  {
    string UlsDebugInfo { get; }
    string UlsFiniteElementStresses { get; }
    string UlsTransformedFiniteElementStresses { get; }
  }
}
