/*
 * Extension helpers that read every card of one name from a SIF reader in batches, and copy files
 * from the top level of a source folder into a target folder. FEM files go through SifHelper,
 * which can strip loads, while other matching files are copied as they are and overwrite existing
 * targets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using MELVENIX.Sesam.RecTool.Sif;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    public static class Extensions
    {
        public static List<ISifData> ReadAllCards(this ISifDataReader model, string name)
        {
            // Must run before the loop so that ReadAll starts from the first card of that name.
            model.SetFirstTimeReadAll(name);
            const int readLimit = 10000;

            List<ISifData> res = new List<ISifData>();
            bool endOfCardsHaveBeenReached;
            do
            {
                // Each call returns at most 10000 cards, and the batch from the final call is
                // still added before the end flag stops the loop.
                var current = model.ReadAll(name, readLimit, out endOfCardsHaveBeenReached);
                res.AddRange(current);
            } while (!endOfCardsHaveBeenReached);

            return res;
        }
        public static void CopyFemFilesFromDirectory(this string sourcePath, string targetPath, bool removeLoads, params string[] filesToExclude)
        {
            // The match ignores case and checks the end of the path, so "A.FEM" and "a.fem" both
            // qualify.
            var regexToDetectFemFiles = @"(?i)\.fem$";
            var filesToMove = Directory
            .GetFiles(sourcePath, "*.*", SearchOption.TopDirectoryOnly)
                        .Where(path => Regex.Match(path, regexToDetectFemFiles).Success)
            .Where(path => !filesToExclude.Contains(path));

            foreach (var filePath in filesToMove)
            {
                try
                {
                    SifHelper.MoveModelCardsBetweenFiles(filePath,
                    Path.Combine(targetPath.EnsureEndsWithSeparator(), Path.GetFileName(filePath)),
                    removeLoads
                    );
                }
                catch (ApplicationException ex)
                {
                    // Any ApplicationException from the move is reported with this one message.
                    throw new ApplicationException($"Load data types, except for dummy hydro pressure data types, were detected on the FE model file. To run Precompute with FE models containing load data types run it with '--remove-loads' option.");
                }
            }
        }

        public static void CopyFilesFromDirectory(this string sourcePath, string targetPath, string regexToMatchFilesToCopy = ".*", params string[] filesToExclude)
        {
            var filesToMove = Directory
            .GetFiles(sourcePath, "*.*", SearchOption.TopDirectoryOnly)
            .Where(path => Regex.Match(path, regexToMatchFilesToCopy).Success)
            .Where(path => !filesToExclude.Contains(path));

            foreach (var filePath in filesToMove)
            {
                var fileName = System.IO.Path.GetFileName(filePath);
                File.Copy(filePath, filePath.Replace(sourcePath, targetPath.EnsureEndsWithSeparator()), true);
            }
        }

        private static string EnsureEndsWithSeparator(this string aString)
        {
            // Trims every trailing separator and then adds one, so a folder given with or without
            // trailing separators ends with exactly one.
            return aString.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }
    }
}
