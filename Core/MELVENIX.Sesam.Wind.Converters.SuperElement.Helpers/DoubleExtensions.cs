/*
 * Rounds a double to an int, with halves away from zero: 2.5 gives 3.
 */
using System;

namespace MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;

internal static class DoubleExtensions
{
    public static int ToInt(this double dValue)
    {
        return (int)Math.Round(dValue, MidpointRounding.AwayFromZero);
    }
}
