/*
 * Raised-cosine window starting at ti: w(t) = a0 - (1 - a0)·cos(2π(t - ti)/N).
 */
using System;
using MELVENIX.Sesam.RecTool.Core;

namespace MELVENIX.Sesam.RecTool.F2T
{
   /// <summary>
   /// Time-shifted Hann function. alpha0 = 0.5
   /// </summary>
   public class WindowHann : IScalarFunction
   {
      private readonly double N;
      private readonly double ti, a0;

      public WindowHann(double ti, double a0, double N)
      {
         this.N = N;
         this.ti = ti;
         this.a0 = a0;
      }

      //$\Huge\color{white}w\left(t\right)=a_0-\left(1-a_0\right)\cos{\left(2\pi\frac{t - t_i}{N}\right)}$
      public double Value(double t)
      {
         // With a0 = 0.5 the value is 0 at t = ti and 1 at t = ti + N/2; WindowHamming only
         // changes a0.
         var n = t - this.ti;
         return this.a0 - (1 - this.a0) * Math.Cos(2 * Math.PI * n / this.N);
      }
   }
}
