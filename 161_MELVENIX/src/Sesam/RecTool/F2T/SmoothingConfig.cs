/*
 * Frequency bounds and per-side flags that drive range filtering, padding and smoothing of
 * response tables.
 */
namespace MELVENIX.Sesam.RecTool.F2T
{
   public struct SmoothingConfig
   {
      public double upperFrequency;
      public double lowerFrequency;
      public bool smoothenLower;
      public bool smoothenUpper;
      public bool extendLower;
      public bool extendUpper;
   };
}
