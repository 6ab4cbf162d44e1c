/*
 * A StreamWriter for listing output that puts the current indentation before each line, formats
 * numbers with the invariant culture, and writes a banner header, section headings, columns,
 * wrapped text and exception details. Both constructors turn on AutoFlush and record a start time.
 * On disposal, while WriteTotalExecutionTime is set, start, finish and duration lines are appended
 * before the stream closes. Indent and Unindent change one shared indentation string that the
 * WriteLine overrides and WriteLines put in front of each line; plain Write calls do not add it.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace GALDALOR.Sesam.Commons.IO;

/// <summary>
/// A <see cref="StreamWriter"/> class for writing LIS file output
/// for Sesam programs.
/// </summary>
public class LisWriter : StreamWriter
{
    /// <summary>
    /// Placeholders 0 and 1 get 30-character centred text between the asterisks, and 2 to 11 are
    /// padded to 24 characters so the right-hand column lines up. Line endings are CRLF on every
    /// platform.
    /// </summary>
    private const string HeaderTemplate =
        "\r\n" +
        "\r\n" +
        "        ******      ******       ******       ******      ** ***  ****" + "\r\n" +
        "       ********    ********     ********     ********     *************" + "\r\n" +
        "      **      **  **      **   **      **   **      **    **    **    **" + "\r\n" +
        "      **          **      **   **                   **    **    **    **" + "\r\n" +
        "       *******    **********    *******      *********    **    **    **" + "\r\n" +
        "        *******   *********      *******    **********    **    **    **" + "\r\n" +
        "              **  **                   **   **      **    **    **    **" + "\r\n" +
        "      **      **  **      **   **      **   **      **    **    **    **" + "\r\n" +
        "       ********    ********     ********     *********    **    **    **" + "\r\n" +
        "        ******      ******       ******       ****** **   **    **    **" + "\r\n" +
        "\r\n" +
        "                        ********************************" + "\r\n" +
        "                        *                              *" + "\r\n" +
        "                        *{0}*" + "\r\n" +
        "                        *                              *" + "\r\n" +
        "                        *{1}*" + "\r\n" +
        "                        *                              *" + "\r\n" +
        "                        ********************************" + "\r\n" +
        "\r\n" +
        "                   Marketing and Support by Example Software Ltd" + "\r\n" +
        "\r\n" +
        "  Program id   : {2} Operating system : {3}" + "\r\n" +
        "  Release date : {4} Platform         : {5}" + "\r\n" +
        "  Access time  : {6} Version          : {7}" + "\r\n" +
        "  User id      : {8} Service pack     : {9}" + "\r\n" +
        "  Domain       : {10} Machine name     : {11}" + "\r\n" +
        "\r\n" +
        "  Copyright Example Software Ltd, P.O.Box 123, 0000 Exampletown" + "\r\n" +
        "\r\n";
    /// <summary>
    /// Starts at two spaces and grows or shrinks by two per Indent or Unindent.
    /// </summary>
    private string indentation = "  ";
    public DateTime TimeStarted { get; private set; }

    /// <summary>
    /// Initialize sets this to true; Dispose resets it after writing, so the timing block appears
    /// at most once.
    /// </summary>
    public bool WriteTotalExecutionTime { get; set; }

    public LisWriter(Stream stream) : base(stream)
    {
        Initialize();
    }

    public LisWriter(string path) : base(path)
    {
        Initialize();
    }

    public void Indent()
    {
        indentation += "  ";
    }

    public void Unindent()
    {
        // Once the indentation is empty it stays empty, so extra Unindent calls do nothing.
        if (indentation.Length >= 2)
            indentation = indentation.Substring(2);
    }

    /// <summary>
    /// AutoFlush is already on after construction, so the explicit Flush matters only if AutoFlush
    /// was turned off.
    /// </summary>
    public void WriteFlush(string s)
    {
        this.Write(s);
        this.Flush();
    }

    /// <summary>
    /// Writes an unindented blank line first, because the parameterless WriteLine is not
    /// overridden. Level 1 upper-cases the title and underlines it with '=', and any other level
    /// keeps the case and uses '-'; for example, "Results" at level 1 becomes "RESULTS" over
    /// "=======".
    /// </summary>
    public void WriteHeader(string header, int level)
    {
        WriteLine();

        if (level == 1)
        {
            WriteLine(header.ToUpper());
            WriteLine(Repeat("=", header.Length));
        }
        else
        {
            WriteLine(header);
            WriteLine(Repeat("-", header.Length));
        }
    }

    public void WriteIndentation()
    {
        this.Write(indentation);
    }

    /// <summary>
    /// Every formatted overload ends here, so each line gets the indentation exactly once.
    /// </summary>
    public override void WriteLine(string value)
    {
        WriteIndentation();
        base.WriteLine(value);
    }

    /// <summary>
    /// Only a "-0" with a space on each side is changed, and the line becomes one character
    /// shorter. A "-0" at the start or end of the line is left as it is.
    /// </summary>
    public override void WriteLine(string format, params object[] arg)
    {
        // Remove any '-' making small negative numbers appear negative due to rounding errors
        string line = string.Format(CultureInfo.InvariantCulture, format, arg).Replace(" -0 ", " 0 ");
        this.WriteLine(line);
    }

    public override void WriteLine(string format, object arg0)
    {
        // Remove any '-' making small negative numbers appear negative due to rounding errors
        string line = string.Format(CultureInfo.InvariantCulture, format, arg0).Replace(" -0 ", " 0 ");
        this.WriteLine(line);
    }

    public override void WriteLine(string format, object arg0, object arg1)
    {
        // Remove any '-' making small negative numbers appear negative due to rounding errors
        string line = string.Format(CultureInfo.InvariantCulture, format, arg0, arg1).Replace(" -0 ", " 0 ");
        this.WriteLine(line);
    }

    public override void WriteLine(string format, object arg0, object arg1, object arg2)
    {
        // Remove any '-' making small negative numbers appear negative due to rounding errors
        string line = string.Format(CultureInfo.InvariantCulture, format, arg0, arg1, arg2).Replace(" -0 ", " 0 ");
        this.WriteLine(line);
    }

    public void WriteLineFlush(string s)
    {
        this.WriteLine(s);
        this.Flush();
    }

    /// <summary>
    /// Splits only on '\n'. TrimEnd then removes any '\r' and trailing spaces, and base.WriteLine
    /// avoids adding the indentation twice and skips the -0 cleanup.
    /// </summary>
    public void WriteLines(string lines)
    {
        string[] l = lines.Split('\n');
        foreach (string line in l)
        {
            this.WriteIndentation();
            base.WriteLine(line.TrimEnd());
        }
    }

    /// <summary>
    /// Falls back to the assembly that contains this code when there is no entry assembly.
    /// </summary>
    public void WriteSesamHeader(string? description)
    {
        WriteSesamHeader(Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly(), description);
    }

    public void WriteSesamHeader()
    {
        this.WriteSesamHeader(null);
    }

    /// <summary>
    /// The release date is the file's last write time, not the linker timestamp. A null description
    /// falls back to the version resource's Comments.
    /// </summary>
    public void WriteSesamHeader(Assembly asm, string? description)
    {
        // Get information from assembly
        FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(asm.Location);
        FileInfo fileInfo = new FileInfo(versionInfo.FileName);

        string name = versionInfo.ProductName!;
        description ??= versionInfo.Comments;

        string progVersion = asm.GetSesamVersionString();
        DateTime releaseDate = fileInfo.LastWriteTime;

        // Format to Sesam headers specifications:
        // Convert program name to upper and add a space between each character
        name = name.ToUpperInvariant();
        // Inserting from the end keeps earlier positions valid; for example, "ABC" becomes "A B
        // C".
        for (int i = name.Length - 1; i > 0; i--)
        {
            name = name.Insert(i, " ");
        }

        string releaseDateText = releaseDate.ToString("dd-MM-yyyy").ToUpper();
        string todayText = DateTime.Now.ToString("dd-MM-yyyy").ToUpper();
        string os = Environment.OSVersion.Version.ToString();
        string osVersionFriendly = GetOSVersionFriendlyName();
        string servicePack = Environment.OSVersion.ServicePack;
        string userName = Environment.UserName;
        string userDomain = Environment.UserDomainName;
        string machineName = Environment.MachineName;
        string platform = Environment.OSVersion.Platform.ToString();

        // Create the final string and write to file
        string data = string.Format(HeaderTemplate,
            PadCenter(name, 30),
            PadCenter(description, 30),
            progVersion.PadRight(24),
            osVersionFriendly.PadRight(24),
            releaseDateText.PadRight(24),
            platform.PadRight(24),
            todayText.PadRight(24),
            os.PadRight(24),
            userName.PadRight(24),
            servicePack.PadRight(24),
            userDomain.PadRight(24),
            machineName.PadRight(24));
        // Uses Write, so the banner is not indented.
        this.Write(data);
    }

    /// <summary>
    /// Pads the formatted value to the given width, left-aligned, then adds a two-space separator
    /// without a newline or indentation. For example, 3.14159 with format "0.00" and width 8 gives
    /// "3.14" followed by six spaces. Longer values are not cut.
    /// </summary>
    public void WriteColumnL(object value, int width, string? format = null)
    {
        string s = string.Format(CultureInfo.InvariantCulture, format == null ? "{0}" : "{0:" + format + "}", value);
        this.Write(s.PadRight(width));
        this.Write("  ");
    }

    /// <summary>
    /// Right-aligned counterpart of WriteColumnL, with the same separator and no truncation.
    /// </summary>
    public void WriteColumnR(object value, int width, string? format = null)
    {
        string s = string.Format(CultureInfo.InvariantCulture, format == null ? "{0}" : "{0:" + format + "}", value);
        this.Write(s.PadLeft(width));
        this.Write("  ");
    }

    /// <summary>
    /// Writes the message of the exception and of each inner exception, outermost first, one per
    /// line. The stack trace is written only for the outer exception.
    /// </summary>
    public void WriteException(Exception exception, bool writeCallStack = true)
    {
        WriteHeader("Exception", 2);

        // Write exception message(s)
        Exception? e = exception;
        while (e != null)
        {
            WriteLine(e.Message);
            e = e.InnerException;
        }

        // Write stack trace
        if (writeCallStack)
        {
            WriteHeader("Exception call stack", 2);
            WriteLines(exception.StackTrace!);
        }
    }

    /// <summary>
    /// For example, with maxLength 10, "alpha beta gamma delta" splits at index 10, writes "alpha
    /// beta", then splits at 16 to write "gamma", and the rest, "delta", is written last. A word
    /// longer than maxLength makes the search window grow by maxLength until whitespace is found,
    /// so that line is longer than maxLength.
    /// </summary>
    public void WriteWrappedLine(int maxLength, string text)
    {
        // Write out substrings of given maximum length, attempting to stop at whitespace to avoid splitting e.g. constraint names
        var startIndex = 0;

        var optimalEndIndex = maxLength;

        while (optimalEndIndex < text.Length)
        {
            //We look through the string, starting from the end retrieving the indices to split before the first whitespace
            int splitPositionIndex = startIndex;

            // Scans down to startIndex + 1, so whitespace at the current start is never a split
            // point, while whitespace exactly at optimalEndIndex still is.
            for (int i = optimalEndIndex; i > startIndex; i--)
            {
                if (string.IsNullOrWhiteSpace(text[i].ToString(CultureInfo.InvariantCulture)))
                {
                    splitPositionIndex = i;
                    break;
                }
            }

            //We now have an index to split our next substring of the string, retrieve this and print it
            if (splitPositionIndex > startIndex)
            {
                string substring = text.Substring(startIndex, splitPositionIndex - startIndex);
                WriteLine(substring);

                // Skips the single whitespace character at the split point.
                startIndex = splitPositionIndex + 1;
                optimalEndIndex = startIndex + maxLength;
            }
            else
            {
                optimalEndIndex += maxLength;
            }
        }
        
        // And the final bit
        string bit = text.Substring(startIndex);
        WriteLine(bit);
    }

    /// <summary>
    /// The timing lines must be written before base.Dispose closes the stream. Clearing the flag
    /// keeps a repeated Dispose call from writing them again.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (this.WriteTotalExecutionTime)
        {
            this.WriteExecutionTime();
            this.WriteTotalExecutionTime = false;
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Maps version prefixes 5.1, 5.2, 6.0 and 6.1 to names; any other version is returned as its
    /// numeric string.
    /// </summary>
    private static string GetOSVersionFriendlyName()
    {
        string v = Environment.OSVersion.Version.ToString();

        if (v.StartsWith("5.1", StringComparison.OrdinalIgnoreCase))
        {
            return ("Windows XP");
        }

        if (v.StartsWith("5.2", StringComparison.OrdinalIgnoreCase))
        {
            return ("Windows XP x64");
        }

        if (v.StartsWith("6.0", StringComparison.OrdinalIgnoreCase))
        {
            return ("Windows Vista");
        }

        if (v.StartsWith("6.1", StringComparison.OrdinalIgnoreCase))
        {
            return ("Windows 7");
        }

        return v;
    }

    /// <summary>
    /// Puts half of the spare space on the left, rounded down, then pads right to len; for example,
    /// "ABC" with len 10 gets three spaces before it and four after. With one spare character there
    /// is no left padding, and longer text is not cut.
    /// </summary>
    private static string PadCenter(string s, int len)
    {
        int pad = len - s.Length;
        if (pad > 1)
            s = s.PadLeft(s.Length + pad / 2);

        return s.PadRight(len);
    }

    private static string Repeat(string s, int count)
    {
        StringBuilder t = new StringBuilder(s.Length * count);
        for (int i = 0; i < count; i++)
        {
            t.Append(s);
        }

        return t.ToString();
    }

    /// <summary>
    /// Uses the largest non-zero unit among days, hours and minutes. Under a minute, more than 10
    /// seconds shows whole seconds, 3 to 10 shows total seconds to one decimal, and anything
    /// shorter shows milliseconds; for example, 10.7 s gives "10.7 s" and 2.5 s gives "2500 ms".
    /// </summary>
    private static string TimeSpanToString(TimeSpan s)
    {
        if (s.Days > 0)
        {
            string format = "{0} d {1} h {2} m {3} s";
            return string.Format(format, s.Days, s.Hours, s.Minutes, s.Seconds);
        }

        if (s.Hours > 0)
        {
            return string.Format("{0} h {1} m {2} s", s.Hours, s.Minutes, s.Seconds);
        }

        if (s.Minutes > 0)
        {
            return string.Format("{0} m {1} s", s.Minutes, s.Seconds);
        }

        if (s.Seconds > 10)
        {
            return string.Format("{0} s", s.Seconds);
        }

        if (s.Seconds > 2)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.0} s", s.TotalSeconds);
        }

        return string.Format(CultureInfo.InvariantCulture, "{0:0} ms", s.TotalMilliseconds);
    }

    /// <summary>
    /// With AutoFlush on, every write reaches the stream at once, so a listing is complete up to
    /// the last call even if the program stops.
    /// </summary>
    private void Initialize()
    {
        this.AutoFlush = true;
        TimeStarted = DateTime.Now;
        WriteTotalExecutionTime = true;
    }

    /// <summary>
    /// Goes through the WriteLine overrides, so these lines use the current indentation and
    /// invariant formatting.
    /// </summary>
    private void WriteExecutionTime()
    {
        DateTime end = DateTime.Now;
        TimeSpan time = end - TimeStarted;

        this.WriteLine(string.Empty);
        this.WriteLine("Time started:  {0:yyyy/MM/dd HH:mm:ss}", TimeStarted);
        this.WriteLine("Time finished: {0:yyyy/MM/dd HH:mm:ss}", end);
        this.WriteLine("Duration:      {0}", TimeSpanToString(time));
    }
}
