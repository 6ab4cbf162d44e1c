/*
 * Builds and parses the file names of Sesam FEM and related files, which follow the pattern
 * prefix, file symbol, superelement number, extension. The builder methods join a prefix with a
 * FileSymbol, a number and ".FEM" or the description of a FileExtension. The parsers all use
 * FilePrefixAndSuperelementNumber to split a name back into its prefix and number. The wave-load
 * lookups combine the two: they take the prefix of a structure file, add the "withWave_" and "new"
 * suffixes to build candidate names, and return the first candidate that exists in the working
 * directory.
 */
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace MELVENIX.Sesam.Wind.Helpers.File
{
    public static class FileNames
    {
        public const string SuffixNew = "new";
        public const string SuffixForStructureWithWaveLoadsFile = "withWave_";
        /// <summary>
        /// Evaluates to "withWave_new_", the suffix for files that hold both wind and wave loads.
        /// </summary>
        public const string SuffixForWindAndWaveLoadsFileBothSuffixes = SuffixForStructureWithWaveLoadsFile + SuffixNew + "_";

        /// <summary>
        /// The check is case-sensitive, so a name ending in ".fem" still gets ".FEM" appended.
        /// </summary>
        public static string ToFemFileName(this string filename) => filename.EndsWith(".FEM")
            ? filename
            : filename + ".FEM";
        /// <summary>
        /// Always ends in ".FEM" through ToFemFileName, unlike the overload below, which takes its
        /// extension from a FileExtension.
        /// </summary>
        public static string GetSesamFileName(FilePrefix sestraInputFilePrefix, FileSymbol fileSymbol, int structureNumber)
        => (sestraInputFilePrefix.GetDescription() + fileSymbol + structureNumber).ToFemFileName();

        /// <summary>
        /// The FileSymbol and the number are appended as text, with no separator between the parts.
        /// </summary>
        public static string GetSesamFileName(string prefix, FileSymbol fileSymbol, int structureNumber = 1, FileExtension fileExtension = FileExtension.Main)
            => new StringBuilder()
               .Append(prefix)
               .Append(fileSymbol)
               .Append(structureNumber)
               .Append(fileExtension.GetDescription())
               .ToString();

        public static string GetSesamFilePath(string workingDirectory, string filePrefix, FileSymbol fileSymbol, int superelementNumber = 1, FileExtension fileExtension = FileExtension.Main)
        {
            string strFileName = GetSesamFileName(filePrefix, fileSymbol, superelementNumber, fileExtension);
            return Path.Combine(workingDirectory, strFileName);
        }

        public static string GetSesamFilePath(string workingDirectory, FilePrefix filePrefix, FileSymbol fileSymbol, int superelementNumber = 1, FileExtension fileExtension = FileExtension.Main)
            => GetSesamFilePath(workingDirectory, filePrefix.GetDescription(), fileSymbol, superelementNumber, fileExtension);

        /// <summary>
        /// If femFileName does not parse as a structure file name, the prefix is empty and the
        /// result starts directly with "withWave_".
        /// </summary>
        public static string GetWajacOutputL(string femFileName, int femFileNumber, bool isPermanentLoad = false)
            => GetStructureFilePrefix(femFileName)
               + SuffixForStructureWithWaveLoadsFile
               + (isPermanentLoad ? FileSymbol.StructureLoadsPL : FileSymbol.StructureLoadsL)
               + femFileNumber
               + ".FEM";

        public static string GetWajacOutputS(string femFileName, int femFileNumber, bool isPermanentLoad = false)
            => GetStructureFilePrefix(femFileName)
               + SuffixForStructureWithWaveLoadsFile
               + (isPermanentLoad ? FileSymbol.StructureLoadsPS : FileSymbol.StructureLoadsS)
               + femFileNumber
               + ".FEM";
        /// <summary>
        /// Uses the combined "withWave_new_" suffix, so its names sort apart from the wave-only
        /// names built by GetWajacOutputL.
        /// </summary>
        public static string GetMergeOutputL(string femFileName, int femFileNumber)
          => GetStructureFilePrefix(femFileName)
             + SuffixForWindAndWaveLoadsFileBothSuffixes
             + FileSymbol.StructureLoadsL
             + femFileNumber
             + ".FEM";

        public static string GetMergeOutputS(string femFileName, int femFileNumber)
            => GetStructureFilePrefix(femFileName)
               + SuffixForWindAndWaveLoadsFileBothSuffixes
               + FileSymbol.StructureLoadsS
               + femFileNumber
               + ".FEM";

        /// <summary>
        /// The merged wind-and-wave file is checked before the wave-only file, so it wins when both
        /// exist. Only the "S1" file is tested. The method returns the full path, or null when
        /// neither file exists.
        /// </summary>
        public static string GetSestraFileNameIfFileExist(string workingDirectory, string getStructureFilePrefix)
        {
            string pathWithWindAndWaveLoadsMerged = Path.Combine(workingDirectory, getStructureFilePrefix + SuffixForWindAndWaveLoadsFileBothSuffixes + "S1.FEM");
            if (System.IO.File.Exists(pathWithWindAndWaveLoadsMerged))
                return pathWithWindAndWaveLoadsMerged;

            string pathWithWaveLoadsOnly = Path.Combine(workingDirectory, getStructureFilePrefix + SuffixForStructureWithWaveLoadsFile + "S1.FEM");
            if (System.IO.File.Exists(pathWithWaveLoadsOnly))
                return pathWithWaveLoadsOnly;

            return null;
        }
        /// <summary>
        /// Returns the candidate name as listed, not joined with workingDirectory, or an empty
        /// string when no candidate exists. The floating workflow tests only the unsuffixed name
        /// built from the structure prefix.
        /// </summary>
        public static string FindWaveLoadsFile(string structureFilePath, int femFileNumber, string workingDirectory, bool isFloatingWorkflow = false)
        {
            IEnumerable<string> waveFilesToCheck = isFloatingWorkflow
                ? new[] { GetWaveLoadsFileWithNewSuffix(structureFilePath, femFileNumber) }
                : ListOfPossibleWaveLoadsFiles(structureFilePath, femFileNumber);

            // Candidates are tried in order and the first existing one is returned, so the order
            // of the list below sets the priority.
            foreach (string waveFilePath in waveFilesToCheck)
            {
                if (System.IO.File.Exists(Path.Combine(workingDirectory, waveFilePath)))
                    return waveFilePath;
            }
            return string.Empty;
        }

        /// <summary>
        /// The first two candidates depend only on femFileNumber; the other three are built from
        /// the prefix of the structure file.
        /// </summary>
        public static IEnumerable<string> ListOfPossibleWaveLoadsFiles(string structureFilePath, int femFileNumber) => new[] {
            $"{FilePrefix.WindLoad.GetDescription()}{FileSymbol.WaveLoads}{femFileNumber}.FEM",
            $"{FilePrefix.WindLoad.GetDescription()}{FileSymbol.WaveLoadsPermanent}{femFileNumber}.FEM",
            GetWaveLoadsFileWithNewSuffix(structureFilePath, femFileNumber, SuffixForWindAndWaveLoadsFileBothSuffixes),// Open Beam path
            GetWaveLoadsFileWithNewSuffix(structureFilePath, femFileNumber, SuffixForStructureWithWaveLoadsFile),// Open Beam path Prev version
            GetWaveLoadsFileWithNewSuffix(structureFilePath, femFileNumber)// Fatigue path
        };

        public static IEnumerable<string> ListOfPossibleWaveTimingsFiles(string structureFilePath, int femFileNumber) => new[] {
            $"{FilePrefix.WindLoad.GetDescription()}{FileSymbol.WaveTimings}{femFileNumber}.FEM",
            $"{FilePrefix.WindLoad.GetDescription()}{FileSymbol.WaveTimingsPermanent}{femFileNumber}.FEM",
            GetWaveTimingsFileWithNewSuffix(structureFilePath, femFileNumber, SuffixForWindAndWaveLoadsFileBothSuffixes),// Open Beam path
            GetWaveTimingsFileWithNewSuffix(structureFilePath, femFileNumber, SuffixForStructureWithWaveLoadsFile),// Open Beam path Prev version
            GetWaveTimingsFileWithNewSuffix(structureFilePath, femFileNumber)// Fatigue path
        };

        /// <summary>
        /// Path.GetFileName drops the directory, so the result is a bare file name that the caller
        /// must resolve against a folder.
        /// </summary>
        private static string GetWaveLoadsFileWithNewSuffix(string structureFilePath, int femFileNumber, string newSuffix = "")
            => GetSesamFileName(GetStructureFilePrefix(Path.GetFileName(structureFilePath)) + newSuffix, FileSymbol.WaveLoads, femFileNumber, FileExtension.Main);

        private static string GetWaveTimingsFileWithNewSuffix(string structureFilePath, int femFileNumber, string newSuffix = "")
            => GetSesamFileName(GetStructureFilePrefix(Path.GetFileName(structureFilePath)) + newSuffix, FileSymbol.WaveTimings, femFileNumber, FileExtension.Main);

        /// <summary>
        /// Names without the BarToolPreprocessing marker give an empty string. Otherwise the prefix
        /// and number are parsed with the structural-model postfix and reused for the interface
        /// file.
        /// </summary>
        public static string GetResultsInterfaceFile(string structureFile)
        {
            if (string.IsNullOrEmpty(structureFile) || !structureFile.Contains($"_{FileSymbol.BarToolPreprocessing}")) 
                return string.Empty;

            var (filePrefix, superelementNr) = GetStructureFilePrefixAndNumber(structureFile);
            return GetSesamFileName(filePrefix, FileSymbol.ResultsInterface, superelementNr, FileExtension.InterfaceFile);
        }

        /// <summary>
        /// A null name defaults to superelement 1. An empty name, or one whose part after the
        /// postfix is not all digits, throws.
        /// </summary>
        public static int GetSuperelementNumberFromStructureFileName(string structureModelFileName)
        {
            if (structureModelFileName != null)
            {
                int superelementNumber = GetStructureFilePrefixAndNumber(structureModelFileName).superelementNumber;
                if (superelementNumber != -1)
                    return superelementNumber;
            }
            else return 1;

            throw new ApplicationException("Cannot extract the superelement number from filename: " + structureModelFileName);
        }

        public static (string filePrefix, int superelementNumber) GetStructureFilePrefixAndNumber(string structureModelFilename) =>
            FilePrefixAndSuperelementNumber(structureModelFilename, $"_{FileSymbol.StructuralModel}", ".FEM");

        public static (string filePrefix, int superelementNumber) GetSesamFilePrefixAndNumber(string completeFileName, FileSymbol fileSymbol, string extension = ".FEM") =>
          FilePrefixAndSuperelementNumber(completeFileName, $"_{fileSymbol}", extension);

        public static string GetStructureFilePrefix(string completeFileName) =>
            FilePrefixAndSuperelementNumber(completeFileName, $"_{FileSymbol.StructuralModel}", ".FEM").prefix;

        public static string GetSestraFilePrefix(string completeFileName) =>
            FilePrefixAndSuperelementNumber(completeFileName, $"_{FileSymbol.StructureLoadsL}", ".FEM").prefix;
        public static string GetFrameworkFilePrefix(string completeFileName) =>
            FilePrefixAndSuperelementNumber(completeFileName, $"_{FileSymbol.ParametersFile}", ".SIN").prefix;
        public static string GetFrameworkOutputFilePrefix(string completeFileName) =>
            FilePrefixAndSuperelementNumber(completeFileName, $"_{FileSymbol.Logfile}", ".SIN").prefix;

        /// <summary>
        /// Splits a name such as "abc_P12.fem" with postfix "_P" and extension ".FEM" into ("abc_",
        /// 12). Any failure returns (string.Empty, -1).
        /// </summary>
        private static (string prefix, int superelementNumber) FilePrefixAndSuperelementNumber(string filename, string postFix, string extension)
        {
            // A local function; the anchors make it reject an empty string and any value with
            // non-digits.
            static bool IsNumber(string number)
            {
                Regex isNumber = new Regex(@"^[0-9]+$");
                return isNumber.Match(number).Success;
            }
            if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(postFix) || string.IsNullOrEmpty(extension))
                return (string.Empty, -1);

            // The dot is removed here because the pattern below writes its own escaped dot before
            // the extension.
            extension = extension.Replace(".", "");
            // The greedy .* takes the last occurrence of the postfix that is followed by the
            // extension. The capture inside the lookahead holds the text between them. (?i) makes
            // only the extension case-insensitive.
            Regex regex = new Regex($@".*(?={postFix}(.+?)\.(?i){extension})");
            Match match = regex.Match(filename);
            // When nothing matches, group 1 is empty, so the digit check fails and the method
            // falls through to the failure result.
            if (match.Groups.Count > 1 && IsNumber(match.Groups[1].Value))
                return (match.Groups[0].Value + "_", int.Parse(match.Groups[1].Value));
            // The goal is to have the filename prefix, but in a format where there is only one structure to analyze then the filename is XX_S1.FEM 
            // and has no prefix. Therefore, the new name will have an underscore added to account for S1 format with no prefix.
            // e.g with XX_S1.FEM, post fix "_S1" extracts "XX" and adds "_" to XX for an output of "XX_"
            // e.g with XXX_S2.FEM and post fix of "_S2", the prefix would be "XXX_"
            return (string.Empty, -1);
        }
    }
}
