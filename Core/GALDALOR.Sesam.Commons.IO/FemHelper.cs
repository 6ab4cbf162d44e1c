/*
 * Builds and parses FEM file names of the form prefix, 'T', number, ".FEM", so that a directory,
 * prefix and number can be turned into a path and back again.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace GALDALOR.Sesam.Commons.IO
{
    /// <summary>Helper functions for file names with the FEM extension</summary>
    public static class FemHelper
    {
        /// <summary>
        /// The greedy first group takes everything up to the last 'T' that is followed by digits;
        /// matching is case-insensitive.
        /// </summary>
        const string FemPattern = @"(.*)T(\d+).FEM";
        
        public static string CreatePath(string directory, string prefix, int seltyp)
        {
            return Path.Combine(directory, $@"{prefix}T{seltyp}.FEM");
        }

        public static bool SplitFemPath(string path, out string directory, out string prefix, out int elementType)
        {
            Regex regex = new Regex(FemPattern, RegexOptions.IgnoreCase);
            string file = Path.GetFileName(path);
            directory = Path.GetDirectoryName(path);

            if (file == null)
            {
                directory = null;
                prefix = null;
                elementType = -1;
                return false;
            }
            
            // Split includes captured groups in its result; for example, "ABCT12.FEM" gives "",
            // "ABC", "12", "", so index 1 is the prefix and index 2 is the number.
            string[] parts = regex.Split(file);

            // With no match, Split returns only the whole name, so the method returns false with
            // element type 0 while the directory stays set.
            if (parts.Length < 3)
            {
                prefix = null;
                elementType = 0;
                return false;
            }
            
            prefix = parts[1];
            // A digit run too large for int makes int.Parse throw.
            elementType = int.Parse(parts[2]);
            return true;
        }
    }
}
