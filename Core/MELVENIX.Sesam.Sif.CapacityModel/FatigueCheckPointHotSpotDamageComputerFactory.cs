/*
 * Builds a FatigueCheckPointHotSpotDamageComputer from result point indices and a multi-direction
 * equivalent stress method, and returns it only through its interface. Its Method and Alpha
 * properties therefore start at their default values.
 */
using System.Collections.Generic;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

#nullable enable

public static class FatigueCheckPointHotSpotDamageComputerFactory
{
  public static IFatigueCheckPointHotSpotDamageComputer Create
  (
    List<int>                        internalResultPointIndex,
    SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod
  )
  {
    return new FatigueCheckPointHotSpotDamageComputer
           (
             internalResultPointIndex,
             sesamFatigueHotSpotPlateMultiDirEquivalentStressMethod
           );
  } // Create
} // FatigueCheckPointHotSpotDamageComputerFactory
