/*
 * Rounds a double to the nearest int with halves away from zero: 2.5 gives 3, -2.5 gives -3.
 */
using System;

namespace MELVENIX.Sesam.Wind.Helpers.Extensions
{
    public static class DoubleExtensions
    {
        public static int ToInt(this double dValue)
        {
            return (int)System.Math.Round(dValue, MidpointRounding.AwayFromZero);
        }
    }
}
