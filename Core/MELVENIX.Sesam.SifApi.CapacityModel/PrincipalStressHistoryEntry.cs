namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>   Entry in a principal stress history containing time step, stress value, and principal direction. </summary>
public readonly record struct PrincipalStressHistoryEntry(double TimeStep, double PrincipalStress, double DirectionX, double DirectionY, double DirectionZ,
   double WnlDirectionX = 0d, double WnlDirectionY = 0d, double WnlDirectionZ = 0d)
{
   /// <summary>   Gets a value indicating whether a WNL principal direction is available. </summary>
   public bool HasWnlDirection => WnlDirectionX != 0d || WnlDirectionY != 0d || WnlDirectionZ != 0d;

   /// <summary>
   /// Returns 4 values (stress, X, Y, Z), or 7 with the WNL direction appended; with no WNL
   /// direction set, the last three are zeros.
   /// </summary>
   public double[] ToStressAndDirectionArray(bool includeWnlDirection)
   {
      // Callers must read the array length from the same flag, since the first four positions
      // match in both layouts.
      return includeWnlDirection
         ? [PrincipalStress, DirectionX, DirectionY, DirectionZ, WnlDirectionX, WnlDirectionY, WnlDirectionZ]
         : [PrincipalStress, DirectionX, DirectionY, DirectionZ];
   }
}
