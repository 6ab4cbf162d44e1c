/*
 * Utility functions for reading fixed-width card lines, unpacking input files and formatting
 * output. Number fields are 10 characters wide and parsed with the invariant culture, and a failed
 * parse logs an error and gives 0. DiscretizationReader relies on GetNumberFromString,
 * GetLastNumberOfString and the option tests to interpret its card lines.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.Math;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.NewDataMerger
{
    public static class Helpers
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        public static string GetNewOutputFilename(string prefix)
        {
            // Inserts "new_" after every "_withWave_" in the prefix before forming the FEM file
            // name.
            return MELVENIX.Sesam.Wind.Helpers.File.FileNames.ToFemFileName(prefix.Replace("_withWave_", "_withWave_new_"));
        }

        public static double GetNumberFromString(string line, int index, int length)
        {
            double result = 0;
            // A line too short for the whole field gives 0 without logging, so a missing trailing
            // field reads as 0.
            if (line.Length < index + length)
            {
                return result;
            }

            // A failed parse logs an error but still returns 0, because IsNumber sets the out
            // value to default.
            if (!IsNumber(line.Substring(index, length), out result))
            {
                Log.Error($"GetNumberFromString {line.Substring(index, length)} is not a double.");
            }

            return result;
        }


        public static bool IsNumber(string text, out double value)
        {
            bool isNumber = double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out var valueParsed);
            value = isNumber ? valueParsed : default;
            return isNumber;
        }

        public static double GetLastNumberOfString(string s)
        {
            double result = 0;
            // Checks the fields starting at 10, 20, and so on up to 70, and keeps the rightmost
            // positive one. Example: fields 3, 0 and 12 give 12, and a line with only zero or
            // negative fields gives 0.
            for (int i = 10; i <= 70; i += 10)
            {
                double tempValue = GetNumberFromString(s, i, 10);
                if (tempValue > 0)
                {
                    result = tempValue;
                }
            }

            return result;
        }

        public static string UnzipIfTheFileIsZippedAndCopyItToTheWorkingFolder(string workingDirectoryPath,
            string zipFilePath, string outputFileName, ref string originalName)
        {
            originalName = zipFilePath;
            // Only the first archive entry is extracted, into the working directory under
            // outputFileName, replacing any file already there. originalName then becomes the
            // entry's name, and the returned path points to the extracted file. Any other
            // extension returns the input path unchanged.
            if (System.IO.Path.GetExtension(zipFilePath)?.ToLowerInvariant() == ".zip")
            {
                try
                {
                    using FileStream fs = new FileStream(zipFilePath.GetLongPathIfNeeded(), FileMode.Open, FileAccess.Read);
                    using ZipArchive archive = new ZipArchive(fs);
                    var zippedFile = archive.Entries.FirstOrDefault();
                    if (zippedFile == null) throw new WindDataException("The zip-file is empty");

                    originalName = zippedFile.Name;

                    var fileName = System.IO.Path.Combine(workingDirectoryPath, outputFileName);
                    MELVENIX.Sesam.Wind.Helpers.File.FileUtils.DeleteFileIfExists(fileName);

                    zippedFile.ExtractToFile(fileName);
                    zipFilePath = fileName;
                }
                catch (Exception ex)
                {
                    // Logged with the original path and rethrown unchanged, including the
                    // empty-archive error.
                    Log.Error($"While unzipping the {zipFilePath}: ", ex);
                    throw;
                }
            }

            return zipFilePath;
        }

        public static bool IsOpt1(string line)
        {
            // The option is the 10-character field starting at column 20.
            return GetNumberFromString(line, 20, 10).ToInt() == 1;
        }

        public static bool IsOpt2(string line)
        {
            return GetNumberFromString(line, 20, 10).ToInt() == 2;
        }

        public static string DoubleToString(double d, double precision = 1e-13)
        {
            string result;

            // Values within precision of 0 or 1 are written as fixed text, so tiny rounding noise
            // does not show. Other values get eight decimals and a two-digit exponent, padded to
            // 15 characters: 2.5 becomes " 2.50000000E+00" and -2.5 becomes "-2.50000000E+00".
            if (Basics.IsZero(d, precision))
            {
                result = " 0.00000000E+00";
            }
            else if (Basics.NearlyEqual(d, 1, precision))
            {
                result = " 1.00000000E+00";
            }
            else
            {
                result = string.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", d).PadLeft(15);
            }

            return result;
        }

        public static string GetErrorMessage(int noOfColumns, int expectedNoOfColumns, string fileName, bool hasNodeNumberOrZLevelInFile, int lineNumber, bool hasZLevelInFile = false)
        {
            string manyOrFew = noOfColumns > expectedNoOfColumns ? "Too many" : "Too few";
            // The hint about missing node IDs or Z-levels is added only when the file is expected
            // to contain them.
            string another = hasNodeNumberOrZLevelInFile ? 
                hasZLevelInFile ?
                " Perhaps the file does not include node IDs or Z-levels?" :
                " Perhaps the file does not include node IDs?" :
                String.Empty;

            return $"{manyOrFew} columns file: '{Path.GetFileName(fileName)}' line number: {lineNumber}. Expected {expectedNoOfColumns}, but was {noOfColumns}.{another}";
        }
    }
}
