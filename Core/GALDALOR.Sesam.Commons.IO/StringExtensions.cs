/*
 * Provides string helpers: joining items with a separator, centring text in a given width, and
 * repeating text.
 */
using System.Collections;
using System.Text;

namespace GALDALOR.Sesam.Commons.IO;

public static class StringExtensions
{
    public static string ListToString(this IEnumerable items, string separator = ", ")
    {
        var sb = new StringBuilder();
        foreach (var item in items)
        {
            // [1, 2, 3] gives "1, 2, 3"; no separator is added while the text built so far is
            // empty.
            if (sb.Length > 0) sb.Append(separator);
            sb.Append(item);
        }

        return sb.ToString();
    }

    public static string PadCenter(this string input, int width)
    {
        var len = input.Length;
        if (len >= width)
            return input;

        // "ab" in width 7 is padded right to 4 and then left to 7, giving three spaces before it
        // and two after.
        return input.PadRight((width + len) / 2).PadLeft(width);
    }

    public static string Repeat(this string input, int n)
    {
        var sb = new StringBuilder(input.Length * n);
        for (var i = 0; i < n; i++) sb.Append(input);
        return sb.ToString();
    }
}
