// ReSharper disable InconsistentNaming

using System;
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.String;
using MELVENIX.Sesam.Wind.Logger;
using MathNet.Numerics;

namespace MELVENIX.Sesam.Wind.Helpers.SestraWajacInpFile;

/// <summary>
/// Reads keyword-led lines of a Sestra/Wajac input file and groups the rest of each line by its
/// keyword.
/// </summary>
public static class InpFileReader
{
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

    public const string EIGS = "EIGS";
    public const string CMAS = "CMAS";
    public const string INAM = "INAM";
    public const string LNAM = "LNAM";
    public const string RNAM = "RNAM";
    public const string MNAM = "MNAM";
    public const string ITOP = "ITOP";
    public const string COMM = "COMM";
    // 2.5.4 Release of a substructure with a soil element
    public const string RSEL = "RSEL";
    // 2.5.5 Retention of the element degrees of freedom
    public const string RETR = "RETR";
    // 2.5.7 Generation of the lumped superelement mass matrix
    public const string MDAP = "MDAP";
    public const string IDTY = "IDTY";
    public const string DYMA = "DYMA";
    // 2.5.3 Eigenvalue determination
    public const string EIGL = "EIGL";
    public const string EIGA = "EIGA";
    // 2.5.8 Generation of reduced damping matrix
    public const string RCMS = "RCMS";
    // 2.5.6 Stiffness, mass and damping matrix calculation
    // INV2 : Mass normalize eigenvector in frequency response calculations
    public const string MATR = "MATR";
    // 2.4.2 Frequency Response Analysis
    public const string FRSP = "FRSP";
    // 2.8.5 Frequency response analysis
    public const string EIGH = "EIGH";
    // 2.4.2 Frequency Response Analysis
    public const string Z = "Z";
    // 2.3.6 Import of wave loadings defined by surface wave elements
    public const string SEASIM = "SEASIM";
    // 2.3.6 Import of wave loadings defined by surface wave elements
    public const string LOASIM = "LOASIM";
    // 2.3.6 Import of wave loadings defined by surface wave elements
    public const string SEA = "SEA";
    // 2.3.7 Definition of options controlling generation of wave surface elements
    public const string SEAOPT = "SEAOPT";
    public const string WAVC = "WAVC";
    // 2.5.3 Eigenvalue Determination (EIGR)
    public const string DRED = "DRED";
    // 2.6.3 Importing Data From Other Files: Stress Analysis, CIMP, COMP, LIMP: When the Other File Is Another Load Case, Super Element File, or a Motion File
    public const string IMPT = "IMPT";

    /// <summary>
    /// Read file and return a dictionary of named lines and its contents as a string list
    /// 
    /// Example:
    /// ========
    /// 
    /// A string list of SEA gives one line for each WAVC.
    /// Each line contains both wave direction and number of SEA elements.
    /// 
    /// SEA                     2  0.00  3    <- Line 1
    /// SEA                     2 22.50  3    <- Line 2
    /// SEA                     2  0.00  4    <- Line 3
    /// SEA                     2 22.50  4    <- Line 4
    /// 
    /// 
    /// Example of WAVC:
    /// ================
    /// 
    ///     WAVC                  JSWAP  
    ///     WAVC        0.   22.5   45.     SPREAD 2 10
    ///
    /// 22.5 m/s is wind speed
    /// 
    /// Return a string list with two items: "0.   22.5   45." and "SPREAD 2 10"
    /// </summary>
    /// <param name="sestraInpFilePath"></param>
    public static Dictionary<string, List<string>> Read(string sestraInpFilePath)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug("Reading file: " + sestraInpFilePath);
        }

        // A missing file gives null, not an empty dictionary.
        if (string.IsNullOrEmpty(sestraInpFilePath) || !System.IO.File.Exists(sestraInpFilePath))
        {
            return null;
        }

        var returnValue = new Dictionary<string, List<string>>();

        StreamReader streamReader = null;
        try
        {
            streamReader = FileUtils.StreamWithRetry<StreamReader>(sestraInpFilePath);
            while (!streamReader.EndOfStream)
            {
                var line = streamReader.ReadLine();
                var key = GetKey(line);

                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                // Repeated keywords are kept in file order under one key.
                if (!returnValue.ContainsKey(key))
                {
                    returnValue.Add(key, new List<string>());
                }

                returnValue[key].Add(GetContentsWithoutKey(line, key));
            }
        }
        catch (Exception)
        {
            Log.Error("Error while reading: " + (sestraInpFilePath ?? "null"));
            // The error is logged and then rethrown, so callers still see the failure.
            throw;
        }
        finally
        {
            // The reader is closed even when reading fails.
            streamReader?.Close();
        }

        return returnValue;
    }

    /// <summary>
    /// Split a line and get a list of the individual items. Assumes that the key at the start
    /// of the line has been removed.
    /// </summary>
    public static List<string> GetLineParts(string lineWithoutKey)
    {
        var returnValue = new List<string>();

        if (string.IsNullOrEmpty(lineWithoutKey) || string.IsNullOrEmpty(lineWithoutKey.Trim()))
        {
            return returnValue;
        }

        GetValues(lineWithoutKey, returnValue);
        return returnValue;
    }

    /// <summary>
    /// The key is the text up to the first space. A line starting with a space gives an empty key,
    /// which Read skips, so indented lines are ignored.
    /// </summary>
    public static string GetKey(string line)
    {
        if (string.IsNullOrEmpty(line))
        {
            return null;
        }

        int i;
        for (i = 0; i < line.Length && (line[i] != ' '); i++)
        {
        }

        if (i <= 0)
        {
            return line;
        }

        return line.Substring(0, i);
    }

    public static string GetContentsWithoutKey(string line, string key)
    {
        // The key must be a prefix of the line, or the cut removes the wrong characters.
        return line.Substring(key.Length).Trim();
    }

    /// <summary>
    /// Splits on single spaces with recursion, so very long lines make deep call chains.
    /// </summary>
    private static void GetValues(string remaining, List<string> parts)
    {
        if (string.IsNullOrEmpty(remaining) || string.IsNullOrEmpty(remaining.Trim()))
        {
            return;
        }

        remaining = remaining.Trim();
        int i;
        for (i = 0; i < remaining.Length && (remaining[i] != ' '); i++)
        {
        }

        parts.Add(remaining.Substring(0, i));
        GetValues(remaining.Substring(i), parts);
    }
}
