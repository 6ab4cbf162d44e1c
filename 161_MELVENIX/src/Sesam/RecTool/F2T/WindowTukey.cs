/*
 * Tukey window over N samples from ti: zero at the ends, cosine ramps of width αN/2 on each side,
 * and 1 between.
 */
using System;
using MELVENIX.Sesam.RecTool.Core;

namespace MELVENIX.Sesam.RecTool.F2T
{ 
   public class WindowTukey : IScalarFunction
   {
      private readonly double N;
      private readonly double ti;
      private readonly double alphaN;

      public WindowTukey(double ti, double alpha, double N)
      {
         this.N = N;
         this.ti = ti;
         this.alphaN = alpha * N;
      }

      public double Value(double t)
      {
         var n = t - this.ti;
         // Values past N/2 are folded to N - n so the falling edge mirrors the rising one.
         if (n > N / 2)
         {
            n = N -  n;
         }
         if (n <= 0)
         {
            return 0;
         }
         else if (n < alphaN / 2)
         {
            // At n = αN/4 this is 0.5·(1 - cos(π/2)) = 0.5, and it reaches 1 at n = αN/2.
            return 0.5 * ( 1 - Math.Cos (2* Math.PI * n / alphaN));
         }
         return 1;
      }
   }
}
