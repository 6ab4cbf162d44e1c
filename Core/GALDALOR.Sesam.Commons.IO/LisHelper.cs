/*
 * Helpers for listing files. They pull the input file name from the /input= option of an argument
 * string, build the .lis path from it, and read a listing's program version from its "Program id"
 * line.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace GALDALOR.Sesam.Commons.IO;

public static class LisHelper
{
    public static string? GetInputFile(string args)
    {
        // The greedy leading .* anchors on the last "/input=", and the group then runs to the end
        // of the line; for example, "run /input=a.inp /x" captures "a.inp /x".
        const string pattern = @".*/input=(.*)\s*";
        Regex regex = new Regex(pattern);
        Match match = regex.Match(args);
        if (!match.Success)
        {
            return null;
        }
        return match.Groups[1].ToString();
    }

    public static string? GetListingFile(string workingDirectory, string args)
    {
        string? inputFile = GetInputFile(args);
        // Path.GetFileNameWithoutExtension returns null for null, so without an /input= option the
        // result is the working directory joined with ".lis".
        inputFile = Path.GetFileNameWithoutExtension(inputFile);
        return Path.Combine(workingDirectory, inputFile + ".lis");
    }
    public static string? ReadVersion(string path)
    {
        try
        {
            // Captures one character followed by digits, dots and hyphens, as in a header line
            // "Program id   : V3.2-07" written by LisWriter.
            const string pattern = @"Program id\s*:\s*(.[\d.-]*)\s*";
            Regex regex = new Regex(pattern);
            string content;

            // FileShare.ReadWrite allows reading a listing that another process still has open for
            // writing. No match gives an empty string, and any exception gives null.
            using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader reader = new StreamReader(fs))
                {
                    content = reader.ReadToEnd();
                }
            }

            Match match = regex.Match(content);
            return match.Success ? match.Groups[1].ToString() : string.Empty;
        }
        catch (Exception)
        {
            // Usually caused by the file not existing
            return null;
        }
    }
}
