using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.SFile
{
    /// <summary>
    /// Reads commands of an S-file: a command is its line and the continuation lines that follow it
    /// (lines starting with a blank).
    /// </summary>
    public static class SFileReader
    {
        public static string ReadCommandContent(string sFilePath, string command)
        {
            var lines = File.ReadAllLines(sFilePath);
            var start = System.Array.FindIndex(lines, l => l.StartsWith(command));
            if (start < 0)
            {
                return null;
            }

            var commandLines = lines.Skip(start + 1).TakeWhile(l => l.StartsWith(" ")).Prepend(lines[start]);
            return string.Join(System.Environment.NewLine, commandLines);
        }
    }
}
