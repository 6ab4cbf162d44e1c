/*
 * Edits the end of a FEM file in place. One method truncates the file at its last IEND card. The
 * other appends a fixed IEND card line through FileUtils.UsingRetryableStreamWriter. Calling them
 * in that order swaps the file's closing IEND for the standard line.
 */
using System.IO;
using MELVENIX.Sesam.Wind.Helpers.File;

namespace MELVENIX.Sesam.Wind.Helpers.FEMFile;

public static class FileModification
{
    private const string IENDLine = "IEND      0.00000000E+00  0.00000000E+00  0.00000000E+00  0.00000000E+00";

    public static void RemoveLastIendFromFemFile(this string destFileName)
    {
        // Attributes are set to Normal so a read-only file can still be opened for writing.
        System.IO.File.SetAttributes(destFileName, FileAttributes.Normal);

        using var fs = new FileStream(destFileName, FileMode.Open, FileAccess.ReadWrite);
        // Scans backwards for the byte sequence IEND and truncates the file at the first match
        // found from the end. This drops that card and everything after it. If no match is found,
        // the file is left unchanged.
        for (var i = fs.Length - 3; i > 3; i--)
        {
            fs.Position = i;
            if (fs.ReadByte() != 73) continue; // I
            if (fs.ReadByte() != 69) continue; // E
            if (fs.ReadByte() != 78) continue; // N
            if (fs.ReadByte() != 68) continue; // D
            fs.SetLength(i);
            break;
        }
    }

    public static void AppendIendCardToEndOfFile(this string fileToAppendTo)
    {
        FileUtils.UsingRetryableStreamWriter(fileToAppendTo, true, AppendIendCardToEndOfFile);
    }

    public static void AppendIendCardToEndOfFile(this StreamWriter writer)
    {
        writer?.WriteLine(IENDLine);
    }
}
