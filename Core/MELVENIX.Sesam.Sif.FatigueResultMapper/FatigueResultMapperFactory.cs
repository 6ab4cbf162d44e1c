/*
 * Creates an empty mapper; CreateModel must be called before use.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.FatigueResultMapper;

public static class FatigueResultMapperFactory
{
  public static IFatigueResultMapper Create() => new FatigueResultMapper();
}
