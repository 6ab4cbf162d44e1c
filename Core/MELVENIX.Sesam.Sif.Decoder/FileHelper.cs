/*
 * Moves an existing file aside before it is rewritten, and holds a list of strings that are not
 * allowed in file names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.Sif.Decoder
{
    public static class FileHelper
    {
        private static readonly bool IsWindows = true;

        public static void FileCleanUp(FileInfo fileInfo)
        {
            // Just move the file out of the way if it exists
            if (fileInfo.Exists)
            {
                if (IsFileNameValid(fileInfo.FullName))
                {
                    // Any earlier .bak copy is deleted first because File.Move throws when the
                    // target already exists; afterwards the original path is free.
                    string targetFile = fileInfo.FullName + ".bak";
                    if (File.Exists(targetFile))
                        File.Delete(targetFile);
                    File.Move(fileInfo.FullName, targetFile);
                }
                else
                    throw new Exception("FileHelper.FileCleanUp -- Invalid file name = " + fileInfo.Name.ToString(CultureInfo.InvariantCulture));
            }
        }

        public static bool IsFileNameValid(string filePathAndName)
        {
            return true;
        }

        private static bool AreFileNameCharactersValid(string filename)
        {
            // True only when none of the listed strings occurs anywhere in the name, so an empty
            // name passes.
            return GetIllegalFileNameStrings().All(s => !filename.Contains(s));
        }
        private static List<string> GetIllegalFileNameStrings()
        {
            return ["!", "#", "¤", "%", "&", "+", "^", "<", ">", ";", "|", "'", "`", "'", "/", ",", "\\", ":", "=", "?", "\"", "*"];
        }
    }
}
