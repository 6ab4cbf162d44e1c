/*
 * Two checks for damaged files, each looking at the end of a file: one tests for a run of trailing
 * zero bytes, the other for the text "IDENT" in the last two lines. Both swallow any I/O error,
 * and the first then reports the file as not ending in zeros while the second reports the marker
 * as missing.
 */
using System;
using System.IO;
using System.Linq;

namespace  MELVENIX.Sesam.Wind.Helpers.File
{
    public static class CorruptFiles
    {
        public static bool FileEndsWithNullCharacters(string path, int minimumNumberOfNullCharacters = 5)
        {
            try
            {
                // Counts the byte about to be read, so after the minimum number of zero bytes it
                // passes the minimum; with the default 5, five trailing zeros return true.
                int found = 1;

                using Stream source = System.IO.File.OpenRead(path);
                if (source.Length == 0)
                    return false;

                source.Position = source.Length - 1;
                while (source.Position > 0 && found <= minimumNumberOfNullCharacters)
                {
                    byte b = (byte)source.ReadByte();

                    if (b != 0x00)
                    {
                        return false;
                    }

                    // ReadByte moved one byte forward, so stepping back two lands on the byte
                    // before the one just read; the loop stops at position 0, so the first byte is
                    // never examined.
                    source.Position -= 2;
                    found++;
                    if (found > minimumNumberOfNullCharacters)
                        return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        public static bool FileDoesNotHaveIdentInLastTwoLines(string path)
        {
            try
            {
                // ReadLines is lazy but Reverse buffers every line, so the whole file is read; an
                // unreadable file counts as lacking the marker.
                return !System.IO.File.ReadLines(path).Reverse().Take(2).Any(line => line.Contains("IDENT"));
            }
            catch
            {
                return true;
            }
        }
    }
}
