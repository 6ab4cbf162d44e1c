using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Microsoft.Extensions.FileSystemGlobbing;

namespace GALDALOR.Sesam.Commons.IO;

public static class FileHelper
{
    /// <summary>
    /// Case-insensitive match of prefix, a number without leading zero, then the extension; with
    /// prefix "R" and ".SIN", "r12.sin" matches but "R0.SIN" does not.
    /// </summary>
    public static bool IsSesamFile(string fileName, string sesamPrefix, string sesamExtensionWithDot)
    {
        // Prefix and extension are used as regex text, so characters such as '.' in them act as
        // regex syntax.
        string sesamPattern = $"^{sesamPrefix.ToUpper()}[1-9][0-9]*{sesamExtensionWithDot.ToUpper()}$";
        return Regex.IsMatch(fileName.ToUpper(), sesamPattern);
    }

    /// <summary>
    /// Compares two SIF files line by line, ignoring lines holding run details (date, program,
    /// computer, user), which vary between runs.
    /// </summary>
    public static bool AreSifFilesEqual(string file1, string file2)
    {
        // Function for instantiating from a StreamReader and extracting next relevant line,
        // i.e., skips comments and empty lines
        static string? NextLine(StreamReader r)
        {
            while (!r.EndOfStream)
            {
                string? line = r.ReadLine();
                if ((line != null) && !line.Contains("DATE:") && !line.Contains("PROGRAM:") &&
                    !line.Contains("COMPUTER:") && !line.Contains("USER:"))
                {
                    return line;
                }
            }

            return null;
        }

        // Main comparison
        using (StreamReader srcSif = new(file1))
        using (StreamReader destSif = new(file2))
        {
            while (!srcSif.EndOfStream)
            {
                string? line = NextLine(srcSif);
                string? line2 = NextLine(destSif);
                // A trailing run of skipped lines in one file yields null, which equals the other
                // file's end.
                if (!string.Equals(line, line2)) return false;
            }

            // Extra content left in the second file makes the files differ.
            if (!destSif.EndOfStream) return false;
        }

        return true;
    }

    /// <summary>
    /// Removes read-only file attributes for the specified file if it exists.
    /// </summary>
    /// <param name="path">File to change attributes for</param>
    /// <returns>true if the read-only attribute was removed, false if not</returns>
    public static bool RemoveReadOnlyAttribute(string path)
    {
        // ReSharper disable once RedundantNameQualifier
        if (!System.IO.File.Exists(path)) return false;

        FileAttributes attrib = System.IO.File.GetAttributes(path);
        if ((attrib & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
        {
            // XOR clears the flag only because the check above proved it is set.
            System.IO.File.SetAttributes(path, attrib ^ FileAttributes.ReadOnly);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Wrapper function for finding files in Sesam based on glob patterns rather than regex patterns.
    /// </summary>
    /// <param name="sourceDirectory">Where to start looking for files</param>
    /// <param name="includePatterns">Include patterns matched relative to sourceDirectory</param>
    /// <param name="excludePatterns">Exclude patterns matched relative to sourceDirectory</param>
    /// <param name="includeSubdirectoriesOnly">If true, only returns files in subdirectories of sourceDirectory</param>
    public static IReadOnlyCollection<string> FindFiles(string sourceDirectory,
        IEnumerable<string> includePatterns, IEnumerable<string> excludePatterns,
        bool includeSubdirectoriesOnly = true)
    {
        List<string> result = new List<string>();

        // Set up matcher
        Matcher matcher = new Matcher();

        foreach (string includePattern in includePatterns)
        {
            matcher.AddInclude(includePattern);
        }

        foreach (string excludePattern in excludePatterns)
        {
            matcher.AddExclude(excludePattern);
        }

        PatternMatchingResult matchResult = matcher
            .Execute(new Microsoft.Extensions.FileSystemGlobbing.Abstractions.DirectoryInfoWrapper(new DirectoryInfo(sourceDirectory)));

        result.AddRange(from file in matchResult.Files
            where !includeSubdirectoriesOnly || file.Path.Contains("/")
            select Path.GetFullPath(Path.Combine(sourceDirectory,file.Path)));

        return result;
    }

    /// <summary>
    /// Moves a file from one directory to another, generating a file name that will not collide with pre-existing file names.
    /// </summary>
    /// <param name="sourceFile">File to move</param>
    /// <param name="destDir">Where to move it</param>
    /// <returns>Absolute path where the file will be located</returns>
    public static string MoveFileWithUniqueName(string sourceFile, string destDir)
    {
        string baseName = Path.GetFileNameWithoutExtension(sourceFile);
        string ext = Path.GetExtension(sourceFile);

        string destinationFilePath = Path.Combine(destDir, Path.GetFileName(sourceFile));

        int i = 1;
        // Another process can create the chosen name between this check and the move, in which
        // case Move throws.
        while (System.IO.File.Exists(destinationFilePath))
        {
            string newFileName = $"{baseName}({i++}){ext}";
            destinationFilePath = Path.Combine(destDir, newFileName);
        }

        System.IO.File.Move(sourceFile, destinationFilePath);
        return destinationFilePath;
    }

    [Obsolete("Not in use?")]
    public static string? GetAbsolutePath(string basePath, string? relativePath)
    {
        if (relativePath == null)
        {
            return null;
        }

        if (Path.IsPathRooted(relativePath))
        {
            return Path.GetFullPath(relativePath);
        }

        return Path.GetFullPath(Path.Combine(basePath, relativePath));
    }

    [Obsolete("Not in use?")]
    public static bool IsFileInDirectory(string directory, string file)
    {
        if (string.IsNullOrWhiteSpace(directory) || string.IsNullOrWhiteSpace(file)) return false;

        string? fileDir = Path.GetDirectoryName(file);
        string? dir = Path.GetDirectoryName(directory);

        if (fileDir == null || dir == null)
        {
            return false;
        }

        // The file's directory is compared with the full directory string, not with its parent
        // computed above.
        return fileDir.ToUpper(CultureInfo.CurrentCulture).StartsWith(directory.ToUpper(CultureInfo.CurrentCulture));
    }
}
