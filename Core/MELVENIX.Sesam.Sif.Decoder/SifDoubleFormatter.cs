using System;
using System.Text;
using System.Threading;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// Class SifDoubleFormatter. This class contains SIF format methods.
/// </summary>
public static class SifDoubleFormatter
{
    /// <summary>
    /// Each thread gets its own builder, so Format can run in parallel without interleaved output.
    /// </summary>
    private static readonly ThreadLocal<StringBuilder> ThreadLocalStringBuilder = new(valueFactory: () => new StringBuilder(capacity: 16));

    /// <summary>
    /// There are 9 significant digits. A mantissa in the range 1 to 10 becomes an integer with 10
    /// digits, the last of which is a rounding guard digit.
    /// </summary>
    private static long _mult = 1000000000;

    /// <summary>
    ///     Convert the double value to engineering format
    /// </summary>
    /// <param name="number">Double number</param>
    public static string Format(double number)
    {
        StringBuilder staticStringBuilder = ThreadLocalStringBuilder.Value!;
        // Zero is handled first, because scaling it would never reach the range 1 to 10, and the
        // loop would not end.
        if (number == 0)
            // Write a positive exponent.
            return "  0.00000000E+00";
        
        const string blanks = "  ";

        var isNegative = number < 0;
        var exponentInt = GetExponentIntAndDivideAndAbsNumber(value: ref number);
        var intNumber = (long)(_mult * number);

        // The guard digit is rounded half up. For example, 1.2345678956 becomes 12345678956, which
        // rounds to 12345678966, and then 1.23456789 once the last digit is dropped.
        if ((intNumber % 10) > 4L)
            intNumber += 10L;

        // Rounding that carries to 11 digits, as in 9.999999999, moves the exponent up by one. The
        // leading digit with the next 8 digits then gives 1.00000000.
        if (intNumber >= 10L * _mult)
            exponentInt++;

        var finalString = intNumber.ToString();

        if (isNegative)
        {
            staticStringBuilder.Clear();
            // Output is 16 characters wide. A negative value uses " -" where a positive value has
            // two blanks.
            staticStringBuilder.Append(value: " -");
            staticStringBuilder.Append(value: finalString[0]);
            staticStringBuilder.Append(value: '.');
            staticStringBuilder.Append(value: finalString.Substring(startIndex: 1, length: 8));
            staticStringBuilder.Append(value: GetExponentString(exponentInt: exponentInt));
            return staticStringBuilder.ToString();
        }

        staticStringBuilder.Clear();
        staticStringBuilder.Append(value: blanks);
        staticStringBuilder.Append(value: finalString[0]);
        staticStringBuilder.Append(value: '.');
        staticStringBuilder.Append(value: finalString.Substring(startIndex: 1, length: 8));
        staticStringBuilder.Append(value: GetExponentString(exponentInt: exponentInt));
        return staticStringBuilder.ToString();
    }

    /// <summary>
    ///     Get the exponent string..
    /// </summary>
    /// <param name="exponentInt">Actual exponent, either positive or negative.</param>
    /// <returns>Exponent string.</returns>
    private static string GetExponentString(int exponentInt)
    {
        // The exponent is always at least two digits. For example, -5 gives "E-05" and 12 gives
        // "E+12".
        if (exponentInt < 0)
        {
            if (exponentInt < -9)
                // Write a negative exponent.
                return "E-" + (-exponentInt);
            return "E-0" + (-exponentInt);
        }

        if (exponentInt > 9)
            // Write a positive exponent.
            return "E+" + exponentInt;
        return "E+0" + exponentInt;
    }

    /// <summary>
    /// Gets the exponent int and divide and absolute number.
    /// </summary>
    /// <param name="value">The number.</param>
    /// <returns>Exponent of the input value as an integer, if negative prefixed with "-".</returns>
    private static int GetExponentIntAndDivideAndAbsNumber(ref double value)
    {
        // The value is scaled into the range 1 to 10 and the power of ten is counted. For example,
        // 0.0123 becomes 1.23 with an exponent of -2.
        value = Math.Abs(value: value);
        var exponent = 0;
        while (value < 1)
        {
            value = value * 10;
            exponent--;
        }

        while (value >= 10)
        {
            value = value / 10;
            exponent++;
        }

        return exponent;
    }
}
