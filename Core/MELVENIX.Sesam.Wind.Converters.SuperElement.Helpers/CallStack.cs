using System;
using System.Linq;

namespace MELVENIX.Sesam.Wind.Converters.SuperElement.Helpers;

public static class CallStack
{
    /// <summary>
    /// Removes the filename and path from the exception which is normally a part of the message text. Uses static access to get the filename and path.
    /// </summary>
    /// <param name="exceptionText">The exception text to remove the filaneme and path from.</param>
    /// <returns>The exception text without filename and path.</returns>
    public static string Remove(string exceptionText)
    {
        // A null text is treated as empty.
        return FirstLineOfString(exceptionText ?? "");
    }

    public static string Remove(Exception exception)
    {
        return exception != null ? Remove(exception.Message) : "Exception was null";
    }

    private static string FirstLineOfString(string text)
    {
        try
        {
            // Splits on the last newline character and removes any carriage return left over, so
            // this works with both line ending styles.
            return String.IsNullOrEmpty(text) ? String.Empty : text.Split(Environment.NewLine.Last()).First().Replace("\r", String.Empty).Trim(' ');
        }
        catch (Exception)
        {
            return String.Empty;
        }
    }
}
