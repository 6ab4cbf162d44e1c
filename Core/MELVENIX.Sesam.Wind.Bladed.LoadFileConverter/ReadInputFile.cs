/*
 * Reads line-based text files and turns the text after a keyword into doubles, strings or a small
 * table. Each public reader opens the path with its own StreamReader and usually looks for the
 * first line that starts with the keyword; the ef reader instead takes every line not starting
 * with "#". Numbers go through ExtractDoublesFromString, which uses the invariant culture and
 * single-space separators, and accepts a line only if it holds exactly the requested count. Every
 * reader catches exceptions, logs them and returns null; the keyword readers also return null when
 * the keyword is never found. Apart from the logger no state is shared, so calls need no order and
 * each call rereads the file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.Bladed.LoadFileConverter;

public static class ReadInputFile
{
    /// <summary>
    /// Logger named after the declaring type, which reflection finds from within the static
    /// initializer.
    /// </summary>
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

    /// <summary>
    /// Input file: example with four values per line, reads until end of file
    ///SOMETHING         "text containing four values / line : 1 2 3 4"
    /// 1	1	1	1
    /// 2	2	2	2
    /// 3	3	3	3
    /// 4	4	4	4
    /// 
    /// </summary>
    public static List<double[]>? GetListOfDoubleTuples(string bladedFile, string startingKeyword, int numberOfDoublesPerListEntry)
    {
        List<double[]> result = new List<double[]>();
        try
        {
            using (StreamReader inputFile = new StreamReader(bladedFile))
            {
                // Set by the first keyword line; from then on every line is parsed until one no
                // longer looks numeric.
                bool valueFound = false;
                do
                {
                    string? line = inputFile.ReadLine();
                    if (line is not null && line.StartsWith(startingKeyword))
                    {
                        valueFound = true;
                        // The text after the keyword is parsed too and added as the first entry,
                        // which is null unless it holds exactly numberOfDoublesPerListEntry
                        // numbers.
                        line = line.Remove(0, startingKeyword.Length);
                    }
                    else if (valueFound)
                    {
                        if (line is not null)
                        {
                            // Only spaces are trimmed, so a blank line or one starting with a tab
                            // or letter ends the block. For example, the keyword line, four
                            // numeric rows, then a blank line gives five entries.
                            if (DoesNotStartWithANumber(line.TrimStart(' ')))
                            {
                                return result;
                            }
                        }
                    }
                    if (valueFound)
                    {
                        // A row with the wrong count, or with tabs or repeated spaces between
                        // values, is added as null.
                        result.Add(ExtractDoublesFromString(line!, numberOfDoublesPerListEntry)!);
                    }
                }
                while (! inputFile.EndOfStream);
                // Reaching end of file inside the block still returns the rows, while a file
                // without the keyword falls through to null.
                if (valueFound)
                {
                    return result;
                }
            }
        }
        catch (Exception exception)
        {
            Log.Error("Exception in:GetListOfDoubleTuples => ", exception);
        }
        return null;
    }

    public static Dictionary<int, double[]>? ReadEfFileValues(string efFile)
    {
        Dictionary<int, double[]> result = new Dictionary<int, double[]>();
        try
        {
            using (StreamReader inputFile = new StreamReader(efFile))
            {
                while (! inputFile.EndOfStream)
                {
                    string? line = inputFile.ReadLine();
                    if (line is not null && ! line.StartsWith("#"))
                    {
                        line = line.Replace(",", "");
                        // Commas are dropped first, so "10, 1.0, 2.0" becomes "10 1.0 2.0". The
                        // split at the first space then gives the integer time key and the rest,
                        // which must hold exactly nine doubles or the stored value is null.
                        string[] splitLine = line.Split(new char[] { ' ' }, 2);
                        // A blank line or a leading space throws here, as does a line without a
                        // space at the index below, and the whole read then returns null.
                        int time = Int32.Parse(splitLine[0]);
                        // A repeated time overwrites the earlier row.
                        result[time] = ExtractDoublesFromString(splitLine[1], 9)!;
                    }
                }
                return result;
            }
        }
        catch (Exception exception)
        {
            Log.Error("Exception in:ReadEfFileValues => ", exception);
        }
        return null;
    }

    /// <summary>
    /// Input file contains single line that defines a list:
    /// LIST 'beam1' 'beam2' 'beam3' 'beam4' 'beam5'
    /// temporary solution: replacing hyphens with underscores
    /// invalid characters in Json documents: "
    /// </summary>
    public static List<string>? GetMembersOfSingleLineList(string bladedFile, string startingKeyword)
    {
        List<string> result = new List<string>();
        try
        {
            using (StreamReader inputFile = new StreamReader(bladedFile))
            {
                do
                {
                    string? line = inputFile.ReadLine();
                    if (line is not null && line.StartsWith(startingKeyword))
                    {
                        line = line.Remove(0, startingKeyword.Length);
                        // All spaces and tabs are deleted, so quoted names touch as "''" and that
                        // pair becomes the separator. For example "'beam1' 'beam2'" becomes
                        // "'beam1''beam2'", then "'beam1 beam2'", then ["beam1","beam2"]. Spaces
                        // inside a name are lost as well.
                        line = line.Replace(" ", "");
                        line = line.Replace("\t", "");
                        line = line.Replace("''", " ");
                        line = line.Replace("-", "_");
                        line = line.TrimStart(Convert.ToChar("'")).TrimEnd(Convert.ToChar("'"));
                        result.AddRange(line.Split(' '));
                        // Only the first matching line is used.
                        return result;
                    }
                }
                while (! inputFile.EndOfStream);
            }
        }
        catch (Exception exception)
        {
            Log.Error("Exception in:GetMembersOfSingleLineList => ", exception);
        }
        return null;
    }

    public static List<string>? GetMembersOfSingleLineListOfNumbers(string bladedFile, string startingKeyword)
    {
        List<string> result = new List<string>();
        try
        {
            using (StreamReader inputFile = new StreamReader(bladedFile))
            {
                do
                {
                    string? line = inputFile.ReadLine();
                    if (line is not null && line.StartsWith(startingKeyword))
                    {
                        line = line.Remove(0, startingKeyword.Length).Trim();
                        // Spaces are kept as separators while tabs are deleted rather than split
                        // on. "LIST 1 2 3" gives ["1","2","3"], and repeated spaces leave empty
                        // entries.
                        line = line.Replace("\t", "");
                        line = line.Replace("''", " ");
                        line = line.TrimStart(Convert.ToChar("'")).TrimEnd(Convert.ToChar("'"));
                        result.AddRange(line.Split(' ').Select(s => s.Trim()));
                        return result;
                    }
                }
                while (!inputFile.EndOfStream);
            }
        }
        catch (Exception exception)
        {
            Log.Error("Exception in:GetMembersOfSingleLineListOfNumbers => ", exception);
        }
        return null;
    }


    public static string? GetTextStringOfLine(string bladedFile, string startingKeyword)
    {
        try
        {
            using (StreamReader inputFile = new StreamReader(bladedFile))
            {
                do
                {
                    string? line = inputFile.ReadLine();
                    if (line is not null && line.StartsWith(startingKeyword))
                    {
                        // Takes the text between the first and last single quote. "TITLE 'abc'"
                        // gives first 7, last 10, length 3, "abc". With no quote, one quote or
                        // "''" the test fails and the scan moves on to the next keyword line.
                        int firstIndex = line.IndexOf("'", StringComparison.Ordinal) + 1;
                        int lastIndex = line.LastIndexOf("'", StringComparison.Ordinal);
                        if (lastIndex > firstIndex)
                        {
                            int length = lastIndex - firstIndex;
                            return line.Substring(firstIndex, length);
                        }
                    }
                }
                while (!inputFile.EndOfStream);
            }
        }
        catch (Exception exception)
        {
            Log.Error("Exception in:GetTextStringOfLine => ", exception);
        }
        return null;
    }

    public static List<string[]>? GetMaterials(string bladedFile)
    {
        List<string[]> result = new List<string[]>();
        try
        {
            using (StreamReader inputFile = new StreamReader(bladedFile))
            {
                do
                {
                    string? line = inputFile.ReadLine();
                    if (line is not null && line.StartsWith("NOMATS"))
                    {
                        line = line.Remove(0, "NOMATS".Length);
                        // The count is the single number after NOMATS; if it cannot be parsed, an
                        // empty list is returned rather than null.
                        double[]? no_of_materials = ExtractDoublesFromString(line, 1);
                        if (no_of_materials is null) { return result; }
                        // The count is compared as a double, so 2.5 reads two lines, and zero or a
                        // negative count reads none.
                        for (int number = 1; number <= no_of_materials[0]; number++)
                        {
                            line = inputFile.ReadLine();
                            // A line missing at end of file adds no entry, yet still uses up one
                            // iteration of the count.
                            if (line is not null)
                            {
                                // Quotes and then all spaces are removed, leaving tabs as the only
                                // field separator. Only the first field has hyphens turned into
                                // underscores.
                                line = RemoveMultipleSpaces(line).Replace("'", "");
                                line = line.Replace(" ", "");
                                string[] material = line.Split('\t');
                                material[0] = material[0].Replace("-", "_");
                                result.Add(material);
                            }
                        }
                        return result;
                    }
                }
                while (! inputFile.EndOfStream);
            }
        }
        catch (Exception exception)
        {
            Log.Error("Exception in:GetMaterials => ", exception);
        }
        return null;
    }

    public static string RemoveMultipleSpaces(string line)
    {
        string tempLine;
        do
        {
            tempLine = line;
            // Each pass halves runs of spaces, and looping until nothing changes collapses any run
            // to one; four spaces become two, then one.
            line = line.Replace("  ", " ");
        }
        while (tempLine != line);
        return line;
    }


    private static Boolean DoesNotStartWithANumber(string line)
    {
        // A minus sign, a dot or a digit counts as numeric; "+1", "e5", an empty line or a leading
        // tab do not.
        if (line.StartsWith("-") || line.StartsWith(".") || line.StartsWith("1") || line.StartsWith("2") ||
            line.StartsWith("3") || line.StartsWith("4") || line.StartsWith("5") || line.StartsWith("6") ||
            line.StartsWith("7") || line.StartsWith("8") || line.StartsWith("9") || line.StartsWith("0"))
        {
            return false;
        }
        return true;
    }

    private static double[]? ExtractDoublesFromString(string line, int numberOfDoublesPerLine)
    {
        try
        {
            // remove leading and trailing spaces
            line = line.TrimStart(' ').TrimEnd(' ');

            // Splits on single spaces using the invariant culture, so "1.5 -2 3e2" with count 3
            // gives [1.5, -2, 300]. A double space makes an empty token whose conversion throws,
            // and the catch turns that into null, as a count mismatch does.
            List<double> doubles = line.Split(' ').Select(number => Convert.ToDouble(number, CultureInfo.InvariantCulture)).ToList();
            if (doubles.Count == numberOfDoublesPerLine)
            {
                return doubles.ToArray();
            }
        }
        catch (Exception)
        {
            //ignore invalid line
        }
        return null;
    }
}
