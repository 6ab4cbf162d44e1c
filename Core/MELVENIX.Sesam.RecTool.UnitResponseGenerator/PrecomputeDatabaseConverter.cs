/*
 * Converts one SIN file, or every file in one directory that matches a wildcard, into .bin files
 * in an output folder using MemoryMappedFileConverter. The input is first resolved to a list of
 * files. A missing single file or a missing directory throws, while an empty match only logs a
 * warning. Files are converted one at a time, and each keeps its base name.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;

using MELVENIX.Sesam.RecTool.MMF.Converter;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    /// <summary>
    /// Converts SIN files to binary files
    /// </summary>
    [Export(typeof(IPrecomputeDatabaseConverter))]
    public class PrecomputeDatabaseConverter : IPrecomputeDatabaseConverter
    {
        /// <summary>
        /// Starts as NullLogger so that Convert can log even when no logger is imported.
        /// </summary>
        private ILogger? logger = NullLogger.Instance;

        [ImportingConstructor]
        public PrecomputeDatabaseConverter(CommandBuilder commandBuilder)
        {
        }


        [Import(AllowDefault = true)]
        public ILogger? Logger
        {
            get => logger;
            set
            {
                // A null import falls back to NullLogger.
                logger = value ?? NullLogger.Instance;
            }
        }

        public async Task Convert(string inputFileOrWildcard, string outputFolder, string fileFormat)
        {
            // If input contains wildcard characters, expand it
            var inputFiles = new string[0];
            // Only '*' and '?' mark a wildcard; any other input is treated as a literal file path.
            if (!inputFileOrWildcard.Contains('*') && !inputFileOrWildcard.Contains('?'))
            {
                // No wildcard - check if it's a valid file
                if (!File.Exists(inputFileOrWildcard))
                {
                    throw new FileNotFoundException($"Input file not found: {inputFileOrWildcard}");
                }
                inputFiles = [inputFileOrWildcard];
            }
            else
            {
                // Extract directory and pattern
                var directory = Path.GetDirectoryName(inputFileOrWildcard);
                var pattern = Path.GetFileName(inputFileOrWildcard);
                // A bare pattern such as "*.sin" has an empty directory part, so it is searched in
                // the current directory.
                if (directory?.Length == 0)
                {
                    directory = Directory.GetCurrentDirectory();
                }

                if (directory == null)
                {
                    throw new ArgumentException($"Could not determine directory from: {inputFileOrWildcard}");
                }

                if (!Directory.Exists(directory))
                {
                    throw new DirectoryNotFoundException($"Directory not found: {directory}");
                }

                // Searches only the top level of the directory.
                inputFiles = Directory.GetFiles(directory, pattern);
            }

            if (inputFiles.Length == 0)
            {
                logger?.LogWarning("No files matched the input: {Input}", inputFileOrWildcard);
                // Returns before the output folder is created, so no empty folder is left behind.
                return;
            }

            // Ensure output folder exists
            Directory.CreateDirectory(outputFolder);

            // Convert each .sin file to .bin
            var converter = new MemoryMappedFileConverter(logger);
            foreach (var sinFile in inputFiles)
            {
                var binFileName = Path.GetFileName(sinFile);
                // For example, "data/run1.sin" becomes "run1.bin" inside outputFolder.
                binFileName = Path.ChangeExtension(binFileName, ".bin");
                var outputPath = Path.Combine(outputFolder, binFileName);

                converter.ConvertSinToBinary(sinFile, outputPath);

            }
        }
    }
}
