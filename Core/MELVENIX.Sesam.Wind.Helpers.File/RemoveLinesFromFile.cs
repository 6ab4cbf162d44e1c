/*
 * Trims whole lines from the start or end of a text file in place. It first clears attributes such
 * as read-only, reads every line, and rewrites the file with what remains. All errors are
 * swallowed, so a missing file or a locked file leaves no trace.
 */
using System.IO;
using System.Linq;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.Helpers.File
{
    public static class RemoveLinesFromFile
    {
        public static void FirstLineOfFile(string file)
        {
            FirstNLinesOfFile(file, 1);
        }

        public static void FirstNLinesOfFile(string file, int n)
        {
            try
            {
                System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);
                var output = System.IO.File.ReadAllLines(file).Skip(n).ToArray();
                System.IO.File.WriteAllLines(file, output);
            }
            catch
            {
                // ignored
            }
        }

        public static void LastNLinesOfFile(string file, int n)
        {
            try
            {
                System.IO.File.SetAttributes(file, System.IO.FileAttributes.Normal);
                var lines = System.IO.File.ReadAllLines(file);
                // If n is at least the line count, the file ends up empty; for example, 3 lines
                // with n 5 takes nothing.
                var output = lines.Take(lines.Length - n).ToArray();
                System.IO.File.WriteAllLines(file, output);
            }
            catch
            {
                // ignored
            }  
        }
    }
}
