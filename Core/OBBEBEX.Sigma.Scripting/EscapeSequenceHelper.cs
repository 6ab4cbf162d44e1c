/*
 * Turns backslash escape sequences in a string into the characters they denote and copies every
 * other character unchanged; a backslash followed by an unrecognised character is kept as written.
 */
using System;

namespace OBBEBEX.Sigma.Scripting
{
    public static class EscapeSequenceHelper
    {
        public static string Unescape(string value)
        {
            // Null and empty input both give an empty string, never null.
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            var result = new System.Text.StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                var c = value[i];
                if (c == '\\')
                {
                    // A lone trailing backslash has nothing to escape, so it is rejected.
                    if (i + 1 == value.Length)
                        throw new InvalidOperationException("Invalid escape character");
                    var nc = value[i + 1];
                    switch (nc)
                    {
                        case '\\':
                        case '\'':
                        case '\"':
                        case '>':
                            result.Append(nc);
                            i++;
                            break;
                        case 'b':
                            result.Append('\b');
                            i++;
                            break;
                        case 't':
                            result.Append('\t');
                            i++;
                            break;
                        case 'n':
                            result.Append('\n');
                            i++;
                            break;
                        case 'f':
                            result.Append('\f');
                            i++;
                            break;
                        case 'r':
                            result.Append('\r');
                            i++;
                            break;
                        case 'x':
                            // Exactly two hex digits after the x are read; too few remaining
                            // characters make Substring throw and non-hex digits make Parse throw.
                            // For the input \x41b, i sits on the backslash, i += 3 plus the loop's
                            // increment moves past all four characters, and b is read next.
                            var charByte = byte.Parse(
                                value.Substring(i + 2, 2),
                                System.Globalization.NumberStyles.HexNumber);
                            result.Append((char)charByte);
                            i += 3;
                            break;
                        case 'u':
                            // Four hex digits give at most 0xFFFF, so the cast to char never loses
                            // bits; i += 5 plus the loop increment skips all six characters of the
                            // sequence.
                            var codePoint = UInt32.Parse(
                                value.Substring(i + 2, 4),
                                System.Globalization.NumberStyles.HexNumber);
                            result.Append((char)codePoint);
                            i += 5;
                            break;
                        default:
                            // Appends only the backslash without advancing, so the next pass
                            // copies the following character and an unknown sequence such as \q
                            // comes out unchanged.
                            result.Append(c);
                            break;
                    }
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
    }
}
