/*
 * Writes a namelist as text. The constructor writes the '&name' header, each Write call adds one
 * 'key = value' entry, and Close writes the closing '/'. Close hides StreamWriter.Close instead of
 * overriding it, so it runs only when called through a NamelistWriter reference, and it does not
 * close the stream.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace GALDALOR.Sesam.Commons.IO;

public class NamelistWriter : StreamWriter
{
    private const int MaxLineLength = 72;

    public NamelistWriter(Stream stream, string name)
        : base(stream)
    {
        WriteHeader(name);
    }

    public void Close()
    {
        WriteLine("/");
    }

    public void Write(string p, string value)
    {
        // An empty or null string is written as '0' in quotes.
        if (string.IsNullOrEmpty(value))
            value = "0";
        WriteParam(p, string.Format("'{0}'", value));
    }

    public void Write(string p, bool value)
    {
        WriteParam(p, value ? "T" : "F");
    }

    public void Write(string p, int value)
    {
        WriteParam(p, value.ToString(CultureInfo.InvariantCulture));
    }

    public void Write(string p, double value)
    {
        WriteParam(p, value.ToString(CultureInfo.InvariantCulture));
    }

    public void Write(string p, params double[] values)
    {
        var key = p + " = ";
        var length = key.Length;
        base.Write(key);

        for (var i = 0; i < values.Length; i++)
        {
            var value = values[i].ToString(CultureInfo.InvariantCulture);
            // A line break comes before the 8th, 16th and later values, or when a value would pass
            // 72 columns. After "xs = ", the first line holds seven values and later lines eight,
            // each starting with the separating space.
            if ((i + 1) % 8 == 0 || length + value.Length > MaxLineLength)
            {
                WriteLine();
                length = 0;
            }

            if (i > 0)
                value = " " + value;

            base.Write(value);
            length += value.Length;
        }

        WriteLine();
    }

    public void WriteComment(string comment)
    {
        var s = string.Format("!    {0}", comment);
        WriteLine("!-----------------------------------------------------------------------");
        WriteLine(s);
        WriteLine("!-----------------------------------------------------------------------");
    }

    private void WriteHeader(string name)
    {
        WriteLine(string.Format("&{0}", name));
    }

    private void WriteParam(string p, string value)
    {
        var s = string.Format("{0} = {1}", p, value);
        // The 72-column limit is checked only in debug builds.
        Debug.Assert(s.Length <= MaxLineLength);
        WriteLine(s);
    }
}
