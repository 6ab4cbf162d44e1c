/*
 * Reads whitespace-separated fields from text lines and keeps quoted text, spaces included, as one
 * field. FillBuffer loads the next non-empty trimmed line, and ReadField returns one field and
 * moves bufferPos past the whitespace after it. The typed readers parse that field or throw with
 * LineNumber, which every ReadLine call advances, including the calls FillBuffer makes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace GALDALOR.Sesam.Commons.IO;

public class ParsingReader : StreamReader
{
    private static readonly Regex RegexWhiteSpace = new Regex(@"\s+");
    private string buffer = string.Empty;
    /// <summary>
    /// bufferPos equals buffer.Length once a line's last field is read, and that makes the next
    /// ReadField load a new line.
    /// </summary>
    private int bufferPos = -1;

    public ParsingReader(Stream stream)
        : base(stream)
    {
        Initialize();
    }

    public int LineNumber { get; set; }

    /// <summary>
    /// Drops the unread fields of the current line, so the next field comes from a fresh line.
    /// </summary>
    public void NextLine()
    {
        buffer = string.Empty;
        bufferPos = -1;
    }

    public bool ReadBool()
    {
        string text = null;

        try
        {
            // Dots are stripped so that .TRUE. reads as TRUE; any other form reaches bool.Parse,
            // whose error is rethrown with the line number.
            text = ReadField().Trim('.').ToUpper();

            if (text == "1" || text == "T" || text == "TRUE")
                return true;

            if (text == "0" || text == "F" || text == "FALSE")
                return false;

            return bool.Parse(text);
        }
        catch (Exception ex)
        {
            // The exception thrown here is this namespace's FormatException, which does not derive
            // from System.FormatException.
            throw new FormatException(string.Format("Cannot parse bool '{0}' on line {1}.", text, LineNumber), ex);
        }
    }

    public double ReadDouble()
    {
        string text = null;

        try
        {
            text = ReadField();
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
        catch (Exception ex)
        {
            throw new FormatException(string.Format("Cannot parse double '{0}' on line {1}.", text, LineNumber), ex);
        }
    }

    public string[] ReadFields()
    {
        // Reads and splits a whole fresh line, ignoring any fields still buffered.
        var str = ReadLine().Trim();
        return RegexWhiteSpace.Split(str);
    }

    public int ReadInt()
    {
        string text = null;

        try
        {
            text = ReadField();
            return int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
        catch (Exception ex)
        {
            throw new FormatException(string.Format("Cannot parse int '{0}' on line {1}.", text, LineNumber), ex);
        }
    }

    public override string ReadLine()
    {
        LineNumber++;
        // Clearing the buffer means a direct ReadLine call discards the unread fields of the
        // current line.
        buffer = string.Empty;
        return base.ReadLine();
    }

    private static string GetNonWhite(string s, int startIndex)
    {
        var position = startIndex;
        var inQuotes = false;
        for (; position < s.Length; position++)
        {
            // Whitespace inside quotes does not end a field: in 'a b' c, the first field is 'a b'
            // with its quotes.
            if (s[position] == '\'')
                inQuotes = !inQuotes;
            if (!inQuotes && char.IsWhiteSpace(s[position]))
                break;
        }

        if (position > startIndex)
            return s.Substring(startIndex, position - startIndex);

        return string.Empty;
    }

    private static int SkipWhite(string s, int startIndex)
    {
        var position = startIndex;
        while (position < s.Length && char.IsWhiteSpace(s[position]))
            position++;

        return position;
    }

    private void FillBuffer()
    {
        if (buffer == string.Empty || bufferPos == buffer.Length)
        {
            do
            {
                buffer = !EndOfStream ? ReadLine().Trim() : string.Empty;
                bufferPos = 0;
            }
            while (buffer == string.Empty && !EndOfStream);
        }
    }

    private void Initialize()
    {
        LineNumber = 0;
    }

    private string ReadField()
    {
        FillBuffer();
        // At the end of the stream the field is empty, so the numeric and bool readers throw.
        if (buffer == string.Empty)
            return string.Empty;
        var nonWhite = GetNonWhite(buffer, bufferPos);
        if (!string.IsNullOrEmpty(nonWhite))
        {
            bufferPos = SkipWhite(buffer, bufferPos + nonWhite.Length);
            return nonWhite;
        }

        return nonWhite;
    }
}
