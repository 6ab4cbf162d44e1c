/*
 * Window over N samples from ti that is 0 at the start and rises through a smooth logistic taper
 * over the first εN samples to 1. It mirrors this about N/2.
 */
using System;
using MELVENIX.Sesam.RecTool.Core;

namespace MELVENIX.Sesam.RecTool.F2T
{ 
   public class WindowPlanckTaper : IScalarFunction
   {
      private readonly double N;
      private readonly double ti;
      private readonly double epsilonN;

      public WindowPlanckTaper(double ti, double epsilon, double N)
      {
         this.N = N;
         this.ti = ti;
         this.epsilonN = epsilon * N;
      }

      public double Value(double t)
      {
         var n = t - this.ti;
         // Folding to N - n makes both halves match; beyond ti + N the folded n is negative and
         // the result is 0.
         if (n > N / 2)
         {
            n = N - n;
         }
         if (n <= 0)
         {
            return 0;
         }
         else if (n < epsilonN)
         {
            // At n = εN/2 the exponent is 2 - 2 = 0, giving 1/(1 + 1) = 0.5.
            return 1.0 / (1.0 + Math.Exp((epsilonN / n) - (epsilonN / (epsilonN - n))));
         }
         return 1;
      }
   }
}
