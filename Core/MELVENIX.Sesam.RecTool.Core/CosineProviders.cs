/*
 * Offers two interchangeable ICosineProvider implementations, each exposed as a static Instance:
 * one calls System.Math directly, the other returns linearly interpolated values from the
 * 4096-entry lookup table in MathUtilities.
 */
using System;
using MELVENIX.Sesam.RecTool.Commons;

namespace MELVENIX.Sesam.RecTool.Core
{
    public sealed class SystemMathCosineProvider : ICosineProvider
    {
        /// <summary>
        /// The private constructor leaves Instance as the sole object.
        /// </summary>
        private SystemMathCosineProvider() { }
        public static readonly SystemMathCosineProvider Instance = new();
        public double Cos(double x) => Math.Cos(x);
        public double Sin(double x) => Math.Sin(x);
        public void SinCos(double x, out double sin, out double cos)
        {
            sin = Math.Sin(x);
            cos = Math.Cos(x);
        }
    }

    public sealed class LookupTableCosineProvider : ICosineProvider
    {
        private LookupTableCosineProvider() { }
        public static readonly LookupTableCosineProvider Instance = new();
        public double Cos(double x) => MathUtilities.CosFromLookUpTable(x);
        public double Sin(double x) => MathUtilities.SinFromLookUpTable(x);
        /// <summary>
        /// Computes the table index and fraction once and uses them for both outputs.
        /// </summary>
        public void SinCos(double x, out double sin, out double cos)
        => MathUtilities.SinCosFromLookUpTable(x, out sin, out cos);
    }
}
