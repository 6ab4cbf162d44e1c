using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.String;
using MELVENIX.Sesam.Wind.Helpers.Resource;
using MELVENIX.Sesam.Wind.Logger;
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.InputCreator
{
    /// <summary>
    /// Instances hold only a project directory and an input file name; all parsing and rewriting
    /// helpers are static and take a file path.
    /// </summary>
    public class WajacInputFile
    {
        /// <summary>
        /// Most catch blocks log here before they rethrow or wrap the exception.
        /// </summary>
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        /// <summary>
        /// Static, so it serialises template extraction across all instances and threads of the
        /// process; only CopyTemplateWajacInpToFolder takes it.
        /// </summary>
        private static readonly object ThisLock = new();
        /// <summary>
        /// Stays null until a non-null value is assigned through the setter.
        /// </summary>
        private string propertyProjectDirectory;
        public string ProjectDirectory
        {
            get => propertyProjectDirectory;
            // A null value leaves the current value unchanged. An existing directory is stored as
            // its full path with one trailing separator, and any other value becomes an empty
            // string. Example: "C:\proj\" has its trailing backslash trimmed, becomes "C:\proj"
            // and is stored as "C:\proj\".
            set
            {
                if (value == null) return;
                if (Directory.Exists(value))
                {
                    propertyProjectDirectory = System.IO.Path.GetFullPath(value.TrimEnd(' ', '\\')) + System.IO.Path.DirectorySeparatorChar;
                }
                else
                {
                    propertyProjectDirectory = String.Empty;
                }
            }
        }
        /// <summary>
        /// Relative name joined to ProjectDirectory each time InputFilePath is read.
        /// </summary>
        private string InputFileName { get; set; }  // Example value "WAJAC_1.INP"
        /// <summary>
        /// Computed on every access, so a later change to ProjectDirectory also changes where
        /// CreateInputFile writes.
        /// </summary>
        public string InputFilePath => FileUtils.GetValidatedPathUnderRoot(ProjectDirectory, InputFileName);

        /// <summary>
        /// The directory goes through the ProjectDirectory setter, so a folder that does not exist
        /// gives an empty ProjectDirectory instead of an exception here.
        /// </summary>
        public WajacInputFile(string projectDir, string inputFileName)
        {
            ProjectDirectory = projectDir;
            InputFileName = inputFileName;
        }

        /// <summary>
        /// Writes the filled input file and returns true, or logs and rethrows; it never returns
        /// false. combination and modelFilePrefix must be non-null, and each of the six spectrum
        /// arrays needs at least one element because index 0 is read unconditionally (a missing
        /// index 1 becomes 0). The steps run in a fixed order: the template must exist before it is
        /// copied, the copy is read before it is deleted, and OPT15 and LAOCON are derived from the
        /// raw template text before any token is replaced.
        /// </summary>
        public bool CreateInputFile(string templateFile, string modelFilePrefix, string waveLoadsOutputFilePrefix,
            SesamWindExtensionSetUpWaveWindCombination combination, int loadCaseNumber, double simulationLength,
            double smallestWavePeriod, double seasimTimeStep, double depthFromMudlineToStillWaterLevel,
            double heightOfStructureBelowMudLine, double[] spectrHs, double[] spectrHs2, double[] spectrTz,
            double[] spectrTz2, double spectrSigmaA, double spectrSigmaB, double[] spectrGamma,
            double[] spectrGamma2, bool createSeparateBuoyancyFile,
            BuoyancyAndMarineGrowthType? buoyancyAndMarineGrowth = null,
            bool withOutLoadCommands = false, bool createWaveHeightSerFile = false,
            bool copyTemplateWajacInpToFolder = true, double gravity = -9.80665)
        {
            try
            {
                if (combination == null)
                    throw new ArgumentNullException(nameof(combination));

                // Checked before any file is touched, so an over-long prefix leaves the project
                // folder as it was.
                const int maxPrefixLength = 31;
                if (modelFilePrefix.Length > maxPrefixLength)
                    throw new ApplicationException($"The prefix '{modelFilePrefix}' is too long (actual length: {modelFilePrefix.Length}, maximum allowed length: {maxPrefixLength}).");

                // Extraction happens only when the template is missing, and it always writes the
                // default Wajac resource under the template's own file name.
                if (copyTemplateWajacInpToFolder && !System.IO.File.Exists(templateFile))
                {
                    CopyTemplateWajacInpToFolder(System.IO.Path.GetDirectoryName(templateFile), System.IO.Path.GetFileName(templateFile));
                }

                // Checked again because extraction is skipped when copyTemplateWajacInpToFolder is
                // false.
                if (!System.IO.File.Exists(templateFile))
                    throw new FileNotFoundException("File not found: " + templateFile);

                // The template is worked on through a unique temporary name in the project
                // directory, which is deleted again once its content has been read.
                string tempFile = FileUtils.GetValidatedPathUnderRoot(ProjectDirectory, "WAJAC_TEMP_" + Guid.NewGuid().ToString("N") + ".INP");
                // All reading below uses this copy; the template file itself is only read by the
                // copy.
                FileUtils.CopyFileAndSetNormalAttributes(templateFile, tempFile);

                // With withOutLoadCommands the calm-sea commands come back commented out;
                // otherwise the text is read as it is and checked. If reading fails, Content
                // deletes the temporary copy itself before rethrowing.
                string content = Content(combination, spectrHs, spectrTz, spectrGamma, withOutLoadCommands, tempFile);

                // Skipped in the calm-sea case, where the listed wave commands have been commented
                // out.
                if (!withOutLoadCommands) WajacInputFileChecks.CheckIrregularWaveContent(content, spectrHs, combination.WaveHeightEnabled, spectrTz, combination.WavePeriodEnabled, spectrGamma, combination.PeakShapeEnabled, combination.WaveSpectrum);
                // The copy is no longer needed once its text is held in memory.
                FileUtils.DeleteFileIfExists(tempFile);
                // Evaluated on the unfilled template text, before any token below is replaced.
                bool opt15InUse = WajacInputFileChecks.Opt15IsInUse(content, createSeparateBuoyancyFile, buoyancyAndMarineGrowth);
                // For a regular-wave template this may insert KPRT lines into content through the
                // ref parameter, so it runs before the token replacement.
                int laocon = Laocon(createWaveHeightSerFile, ref content);

                // Each token is as wide as its field, and each value is padded to that width, so
                // columns stay fixed. The title is padded to 71 and cut to 70 characters: prefix
                // "DLC1" gives "Sesam Wind Manager :DLC1" plus 46 spaces. SIMLEN and TIM add one
                // time step to the simulation length, and NSTEP divides that sum by the step: 600
                // s with a 0.1 s step gives 600.1 and 6001 steps. Gravity is written as a
                // magnitude, so the default -9.80665 becomes 9.80665.
                content = content.Replace("#...............................................................TITLE#", ("Sesam Wind Manager :" + waveLoadsOutputFilePrefix).PadRight(71).Remove(70))
                    .Replace("#................................PREFIX#", modelFilePrefix.PadRight(40))
                    .Replace("#..........................OUTPUTPREFIX#", waveLoadsOutputFilePrefix.PadRight(40))
                    .Replace("#....LOADNUMBER#", loadCaseNumber.IntToPaddedString(16))
                    .Replace("#.MUDLINE#", heightOfStructureBelowMudLine.DoubleToPaddedString(10))
                    .Replace("#..SIMLEN#", (simulationLength + seasimTimeStep).DoubleToPaddedString(10))
                    .Replace("#....TCUT#", smallestWavePeriod.DoubleToPaddedString(10))
                    .Replace("#TIMESTEP#", seasimTimeStep.DoubleToPaddedString(10))
                    .Replace("#.....TIM#", (simulationLength + seasimTimeStep).DoubleToPaddedString(10))
                    .Replace("#....DELT#", seasimTimeStep.DoubleToPaddedString(10))
                    .Replace("#....BETA#", combination.MainWaveDirection.DoubleToPaddedString(10))
                    .Replace("#...BETA2#", combination.MainWaveDirection2.DoubleToPaddedString(10))
                    .Replace("#..LAOCON#", ((double) laocon).DoubleToPaddedString(10))
                    .Replace("#...DEPTH#", depthFromMudlineToStillWaterLevel.DoubleToPaddedString(10))
                    .Replace("#...NSTEP#", ((simulationLength + seasimTimeStep) / seasimTimeStep).DoubleToPaddedString(10))
                    .Replace("#BET#", combination.MainWaveDirection.DoubleToPaddedStringWithOneDecimalDigit(5))
                    .Replace("#WAVCTime#", GetValueOrBlankIfDisabled(combination.ConstrainedWaveTimeEnabled == "true", combination.WavePeakTime))
                    .Replace("#CTN#", combination.CurrentId.IntToPaddedString(5))
                    .Replace("#...MOMTZ#", heightOfStructureBelowMudLine.DoubleToPaddedString(10))
                    .Replace("#.Gravity#", Math.Abs(gravity).DoubleToPaddedString(10));

                // The first height fills four tokens; when WaveHeightEnabled is false all four
                // become ten spaces.
                string sHs = GetValueOrBlankIfDisabled(combination.WaveHeightEnabled, spectrHs[0]);
                // The constrained-wave flags are strings compared with the exact text "true", so
                // "True" or any other text writes ten spaces; the same rule applies to WAVCTime
                // above and to WAVCT below.
                content = content.Replace("#...WAVCH#", GetValueOrBlankIfDisabled(combination.ConstrainedWaveHeightEnabled == "true", combination.WavePeakHeight))
                    .Replace("#......HS#", sHs)
                    .Replace("#.WAVHGHT#", sHs)
                    .Replace("#.....HS1#", sHs);

                // Second-peak values use index 1 when the array has it and 0 otherwise, and are
                // then blanked when the first spectrum is enabled with type 5 or 6. Example:
                // spectrHs {3.5} gives HS2 from 0, while {3.5, 1.2} gives 1.2.
                double hs2 = spectrHs.Length > 1 ? spectrHs[1] : 0;
                string sHs2 = GetValueOrBlankIfDisabled(combination.WaveHeightEnabled, hs2);
                BlankIfSpectrum5Or6(combination, ref sHs2);
                content = content.Replace("#.....HS2#", sHs2);

                // The second set of arrays feeds the second direction's tokens and is gated by the
                // *2Enabled flags and the second spectrum's settings.
                string sHs3 = GetValueOrBlankIfDisabled(combination.WaveHeight2Enabled, spectrHs2[0]);
                content = content.Replace("#WAVHGHT2#", sHs3)
                    .Replace("#.....HS3#", sHs3);

                double hs4 = spectrHs2.Length > 1 ? spectrHs2[1] : 0;
                string sHs4 = GetValueOrBlankIfDisabled(combination.WaveHeight2Enabled, hs4);
                BlankIfSpectrum5Or6_2(combination, ref sHs4);
                content = content.Replace("#.....HS4#", sHs4);

                // Periods follow the same pattern as heights: index 0 fills the first-peak tokens,
                // and index 1 or 0 fills TP2 under the spectrum 5 or 6 rule.
                string sTz = GetValueOrBlankIfDisabled(combination.WavePeriodEnabled, spectrTz[0]);
                content = content.Replace("#...WAVCT#", GetValueOrBlankIfDisabled(combination.ConstrainedWavePeriodEnabled == "true", combination.WavePeakPeriod))
                    .Replace("#..WAVPRD#", sTz)
                    .Replace("#......TZ#", sTz)
                    .Replace("#.....TP1#", sTz);

                double tz2 = spectrTz.Length > 1 ? spectrTz[1] : 0;
                string sTz2 = GetValueOrBlankIfDisabled(combination.WavePeriodEnabled, tz2);
                BlankIfSpectrum5Or6(combination, ref sTz2);
                content = content.Replace("#.....TP2#", sTz2);

                string sTz3 = GetValueOrBlankIfDisabled(combination.WavePeriod2Enabled, spectrTz2[0]);
                content = content.Replace("#.WAVPRD2#", sTz3)
                    .Replace("#.....TP3#", sTz3);

                double tz4 = spectrTz2.Length > 1 ? spectrTz2[1] : 0;
                string sTz4 = GetValueOrBlankIfDisabled(combination.WavePeriod2Enabled, tz4);
                BlankIfSpectrum5Or6_2(combination, ref sTz4);
                content = content.Replace("#.....TP4#", sTz4);

                // Unlike the heights and periods, both gamma values are blanked for spectrum 5 or
                // 6, including the first one.
                string sGamma = GetValueOrBlankIfDisabled(combination.PeakShapeEnabled, spectrGamma[0]);
                double gamma2 = spectrGamma.Length > 1 ? spectrGamma[1] : 0;
                string sGamma2 = GetValueOrBlankIfDisabled(combination.PeakShapeEnabled, gamma2);
                BlankIfSpectrum5Or6(combination, ref sGamma);
                BlankIfSpectrum5Or6(combination, ref sGamma2);
                content = content.Replace("#...GAMMA#", sGamma)
                    .Replace("#.....SH1#", sGamma);
                content = content.Replace("#.....SH2#", sGamma2);

                string sGamma3 = GetValueOrBlankIfDisabled(combination.PeakShape2Enabled, spectrGamma2[0]);
                double gamma4 = spectrGamma2.Length > 1 ? spectrGamma2[1] : 0;
                string sGamma4 = GetValueOrBlankIfDisabled(combination.PeakShape2Enabled, gamma4);
                BlankIfSpectrum5Or6_2(combination, ref sGamma3);
                BlankIfSpectrum5Or6_2(combination, ref sGamma4);
                content = content.Replace("#..GAMMA2#", sGamma3)
                    .Replace("#.....SH3#", sGamma3);
                content = content.Replace("#.....SH4#", sGamma4);

                // The sigma values have no enabled flag of their own; they are blanked only when
                // the first spectrum is enabled with type 1, 5 or 6.
                string sSigmaA = spectrSigmaA.DoubleToPaddedString(10);
                string sSigmaB = spectrSigmaB.DoubleToPaddedString(10);
                BlankIfSpectrum1(combination, ref sSigmaA);
                BlankIfSpectrum1(combination, ref sSigmaB);
                BlankIfSpectrum5Or6(combination, ref sSigmaA);
                BlankIfSpectrum5Or6(combination, ref sSigmaB);
                content = content.Replace("#..SIGMAA#", sSigmaA);
                content = content.Replace("#..SIGMAB#", sSigmaB);

                // The second direction gets the same spectrSigmaA and spectrSigmaB values, blanked
                // according to the second spectrum's type instead.
                string sSigmaA2 = spectrSigmaA.DoubleToPaddedString(10);
                string sSigmaB2 = spectrSigmaB.DoubleToPaddedString(10);
                BlankIfSpectrum1_2(combination, ref sSigmaA2);
                BlankIfSpectrum1_2(combination, ref sSigmaB2);
                BlankIfSpectrum5Or6_2(combination, ref sSigmaA2);
                BlankIfSpectrum5Or6_2(combination, ref sSigmaB2);
                content = content.Replace("#.SIGMAA2#", sSigmaA2);
                content = content.Replace("#.SIGMAB2#", sSigmaB2);

                // Seeds, the current id and the spectrum types use the same ten-character fields
                // as the wave values.
                content = content.Replace("#....SEED#", GetValueOrBlankIfDisabled(combination.SeedEnabled, combination.WaveSeed));
                content = content.Replace("#...SEED2#", GetValueOrBlankIfDisabled(combination.Seed2Enabled, combination.WaveSeed2));
                // CurrentIdEnabled is compared with the string "true". The five-character CTN
                // token at the top is filled whatever this flag says.
                content = content.Replace("#....CTNO#", combination.CurrentIdEnabled == "true" ? combination.CurrentId.IntToPaddedString(10) : "          ");
                content = content.Replace("#..ISPECT#", GetValueOrBlankIfDisabled(combination.SpectrumEnabled, combination.WaveSpectrum));
                content = content.Replace("#.ISPECT2#", GetValueOrBlankIfDisabled(combination.Spectrum2Enabled, combination.WaveSpectrum2));

                // Written with one decimal: 2.0 when the check reports OPT15 in use, 0.0
                // otherwise.
                double opt15 = opt15InUse ? 2.0 : 0.0;
                content = content.Replace("#...OPT15#", opt15.DoubleToPaddedStringWithOneDecimalDigit(10));

                // Replaces any existing file at InputFilePath with the filled text.
                File.WriteAllText(InputFilePath, content);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("CreateInputFile Exception: ", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the template text that CreateInputFile fills in. Any failure deletes the
        /// temporary file before rethrowing, because the caller deletes it only after this method
        /// returns.
        /// </summary>
        private static string Content(SesamWindExtensionSetUpWaveWindCombination combination, double[] spectrHs,
            double[] spectrTz, double[] spectrGamma, bool withOutLoadCommands, string tempFile)
        {
            string content;
            try
            {
                if (withOutLoadCommands)
                {
                    content = CommentOutCommandsNotNeededForCalmSea(tempFile);
                }
                else
                {
                    content = File.ReadAllText(tempFile);
                    WajacInputFileChecks.CheckIrregularWaveContent(content, spectrHs, combination.WaveHeightEnabled, spectrTz, combination.WavePeriodEnabled, spectrGamma, combination.PeakShapeEnabled, combination.WaveSpectrum);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Content Exception: ", ex);
                FileUtils.DeleteFileIfExists(tempFile);
                throw;
            }
            return content;
        }

        /// <summary>
        /// Returns 0 and leaves content untouched unless createWaveHeightSerFile is set. In that
        /// case it returns 3, and for a regular-wave text it also inserts a KPRT line after every
        /// LOAD line. The result is written into the LAOCON token.
        /// </summary>
        private static int Laocon(bool createWaveHeightSerFile, ref string content)
        {
            int laocon = 0;
            if (!createWaveHeightSerFile) return laocon;
            laocon = 3;
            if (IsRegularWaveWajacInp(content))
            {
                content = AddKprtCommand(content);
            }
            return laocon;
        }

        /// <summary>
        /// Reads the file line by line and puts "C   " in front of the keyword on any line that
        /// starts with one of the listed keywords, joining the lines with Environment.NewLine. The
        /// trailing spaces in the keywords keep "SEA   " from matching "SEASIM" or "SEAOPT".
        /// Example: "SEAOPT  ..." becomes "C   SEAOPT  ...".
        /// </summary>
        internal static string CommentOutCommandsNotNeededForCalmSea(string file)
        {
            string result = string.Empty;
            try
            {
                // Copy wajac.inp file content with some WAJAC commands commented out (used for calm sea).
                List<string> listOfCommandsToBeCommentedOut = new()
                {
                    "SEASIM ",
                    "LOASIM ",
                    "SPECTR ",
                    "SEAOPT ",
                    "BISEA ",
                    "SEA   ",
                    "WAVC  ",
                    "IMPT  "
                };

                // The whole file is loaded before processing, so the file is not kept open while
                // the result is built.
                List<string> content = File.ReadAllLines(file).ToList();
                foreach (string line in content)
                {
                    string line2 = line;
                    // Only lines that start with a keyword qualify, but Replace then works on the
                    // whole original line, not only on its start.
                    foreach (var commandToBeCommentedOut in listOfCommandsToBeCommentedOut.Where(commandToBeCommentedOut => line.StartsWith(commandToBeCommentedOut)))
                    {
                        line2 = line.Replace(commandToBeCommentedOut, "C   " + commandToBeCommentedOut);
                    }
                    // The separator is placed in front of each line after the first, so no newline
                    // is added after the final line.
                    result += (string.IsNullOrEmpty(result) ? "" : Environment.NewLine) + line2;
                }
            }
            catch (Exception ex)
            {
                Log.Error("CommentOutCommandsNotNeededForCalmSea Exception: ", ex);
                throw;
            }
            return result;
        }

        /// <summary>
        /// A disabled field becomes ten spaces, the same width as an enabled value, so the columns
        /// stay aligned.
        /// </summary>
        private static string GetValueOrBlankIfDisabled(bool enabled, double value) => enabled ? value.DoubleToPaddedString(10) : "          ";

        /// <summary>
        /// Blanks the value only when the first spectrum is enabled and its type is 5 or 6; a
        /// disabled spectrum leaves the value unchanged.
        /// </summary>
        private static void BlankIfSpectrum5Or6(SesamWindExtensionSetUpWaveWindCombination combination, ref string value)
        {
            var nonLinearIrregularWave =
                (combination.SpectrumEnabled ? combination.WaveSpectrum == 5 || combination.WaveSpectrum == 6 : false);
            if (nonLinearIrregularWave) value = "          ";
        }

        /// <summary>
        /// Same rule, using the second spectrum's flag and type.
        /// </summary>
        private static void BlankIfSpectrum5Or6_2(SesamWindExtensionSetUpWaveWindCombination combination, ref string value)
        {
            var nonLinearIrregularWave =
                (combination.Spectrum2Enabled ? combination.WaveSpectrum2 == 5 || combination.WaveSpectrum2 == 6 : false);
            if (nonLinearIrregularWave) value = "          ";
        }

        /// <summary>
        /// Blanks the value when the first spectrum is enabled with type 1; it is used only for the
        /// sigma fields.
        /// </summary>
        private static void BlankIfSpectrum1(SesamWindExtensionSetUpWaveWindCombination combination, ref string value)
        {
            var constrainedWave = (combination.SpectrumEnabled ? combination.WaveSpectrum == 1 : false);
            if (constrainedWave) value = "          ";
        }

        /// <summary>
        /// Same rule, using the second spectrum's flag and type.
        /// </summary>
        private static void BlankIfSpectrum1_2(SesamWindExtensionSetUpWaveWindCombination combination, ref string value)
        {
            var constrainedWave = (combination.Spectrum2Enabled ? combination.WaveSpectrum2 == 1 : false);
            if (constrainedWave) value = "          ";
        }

        /// <summary>
        /// Does nothing when the combination argument is null. Arrays that arrive null are filled
        /// by converting the combination's string fields, and non-null arrays pass through
        /// unchanged. When a spectrum is enabled with type 1, its peak-shape array is replaced by
        /// the conversion of an empty string and both of its sigmas are set to 0, even if values
        /// were passed in; the ??= below then keeps that result. Both peak-shape defaults are
        /// converted from Gamma2.
        /// </summary>
        public static void IfWaveInputParametersAreNullThenReturnDefaultOnes(SesamWindExtensionSetUpWaveWindCombination lc, ref double[] heights,
            ref double[] periods, ref double[] peakShapes, ref double[] heights2, ref double[] periods2,
            ref double[] peakShapes2, ref double sigmaA, ref double sigmaB, ref double sigmaA2, ref double sigmaB2)
        {
            if (lc == null) return;
            heights ??= StringToDouble.Convert(lc.WaveHeight, 1, 0d);
            heights2 ??= StringToDouble.Convert(lc.WaveHeight2, 1, 0d);
            periods ??= StringToDouble.Convert(lc.ZeroCrossingPeriod, 1, 0d);
            periods2 ??= StringToDouble.Convert(lc.ZeroCrossingPeriod2, 1, 0d);

            if (lc.SpectrumEnabled && lc.WaveSpectrum == 1)
            {
                peakShapes = StringToDouble.Convert("", 1, 0d);
                sigmaA = 0;
                sigmaB = 0;
            }
            if (lc.Spectrum2Enabled && lc.WaveSpectrum2 == 1)
            {
                peakShapes2 = StringToDouble.Convert("", 1, 0d);
                sigmaA2 = 0;
                sigmaB2 = 0;
            }
            peakShapes ??= StringToDouble.Convert(lc.Gamma2, 1, 0d);
            peakShapes2 ??= StringToDouble.Convert(lc.Gamma2, 1, 0d);
        }

        /// <summary>
        /// Copies the text line by line and adds a fixed KPRT line after each line starting with
        /// "LOAD", whatever follows. AppendLine uses Environment.NewLine, so the result always ends
        /// with a newline, even when the input did not.
        /// </summary>
        public static string AddKprtCommand(string content)
        {
            StringBuilder result = new ();
            try
            {
                using StringReader reader = new (content);
                while (true)
                {
                    string line = reader.ReadLine();
                    if (line == null) break; // End of input
                    result.AppendLine(line);
                    if (line.StartsWith("LOAD"))
                    {
                        result.AppendLine("KPRT              0.        0.        0.       ");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("AddKprtCommand Exception: ", ex);
                throw;
            }
            return result.ToString();
        }

        /// <summary>
        /// A text counts as regular wave when "SEA   " (with three spaces) and "SEAOPT" appear and
        /// neither "LOASIM" nor "SEASIM" does. The match is on substrings anywhere in the text,
        /// including commented-out lines.
        /// </summary>
        public static bool IsRegularWaveWajacInp(string content) => content.Contains("SEA   ") && content.Contains("SEAOPT") && !content.Contains("LOASIM") && !content.Contains("SEASIM");

        /// <summary>
        /// Returns the fields of the first line starting with "WAVC", each trimmed: option at
        /// columns 6–9, time at 10–19, height at 20–29 and period at 30–39. When the file is
        /// missing or has no such line, all strings are null and DataFound is false.
        /// </summary>
        public static (string Cwopt, string Time, string Height, string Period, bool DataFound) ReadConstrainedWaveInp(string wajacInpFileName)
        {
            if (string.IsNullOrEmpty(wajacInpFileName) || !File.Exists(wajacInpFileName))
                return (null, null, null, null, false);

            StreamReader reader = null;
            try
            {
                // FileUtils.StreamWithRetry opens the reader; the finally block closes it on every
                // path, including the early return.
                reader = FileUtils.StreamWithRetry<StreamReader>(wajacInpFileName);

                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (line != null && line.StartsWith("WAVC"))
                    {
                        string cwoptString = ReadValue(line, 6, 4);
                        string timeString = ReadValue(line, 10, 10);
                        string heightString = ReadValue(line, 20, 10);
                        string periodString = ReadValue(line, 30, 10);
                        reader.Close();
                        return (cwoptString, timeString, heightString, periodString, true);
                    }
                }
                return (null, null, null, null, false);
            }
            catch (Exception ex)
            {
                Log.Error("ReadConstrainedWaveData Exception: ", ex);
                throw;
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// Takes the current id from the first line that starts with LOASIM (columns 40–49) or
        /// SEAOPT (columns 25–29), whichever comes first. These are the same columns that
        /// UpdateCurrentProfileWithParameter turns into tokens.
        /// </summary>
        public static bool ReadCurrentIdInp(string wajacInpFileName, out string currentId)
        {
            currentId = null;
            if (string.IsNullOrEmpty(wajacInpFileName) || !File.Exists(wajacInpFileName))
                return false;

            StreamReader reader = null;
            try
            {
                reader = FileUtils.StreamWithRetry<StreamReader>(wajacInpFileName);

                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (line != null && line.StartsWith("LOASIM"))
                    {
                        currentId = ReadValue(line, 40, 10);
                        reader.Close();
                        return true;
                    }
                    if (line != null && line.StartsWith("SEAOPT"))
                    {
                        currentId = ReadValue(line, 25, 5);
                        reader.Close();
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Error("ReadCurrentIdInp Exception: ", ex);
                throw;
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// Returns the six ten-character fields, starting at column 10, of the first SPECTR line,
        /// or of the second one when biDirectional is set. In bidirectional mode a file with only
        /// one SPECTR line reports no data.
        /// </summary>
        public static (string H, string T, string Gamma, string Sigma1, string Sigma2, string Ispect1, bool DataFound) ReadSpectrInp(string wajacInpFileName, bool biDirectional = false)
        {
            if (string.IsNullOrEmpty(wajacInpFileName) || !File.Exists(wajacInpFileName))
                return (null, null, null, null, null, null, false);

            StreamReader reader = null;
            try
            {
                reader = FileUtils.StreamWithRetry<StreamReader>(wajacInpFileName);
                bool biDirectionalFirstSpectrFound = false;

                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (line != null && line.StartsWith("SPECTR"))
                    {
                        // The first SPECTR line is skipped once, so the next SPECTR line is the
                        // one returned.
                        if (biDirectional && !biDirectionalFirstSpectrFound)
                        {
                            biDirectionalFirstSpectrFound = true;
                        }
                        else
                        {
                            string hsString = ReadValue(line, 10, 10);
                            string tzString = ReadValue(line, 20, 10);
                            string gammaString = ReadValue(line, 30, 10);
                            string sigmaA = ReadValue(line, 40, 10);
                            string sigmaB = ReadValue(line, 50, 10);
                            string ispect = ReadValue(line, 60, 10);

                            reader.Close();
                            return (hsString, tzString, gammaString, sigmaA, sigmaB, ispect, true);
                        }
                    }
                }
                return (null, null, null, null, null, null, false);
            }
            catch (Exception ex)
            {
                Log.Error("ReadSpectrInp Exception: ", ex);
                throw;
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// Reads the first SEASIM line into fixed ten-character fields; columns 40–49 are not read.
        /// The integer in the tuple is derived from the value at columns 20–29 through
        /// IspectAsNumber. When no line is found, all strings stay null, the integer is 0 and
        /// DataFound is false.
        /// </summary>
        public static (string XVelocity, string YVelocity, int ISpectAsNumber, string Hs, string Tz, string Gamma, string WDir, string BwlVelo, bool DataFound) ReadSeasimInp(string wajacInpFileName)
        {
            string xVelocity = null;
            string yVelocity = null;
            int ispectAsNumber = 0;
            string hs = null;
            string tz = null;
            string gamma = null;
            string wDir = null;
            string bwlVelo = null;
            bool dataFound = false;

            StreamReader reader = null;
            try
            {
                if (string.IsNullOrEmpty(wajacInpFileName) || !File.Exists(wajacInpFileName))
                    return (null, null, 0, null, null, null, null, null, false);

                reader = FileUtils.StreamWithRetry<StreamReader>(wajacInpFileName);

                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (line != null && line.StartsWith("SEASIM"))
                    {
                        xVelocity = ReadValue(line, 10, 10);
                        yVelocity = ReadValue(line, 20, 10);

                        ispectAsNumber = IspectAsNumber(yVelocity, ispectAsNumber);

                        hs = ReadValue(line, 30, 10);
                        tz = ReadValue(line, 50, 10);
                        gamma = ReadValue(line, 60, 10);
                        wDir = ReadValue(line, 70, 10);
                        bwlVelo = ReadValue(line, 80, 10);

                        dataFound = true;
                        break;
                    }
                }
                return (xVelocity, yVelocity, ispectAsNumber, hs, tz, gamma, wDir, bwlVelo, dataFound);
            }
            catch (Exception ex)
            {
                Log.Error("ReadSeasimInp Exception: ", ex);
                throw;
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// Rounds the first converted value half away from zero, so a converted 2.5 gives 3. A null
        /// string returns the fallback passed in, and any exception during conversion gives 0.
        /// </summary>
        private static int IspectAsNumber(string ispect, int ispectAsNumber)
        {
            if (ispect == null) return ispectAsNumber;
            try
            {
                return (int) Math.Round(StringToDouble.Convert(ispect, 1, 0d).FirstOrDefault(), MidpointRounding.AwayFromZero);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Works like ReadSeasimInp, but for the first BISEA line, with three text fields at
        /// columns 10, 20 and 30 and the integer derived from columns 20–29.
        /// </summary>
        public static (string XVelocity, string YVelocity, int Ispect, string BwLvelo, bool DataFound) ReadBiSeaInp(string wajacInpFileName)
        {
            string xVelocity = null;
            string yVelocity = null;
            int ispect1 = 0;
            string bwLvelo = null;
            bool dataFound = false;

            StreamReader reader = null;
            try
            {
                if (string.IsNullOrEmpty(wajacInpFileName) || !File.Exists(wajacInpFileName))
                    return (null, null, 0, null, false);

                reader = FileUtils.StreamWithRetry<StreamReader>(wajacInpFileName);

                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (line != null && line.StartsWith("BISEA"))
                    {
                        xVelocity = ReadValue(line, 10, 10);
                        yVelocity = ReadValue(line, 20, 10);

                        ispect1 = IspectAsNumber(yVelocity, ispect1);

                        bwLvelo = ReadValue(line, 30, 10);

                        dataFound = true;
                        break;
                    }
                }
                return (xVelocity, yVelocity, ispect1, bwLvelo, dataFound);
            }
            catch (Exception ex)
            {
                Log.Error("ReadSeasimInp Exception: ", ex);
                throw;
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// Matches "SEA " with one space, so SEASIM and SEAOPT lines are passed over. The two
        /// velocity fields are five characters wide at columns 10 and 15, and the other fields are
        /// ten wide from column 20.
        /// </summary>
        public static (string XVelocity, string YVelocity, string Hs, string Tz, string Gamma, string BwLvelo, string WveDir, string ZMazLin, bool DataFound) ReadSea(string wajacInpFileName)
        {
            if (string.IsNullOrEmpty(wajacInpFileName) || !File.Exists(wajacInpFileName))
                return (null, null, null, null, null, null, null, null, false);

            StreamReader reader = null;
            try
            {
                reader = FileUtils.StreamWithRetry<StreamReader>(wajacInpFileName);

                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (line != null && line.StartsWith("SEA "))
                    {
                        string xVelocity = ReadValue(line, 10, 5);
                        string yVelocity = ReadValue(line, 15, 5);
                        string hs = ReadValue(line, 20, 10);
                        string tz = ReadValue(line, 30, 10);
                        string gamma = ReadValue(line, 40, 10);
                        string bwLvelo = ReadValue(line, 50, 10);
                        string wveDir = ReadValue(line, 60, 10);
                        string zMazLin = ReadValue(line, 70, 10);
                        reader.Close();
                        return (xVelocity, yVelocity, hs, tz, gamma, bwLvelo, wveDir, zMazLin, true);
                    }
                }
                return (null, null, null, null, null, null, null, null, false);
            }
            catch (Exception ex)
            {
                Log.Error("ReadSea Exception: ", ex);
                throw;
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// Returns an empty string when the line ends before start, and shortens the field to the
        /// end of the line when the line is too short. Example: a 14-character line with start 10
        /// and width 10 yields characters 10–13, trimmed; a 5-character line yields "". Only spaces
        /// are trimmed, and line must be non-null.
        /// </summary>
        public static string ReadValue(string line, int start, int noOfCharacters)
        {
            if (line.Length < start + 1) return string.Empty;
            if (line.Length < start + noOfCharacters + 1) noOfCharacters = line.Length - start;
            return line.Substring(start, noOfCharacters).Trim(' ');
        }

        /// <summary>
        /// Rewrites each WAVC line so that columns 10–39 hold the three constrained-wave tokens,
        /// keeping columns 0–9 and everything from column 40 on. These are the columns
        /// ReadConstrainedWaveInp reads and CreateInputFile later fills. Output goes to a ".tmp"
        /// file that replaces the original once both streams are closed.
        /// </summary>
        private static void UpdateConstrainedWaveInpWithParameters(string wajacInpFileName)
        {
            StreamWriter writer = null;
            StreamReader reader = null;
            try
            {
                if (string.IsNullOrEmpty(wajacInpFileName) || !File.Exists(wajacInpFileName))
                    return;

                string tempFileName = wajacInpFileName + ".tmp";
                FileUtils.DeleteFileIfExists(tempFileName);

                reader = FileUtils.StreamWithRetry<StreamReader>(wajacInpFileName);
                writer = FileUtils.StreamWriterWithRetry(tempFileName, false);
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (line != null && line.StartsWith("WAVC"))
                    {
                        // Each token is ten characters, which matches the ten-column fields; a
                        // line shorter than 10 characters is kept whole and the tokens follow it
                        // directly.
                        string modifiedLine = line.Substring(0, line.Length > 9 ? 10 : line.Length) + "#WAVCTime##...WAVCH##...WAVCT#";
                        if (line.Length > 40) modifiedLine += line.Substring(40);
                        line = modifiedLine;
                    }
                    writer.WriteLine(line);
                }
                // Both streams are closed first so the original is not held open while it is
                // deleted and replaced.
                reader.Close();
                writer.Flush();
                writer.Close();

                // The original is deleted before the copy, so for a moment the path does not
                // exist; the ".tmp" file is removed after the copy succeeds.
                FileUtils.DeleteFileIfExists(wajacInpFileName);
                File.Copy(tempFileName, wajacInpFileName);
                FileUtils.DeleteFileIfExists(tempFileName);
            }
            catch (Exception ex)
            {
                Log.Error("UpdateConstrainedWaveInpWithParameters Exception: ", ex);
                throw;
            }
            finally
            {
                if (writer != null) writer.Close();
                if (reader != null) reader.Close();
            }
        }


        /// <summary>
        /// Turns the current id field into a token: columns 40–49 of LOASIM lines become
        /// "#....CTNO#" and columns 25–29 of SEAOPT lines become "#CTN#", the same columns
        /// ReadCurrentIdInp reads. LOASIM lines must be at least 50 characters long and SEAOPT
        /// lines at least 30; otherwise Substring throws, and the exception is logged and rethrown.
        /// </summary>
        private static void UpdateCurrentProfileWithParameter(string wajacInpFileName)
        {
            StreamWriter writer = null;
            StreamReader reader = null;
            try
            {
                if (string.IsNullOrEmpty(wajacInpFileName) || !File.Exists(wajacInpFileName))
                    return;

                string tempFileName = wajacInpFileName + ".tmp";
                FileUtils.DeleteFileIfExists(tempFileName);

                reader = FileUtils.StreamWithRetry<StreamReader>(wajacInpFileName);
                writer = FileUtils.StreamWriterWithRetry(tempFileName, false);
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (line != null && line.StartsWith("LOASIM"))
                    {
                        line = line.Substring(0, 40) + "#....CTNO#" + line.Substring(50);
                    }
                    if (line != null && line.StartsWith("SEAOPT"))
                    {
                        line = line.Substring(0, 25) + "#CTN#" + line.Substring(30);
                    }
                    writer.WriteLine(line);
                }
                reader.Close();
                writer.Flush();
                writer.Close();

                FileUtils.DeleteFileIfExists(wajacInpFileName);
                File.Copy(tempFileName, wajacInpFileName);
                FileUtils.DeleteFileIfExists(tempFileName);
            }
            catch (Exception ex)
            {
                Log.Error("UpdateCurrentProfileWithParameter Exception: ", ex);
                throw;
            }
            finally
            {
                if (writer != null) writer.Close();
                if (reader != null) reader.Close();
            }
        }

        /// <summary>
        /// Writes the embedded template for typeOfFile to folder/inputFileName unless that file
        /// already exists. Creating the folder, checking for the file and writing it all happen
        /// under ThisLock, so callers racing for the same file within this process write it at most
        /// once. Throws WindDataException when the resource content is null or empty, for example
        /// when typeOfFile has no template name.
        /// </summary>
        public static void CopyTemplateWajacInpToFolder(string folder, string inputFileName, WajacWaveSpecification typeOfFile = WajacWaveSpecification.Wajac)
        {
            lock (ThisLock)
            {
                StreamWriter writer = null;
                try
                {
                    FileUtils.EnsureDirectoryExists(folder);

                    string inputFilePath = FileUtils.GetValidatedPathUnderRoot(folder, inputFileName);
                    if (File.Exists(inputFilePath))
                        return;

                    Log.Error($"Cannot find {inputFilePath}. Getting {inputFileName} of type {typeOfFile} from resource.");
                    string templateFileContent = GetWajacInpTemplateFileContent(typeOfFile);
                    if (string.IsNullOrEmpty(templateFileContent))
                    {
                        Log.Error("CopyTemplateWajacInpToFolder Template file content is null");
                        throw new WindDataException("Template file content is null");
                    }

                    writer = FileUtils.StreamWriterWithRetry(inputFilePath, false);
                    writer.Write(templateFileContent);
                    writer.Flush();
                }
                catch (Exception ex)
                {
                    Log.Error("CopyTemplateWajacInpToFolder Exception: ", ex);
                    throw;
                }
                finally
                {
                    writer?.Close();
                }
            }
        }

        /// <summary>
        /// Maps typeOfFile to a file name and reads that embedded resource from this assembly under
        /// the "MELVENIX.Sesam.Wind.InputCreator.Resources.Wajac." prefix; a type without a mapping
        /// returns null. Any exception is logged and rethrown as an ArgumentException that carries
        /// the full exception text, so the original exception type is not kept.
        /// </summary>
        public static string GetWajacInpTemplateFileContent(WajacWaveSpecification typeOfFile = WajacWaveSpecification.Wajac)
        {
            try
            {
                string templateFileName = GetTemplateName(typeOfFile);
                return string.IsNullOrWhiteSpace(templateFileName)
                    ? null
                    :  ReadResource.GetStreamContent(Assembly.GetExecutingAssembly(), "MELVENIX.Sesam.Wind.InputCreator.Resources.Wajac." + templateFileName);
            }
            catch (Exception e)
            {
                Log.Error("GetWajacInpTemplateFileContent Exception: ", e);
                throw new ArgumentException(e.ToString());
            }
        }

        /// <summary>
        /// Values not listed map to an empty string, which GetWajacInpTemplateFileContent turns
        /// into null.
        /// </summary>
        private static string GetTemplateName(WajacWaveSpecification typeOfFile)
        {
            return typeOfFile switch
            {
                WajacWaveSpecification.CalmSea => "WajacCalmSea.inp",
                WajacWaveSpecification.RegularWave => "WajacRegularWave.inp",
                WajacWaveSpecification.ConstrainedWave => "WajacConstrainedWave.inp",
                WajacWaveSpecification.Wajac => "Wajac.inp",
                WajacWaveSpecification.IrregularDoublePeaked => "WajacIrregularDoublePeaked.inp",
                WajacWaveSpecification.BiDirectionalConstrainedSingle => "BiDirectionalConstrainedSingle.inp",
                WajacWaveSpecification.BiDirectionalConstrainedDouble => "BiDirectionalConstrainedDouble.inp",
                WajacWaveSpecification.BiDirectionalIrregularSingleSingle => "BiDirectionalSingleSingle.inp",
                WajacWaveSpecification.BiDirectionalIrregularSingleDouble => "BiDirectionalSingleDouble.inp",
                WajacWaveSpecification.BiDirectionalIrregularDoubleSingle => "BiDirectionalDoubleSingle.inp",
                WajacWaveSpecification.BiDirectionalIrregularDoubleDouble => "BiDirectionalDoubleDouble.inp",
                _ => string.Empty
            };
        }

        /// <summary>
        /// Reads the first WAVC line and parses it. The out strings are set whenever a line is
        /// found, even if the option then fails to parse. Returns false for a missing file, for no
        /// WAVC line or for an option that is not an integer; numeric fields that fail to parse
        /// become 0 while the method still returns true.
        /// </summary>
        public static bool ReadConstrainedWaveData(string wajacFilePath, out int cwopt, out double time, out double height, out double period, out string timeString, out string heightString, out string periodString)
        {
            cwopt = 0;
            time = 0;
            height = 0;
            period = 0;
            timeString = null;
            heightString = null;
            periodString = null;

            if (string.IsNullOrEmpty(wajacFilePath) || !File.Exists(wajacFilePath))
                return false;

            (string Cwopt, string Time, string Height, string Period, bool DataFound) =
                ReadConstrainedWaveInp(wajacFilePath);
            timeString = Time;
            heightString = Height;
            periodString = Period;

            if (!DataFound)
                return false;

            // Surrounding dots are stripped so that an option written as "1." parses as the
            // integer 1.
            Cwopt = Cwopt.Trim().Trim('.');
            if (!int.TryParse(Cwopt, out cwopt))
                return false;
            ConvertConstrainedWaveValues(ref timeString, ref heightString, ref periodString, out time, out height, out period);
            return true;
        }

        /// <summary>
        /// Trims each string and parses it with the invariant culture and NumberStyles.Any, so
        /// "12.5" reads as 12.5 on any machine locale; text that does not parse gives 0. None of
        /// the strings may be null.
        /// </summary>
        private static void ConvertConstrainedWaveValues(ref string timeString, ref string heightString, ref string periodString,
            out double time, out double height, out double period)
        {
            timeString = timeString.Trim();
            if (!double.TryParse(timeString, NumberStyles.Any, CultureInfo.InvariantCulture, out time))
                time = 0.0;

            heightString = heightString.Trim();
            if (!double.TryParse(heightString, NumberStyles.Any, CultureInfo.InvariantCulture, out height))
                height = 0.0;

            periodString = periodString.Trim();
            if (!double.TryParse(periodString, NumberStyles.Any, CultureInfo.InvariantCulture, out period))
                period = 0.0;
        }

        /// <summary>
        /// Also parses the option, which becomes 0 when it is not an integer after its dots are
        /// trimmed; this method never reports failure.
        /// </summary>
        public static void ConvertConstrainedWaveData(string cwoptString, string timeString, string heightString,
            string periodString, out int cwopt, out double time, out double height, out double period)
        {
            cwoptString = cwoptString.Trim().Trim('.');
            if (!int.TryParse(cwoptString, out cwopt))
                cwopt = 0;
            ConvertConstrainedWaveValues(ref timeString, ref heightString, ref periodString, out time, out height, out period);
        }


        /// <summary>
        /// Parses the id as a double and truncates it toward zero, so "3." gives 3 and "3.7" gives
        /// 3; text that does not parse gives 0.
        /// </summary>
        public static void ConvertCurrentProfileId(string currentIdString, out int currentId)
        {
            currentIdString = currentIdString.Trim().Trim('.');
            if (double.TryParse(currentIdString, NumberStyles.Any, CultureInfo.InvariantCulture, out double id))
                currentId = (int) id;
            else
                currentId = 0;
        }

        /// <summary>
        /// Reads the constrained-wave values and then replaces those fields in the file with
        /// tokens. If any of the three fields already holds its token, it returns false without
        /// rewriting, so a second call on the same file does nothing. The values are parsed before
        /// the rewrite, so the out values reflect the file as it was.
        /// </summary>
        public static bool ReplaceConstrainedWaveDataWithParameters(string wajacFilePath, out int cwopt, out double time, out double height, out double period)
        {
            cwopt = 0;
            time = 0;
            height = 0;
            period = 0;

            if (string.IsNullOrEmpty(wajacFilePath) || !File.Exists(wajacFilePath))
                return false;

            try
            {
                (string Cwopt, string Time, string Height, string Period, bool DataFound) =
                    ReadConstrainedWaveInp(wajacFilePath);
                string cwoptString = Cwopt;
                string timeString = Time;
                string heightString = Height;
                string periodString = Period;
                if (DataFound)
                {
                    if (timeString == "#WAVCTime#" || heightString == "#...WAVCH#" || periodString == "#...WAVCT#")
                        return false;
                    ConvertConstrainedWaveData(cwoptString, timeString, heightString, periodString, out cwopt, out time,
                        out height, out period);
                    UpdateConstrainedWaveInpWithParameters(wajacFilePath);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("ReplaceConstrainedWaveDataWithParameters Exception: ", ex);
                throw;
            }

            return false;
        }

        /// <summary>
        /// Same pattern for the current profile id: a field that already holds "#....CTNO#" or
        /// "#CTN#" means the file was converted before, and the method returns false.
        /// </summary>
        internal static bool ReplaceCurrentProfileIdWithParameters(string wajacFilePath, out int currentId)
        {
            currentId = 0;

            if (string.IsNullOrEmpty(wajacFilePath) || !File.Exists(wajacFilePath))
                return false;

            try
            {
                if (ReadCurrentIdInp(wajacFilePath, out string currentIdString))
                {
                    if (currentIdString == "#....CTNO#" || currentIdString == "#CTN#")
                        return false;
                    ConvertCurrentProfileId(currentIdString, out currentId);
                    UpdateCurrentProfileWithParameter(wajacFilePath);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("ReplaceConstrainedWaveDataWithParameters Exception: ", ex);
                throw;
            }

            return false;
        }

        /// <summary>
        /// Processes file numbers 0 to noOfWajacFiles − 1 and ignores each file's result, so a
        /// missing or already converted file does not stop the loop.
        /// </summary>
        public static void UpdateConstrainedWaveFilesAndDlcs(string projectFolderPath, int noOfWajacFiles,
            List<SesamWindExtensionSetUpWaveWindCombination> combinations)
        {
            if (noOfWajacFiles <= 0) return;
            for (int i = 0; i < noOfWajacFiles; i++)
            {
                UpdateConstrainedWaveFileAndDlcs(projectFolderPath, i, combinations);
            }
        }

        /// <summary>
        /// Same loop for the current profile id, over file numbers 0 to noOfWajacFiles − 1.
        /// </summary>
        public static void UpdateCurrentProfileIdFilesAndDlcs(string projectFolderPath, int noOfWajacFiles,
            List<SesamWindExtensionSetUpWaveWindCombination> combinations)
        {
            if (noOfWajacFiles <= 0) return;
            for (int i = 0; i < noOfWajacFiles; i++)
            {
                UpdateCurrentProfileIdFileAndDlcs(projectFolderPath, i, combinations);
            }
        }

        /// <summary>
        /// Converts the numbered WAJAC file and copies its constrained-wave time, height and period
        /// onto every combination whose SeaStateFileNumber equals wajacFileNumber. The file is
        /// rewritten before cwopt is checked, so a cwopt of 0 or less returns false with the file
        /// already holding tokens and the combinations keeping their old values.
        /// </summary>
        public static bool UpdateConstrainedWaveFileAndDlcs(string projectFolderPath, int wajacFileNumber, List<SesamWindExtensionSetUpWaveWindCombination> combinations)
        {
            // Update file
            string wajacFileName = InputFileNameUtil.GenerateInputFileNameWithNumber(
                "WAJAC.INP", wajacFileNumber, false);
            string wajacFilePath = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, wajacFileName);
            if (!File.Exists(wajacFilePath)) return false;
            if (!ReplaceConstrainedWaveDataWithParameters(wajacFilePath, out int cwopt, out double time, out double height, out double period))
                return false;
            if (cwopt <= 0) return false;

            // Update dlcs
            if (combinations == null) return false;
            List<SesamWindExtensionSetUpWaveWindCombination> dlcs =
                combinations.Where(c => c.SeaStateFileNumber == wajacFileNumber).ToList();
            if (!dlcs.Any()) return false;
            foreach (SesamWindExtensionSetUpWaveWindCombination dlc in dlcs)
            {
                dlc.WavePeakTime = time;
                dlc.WavePeakHeight = height;
                dlc.WavePeakPeriod = period;
            }

            return true;
        }


        /// <summary>
        /// Same flow for the current id, without an option check: every combination that shares the
        /// file number gets the parsed id.
        /// </summary>
        private static void UpdateCurrentProfileIdFileAndDlcs(string projectFolderPath, int wajacFileNumber, IReadOnlyCollection<SesamWindExtensionSetUpWaveWindCombination> combinations)
        {
            // Update file
            string wajacFileName = InputFileNameUtil.GenerateInputFileNameWithNumber(
                "WAJAC.INP", wajacFileNumber, false);
            string wajacFilePath = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, wajacFileName);
            if (!File.Exists(wajacFilePath)) return;
            if (!ReplaceCurrentProfileIdWithParameters(wajacFilePath, out int currentId))
                return;

            // Update dlcs
            if (combinations == null) return;
            List<SesamWindExtensionSetUpWaveWindCombination> dlcs =
                combinations.Where(c => c.SeaStateFileNumber == wajacFileNumber).ToList();
            if (!dlcs.Any()) return;
            dlcs.ForEach(dlc => dlc.CurrentId = currentId);
        }
    }
}
