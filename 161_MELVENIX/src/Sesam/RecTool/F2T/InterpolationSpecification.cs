namespace MELVENIX.Sesam.RecTool.F2T
{
   /// <summary>
   /// User options that control how frequency responses are interpolated and extended outside their
   /// tabulated range.
   /// </summary>
   public class InterpolationSpecification
   {
      public bool SmoothenResponseOutsideFrequencyRange { get; set; }

      public bool ExtendResponseByConstantBelowSmallestFrequency { get; set; }

      public bool ExtendResponseByConstantAboveLargestFrequency { get; set; }

      /// <summary>
      ///    interpolation method:
      ///    NONE = 0  no interpolation is done.
      ///    LINE = 1,       Linear
      ///    SPLINE = 2,     Cubic spline
      ///    HERMITE = 3,    Hermite cubic spline
      ///    ASPLINE = 4,    Adaptive cubic spline (used only for null frequency zero-padding)
      ///    CONSTANT = 5,   Constant (uses closest point for interpolated amplitude only as no safe default for phase)
      /// </summary>
      public int InterpolationOrderFrequency { get; set; }

      /// <summary>
      /// If true, the interpolation is done in polar coordinates.
      /// Else, the interpolation is done in rectangular coordinates.
      /// </summary>
      public bool PolarInterpolation { get; set; }
   }
}
