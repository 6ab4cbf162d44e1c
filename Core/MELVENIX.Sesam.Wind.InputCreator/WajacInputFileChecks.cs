/*
 * Validates WAJAC.INP wave-load input files and the wave entries of wave/wind combinations before
 * input is generated. Some methods scan a file line by line for a record keyword and compare one
 * field with a placeholder token such as #....BETA# or #....SEED#. Others search the whole file
 * content for tokens like #...OPT15# or the HS1/HS2 pairs. The wave-text checks split
 * semicolon-separated fields, report missing or too-long entries as message strings, and then
 * convert them to double arrays that the spectrum checks consume. File-existence checks build
 * numbered file names and collect missing names and out-of-range references into lists the caller
 * receives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers;
using MELVENIX.Sesam.Wind.Helpers.DesignLoadCase;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.Math;
using MELVENIX.Sesam.Wind.Helpers.String;
using MELVENIX.Sesam.Wind.Logger;
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.InputCreator
{
	public static class WajacInputFileChecks
	{
		/// <summary>
		/// Logger typed to the declaring class and shared by every method for error output and the
		/// CheckFiles diagnostics.
		/// </summary>
		private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

		/// <summary>
		/// Returns true when the first relevant record line carries the direction placeholder. In
		/// one-direction mode, whichever of LOASIM or SEAOPT appears first decides; in
		/// bi-directional mode, the first BISEA line decides. A null, empty or missing path, or a
		/// file without such a line, gives false. Read errors are logged and rethrown.
		/// </summary>
		public static bool BetaOrBetInRightPlace(string wajacInpFileName, bool isBiDirection = false)
		{
			if (string.IsNullOrEmpty(wajacInpFileName))
			{
				return false;
			}

			if (!File.Exists(wajacInpFileName))
			{
				return false;
			}

			StreamReader streamReader = null;
			try
			{
				// The reader is opened through FileUtils.StreamWithRetry and released in the
				// finally block on every path.
				streamReader = FileUtils.StreamWithRetry<StreamReader>(wajacInpFileName, 5);
				while (!streamReader.EndOfStream)
				{
					var line = streamReader.ReadLine();
					if (string.IsNullOrEmpty(line))
					{
						continue;
					}

					// Each placeholder compared here has the same length as the width argument
					// passed to ReadValue, e.g. "#....BETA#" is 10 characters and "#BET#" is 5.
					if (line.StartsWith("LOASIM") && !isBiDirection)
					{
						// Returning early closes the reader here; the finally block closes it
						// again, which StreamReader tolerates.
						streamReader.Close();
						return WajacInputFile.ReadValue(line, 50, 10) == "#....BETA#";
					}

					if (line.StartsWith("SEAOPT") && !isBiDirection)
					{
						streamReader.Close();
						return WajacInputFile.ReadValue(line, 15, 5) == "#BET#";
					}

					// BISEA is only considered in bi-directional mode, and LOASIM/SEAOPT only
					// outside it, so each mode ignores the other mode's records.
					if (line.StartsWith("BISEA") & isBiDirection)
					{
						streamReader.Close();
						return WajacInputFile.ReadValue(line, 10, 10) == "#...BETA2#";
					}
				}
			}
			catch (Exception e)
			{
				Log.Error("BetaOrBetInRightPlace Exception: ", e);
				throw;
			}
			finally
			{
				if (streamReader != null)
				{
					streamReader.Close();
				}
			}

			return false;
		}

		public static bool HasBuoyancySetTo(double value, string wajacInpFilePath)
		{
			StreamReader streamReader = null;
			try
			{
				streamReader = FileUtils.StreamWithRetry<StreamReader>(wajacInpFilePath, 5);
				bool foundOptKeyWord = false, readNextLine = false;
				do
				{
					var line = streamReader.ReadLine();
					// Null reads and lines starting with "C " do not count towards the two lines
					// after OPTI.
					if (line == null || line.StartsWith("C "))
					{
						continue;
					}

					line = line.Trim();
					if (readNextLine)
					{
						// Takes at most the first 10 characters after trimming; e.g. "1.025" (5
						// characters) is parsed whole.
						var cutLength = line.Length > 10 ? 10 : line.Length;
						var hmProcParsedToDouble = Convert.ToDouble(line.Substring(0, cutLength), CultureInfo.InvariantCulture);
						streamReader.Close();
						return hmProcParsedToDouble.NearlyEqual(value);
					}

					// This test runs before the OPTI test, so the OPTI line itself only sets
					// foundOptKeyWord. The next counted line sets readNextLine, and the one after
					// that is parsed.
					if (foundOptKeyWord)
					{
						readNextLine = true;
					}

					if (line.StartsWith("OPTI"))
					{
						foundOptKeyWord = true;
					}
				} while (!streamReader.EndOfStream);
			}
			catch (Exception)
			{
				Log.Error($"Error while reading {wajacInpFilePath}");
			}
			finally
			{
				if (streamReader != null)
				{
					streamReader.Close();
				}
			}

			return false;
		}

		/// <summary>
		/// Validates both wave directions' text fields and converts the six fields to double arrays
		/// only when every check passes. Missing-value messages for direction 1 and direction 2 are
		/// concatenated first. If any exist, six nulls are returned without the length checks,
		/// because those checks dereference the split fields. Entries longer than 10 characters are
		/// reported the same way. On success, errors ends as an empty string, since concatenating
		/// two null strings gives "".
		/// </summary>
		public static (double[], double[], double[], double[], double[], double[]) CheckLengthAndConvertWaveData(SesamWindExtensionSetUpWaveWindCombination combination, out string errors)
		{
			errors = CreateErrorMessageWhenThereAreMissingValues(combination);
			errors += CreateErrorMessageWhenThereAreMissingValues(combination, false);
			if (!string.IsNullOrEmpty(errors))
			{
				return (null, null, null, null, null, null);
			}

			errors = CreateErrorMessageWhenThereAreTooLongValues(combination, 10);
			errors += CreateErrorMessageWhenThereAreTooLongValues(combination, 10, false);
			if (!string.IsNullOrEmpty(errors))
			{
				return (null, null, null, null, null, null);
			}

			// Reached only when every enabled field is present and no entry exceeds 10 characters.
			var heights = StringToDouble.Convert(combination.WaveHeight, 1, 0);
			var periods = StringToDouble.Convert(combination.ZeroCrossingPeriod, 1, 0);
			var peaks   = StringToDouble.Convert(combination.Gamma, 1, 0);
			var heightsSecondaryWaveSpectrum = StringToDouble.Convert(combination.WaveHeight2, 1, 0);
			var periodsSecondaryWaveSpectrum = StringToDouble.Convert(combination.ZeroCrossingPeriod2, 1, 0);
			var peaksSecondaryWaveSpectrum   = StringToDouble.Convert(combination.Gamma2, 1, 0);

			return (heights, periods, peaks, heightsSecondaryWaveSpectrum, periodsSecondaryWaveSpectrum, peaksSecondaryWaveSpectrum);
		}

		/// <summary>
		/// Splits a field on semicolons; null or empty text yields null, which the callers treat as
		/// missing. E.g. "2.5;3.0" gives ["2.5", "3.0"].
		/// </summary>
		private static string[] WaveTextFieldValues(string combinationWaveHeight)
		{
			return string.IsNullOrEmpty(combinationWaveHeight) ? null : combinationWaveHeight.Split(';');
		}

		/// <summary>
		/// Builds one "Too few values" sentence for a single direction, or returns null when
		/// nothing is missing. firstDirection selects the plain fields, otherwise the "2" fields.
		/// Height and period are handled by helpers that share valueTypeText; Peak/Shape is
		/// appended here when it is enabled and empty. E.g. with height and gamma empty and period
		/// filled, the result is "Too few values specified for Wave Height and Peak/Shape. ".
		/// </summary>
		private static string CreateErrorMessageWhenThereAreMissingValues(SesamWindExtensionSetUpWaveWindCombination dlc, bool firstDirection = true)
		{
			var valueTypeText = string.Empty;

			CreateErrorMessageWhenThereAreMissingValuesForWaveHeight(dlc, firstDirection, ref valueTypeText);
			CreateErrorMessageWhenThereAreMissingValuesForWavePeriod(dlc, firstDirection, ref valueTypeText);

			// Returns early when Peak/Shape is disabled for this direction or has values, so only
			// height and period names can appear in the message.
			if ((!firstDirection && !dlc.PeakShape2Enabled) || (firstDirection && !dlc.PeakShapeEnabled) || WaveTextFieldValues(firstDirection ? dlc.Gamma : dlc.Gamma2) != null)
			{
				return string.IsNullOrEmpty(valueTypeText) ? null : $@"Too few values specified for {valueTypeText}. ";
			}

			// When height and period are both missing, the period helper has already joined them
			// with ", ", so this gives "Wave Height, Wave Period and Peak/Shape".
			valueTypeText = string.IsNullOrEmpty(valueTypeText) ? 
				(firstDirection ? "Peak/Shape" : "Peak/Shape2") : 
				valueTypeText + " and " + (firstDirection ? "Peak/Shape" : "Peak/Shape2");

			return string.IsNullOrEmpty(valueTypeText) ? null : $@"Too few values specified for {valueTypeText}. ";
		}

		/// <summary>
		/// Sets rather than appends the height name, because height is checked first and
		/// valueTypeText starts empty.
		/// </summary>
		private static void CreateErrorMessageWhenThereAreMissingValuesForWaveHeight(SesamWindExtensionSetUpWaveWindCombination dlc, bool firstDirection, ref string valueTypeText)
		{
			if ((firstDirection && dlc.WaveHeightEnabled) || (!firstDirection && dlc.WaveHeight2Enabled))
			{
				if (WaveTextFieldValues(firstDirection ? dlc.WaveHeight : dlc.WaveHeight2) == null)
				{
					valueTypeText = firstDirection ? "Wave Height" : "Wave Height2";
				}
			}
		}

		/// <summary>
		/// Adds the period name when the period is enabled and empty. After a height name, the
		/// separator is ", " when the gamma text is also empty, leaving room for the caller's " and
		/// Peak/Shape", and " and " otherwise.
		/// </summary>
		private static void CreateErrorMessageWhenThereAreMissingValuesForWavePeriod(SesamWindExtensionSetUpWaveWindCombination dlc, bool firstDirection,
			ref string valueTypeText)
		{
			if ((firstDirection && dlc.WavePeriodEnabled) || (!firstDirection && dlc.WavePeriod2Enabled))
			{
				if (WaveTextFieldValues(firstDirection ? dlc.ZeroCrossingPeriod : dlc.ZeroCrossingPeriod2) == null)
				{
					if (string.IsNullOrEmpty(valueTypeText))
					{
						valueTypeText = firstDirection ? "Wave Period" : "Wave Period2";
					}
					else
					{
						valueTypeText += (WaveTextFieldValues(firstDirection ? dlc.Gamma : dlc.Gamma2) == null ? ", " : " and ");
						valueTypeText += (firstDirection ? "Wave Period" : "Wave Period2");
					}
				}
			}
		}

		/// <summary>
		/// Builds a "Too long value(s) (&gt; maxlength)" sentence for one direction, naming each
		/// enabled field with an entry over maxlength characters, or returns null. noOfWrongValues
		/// totals the offending entries across all fields to choose singular or plural. E.g. with
		/// maxlength 10 and height "12.34567890123;2" (first entry 14 characters), the result is
		/// "Too long value (&gt; 10) specified for Wave Height. ".
		/// </summary>
		private static string CreateErrorMessageWhenThereAreTooLongValues(SesamWindExtensionSetUpWaveWindCombination dlc, int maxlength, bool firstDirection = true)
		{
			var valueTypeText = string.Empty;
			var noOfWrongValues = 0;

			//WaveTextFieldValues can be null, this is handled in CreateErrorMessageWhenThereArMissingValues.
			CreateErrorMessageWhenThereAreTooLongValuesForWaveHeight(dlc, maxlength, firstDirection, ref noOfWrongValues, ref valueTypeText);
			// Order matters: height sets the name, period inserts ", " or " and ", and Peak/Shape
			// appends last with " and ".
			CreateErrorMessageWhenThereAreTooLongValuesForWavePeriod(dlc, maxlength, firstDirection, ref noOfWrongValues, ref valueTypeText);
			CreateErrorMessageWhenThereAreTooLongValuesForPeakShape(dlc, maxlength, firstDirection, ref noOfWrongValues, ref valueTypeText);

			var valueText = noOfWrongValues > 1 ? "values" : "value";
			return string.IsNullOrEmpty(valueTypeText) ? null :
				$@"Too long {valueText} (> {maxlength}) specified for {valueTypeText}. ";
		}

		/// <summary>
		/// Counts the height entries longer than maxlength and names the field. It dereferences the
		/// split field whenever height is enabled, relying on the missing-value pass having already
		/// ensured the text is present.
		/// </summary>
		private static string CreateErrorMessageWhenThereAreTooLongValuesForWaveHeight(SesamWindExtensionSetUpWaveWindCombination dlc, int maxlength, bool firstDirection,
			ref int noOfWrongValues, ref string valueTypeText)
		{
			if ((firstDirection && dlc.WaveHeightEnabled) || (!firstDirection && dlc.WaveHeight2Enabled))
			{
				if (WaveTextFieldValues(firstDirection ? dlc.WaveHeight : dlc.WaveHeight2).Any(h => h.Length > maxlength))
				{
					valueTypeText = firstDirection ? "Wave Height" : "Wave Height2";
					noOfWrongValues += WaveTextFieldValues(firstDirection ? dlc.WaveHeight : dlc.WaveHeight2).Where(h => h.Length > maxlength).ToList().Count;
				}
			}

			return valueTypeText;
		}

		/// <summary>
		/// Skipped when Peak/Shape is disabled for this direction or has no over-long entry.
		/// Otherwise it adds its count and either starts the list or appends " and Peak/Shape".
		/// </summary>
		private static void CreateErrorMessageWhenThereAreTooLongValuesForPeakShape(SesamWindExtensionSetUpWaveWindCombination dlc, int maxlength, bool firstDirection,
			ref int noOfWrongValues, ref string valueTypeText)
		{
			if ((!firstDirection && !dlc.PeakShape2Enabled) || (firstDirection && !dlc.PeakShapeEnabled) ||
				!WaveTextFieldValues(firstDirection ? dlc.Gamma : dlc.Gamma2).Any(h => h.Length > maxlength))
			{
				return;
			}

			noOfWrongValues += WaveTextFieldValues(firstDirection ? dlc.Gamma : dlc.Gamma2).Where(h => h.Length > maxlength).ToList().Count;
			if (string.IsNullOrEmpty(valueTypeText))
			{
				valueTypeText = firstDirection ? "Peak/Shape" : "Peak/Shape2";
			}
			else
			{
				valueTypeText += " and " + (firstDirection ? "Peak/Shape" : "Peak/Shape2");
			}
		}

		/// <summary>
		/// Skipped when the period is disabled or has no over-long entry. After a height name, the
		/// separator is ", " when the peak/shape text also has an over-long entry, so the later "
		/// and Peak/Shape" completes a list such as "Wave Height, Wave Period and Peak/Shape". The
		/// null-conditional keeps an empty gamma text from throwing here.
		/// </summary>
		private static void CreateErrorMessageWhenThereAreTooLongValuesForWavePeriod(SesamWindExtensionSetUpWaveWindCombination dlc, int maxlength, bool firstDirection,
			ref int noOfWrongValues, ref string valueTypeText)
		{
			if ((firstDirection && !dlc.WavePeriodEnabled) || (!firstDirection && !dlc.WavePeriod2Enabled) ||
				!WaveTextFieldValues(firstDirection ? dlc.ZeroCrossingPeriod : dlc.ZeroCrossingPeriod2).Any(h => h.Length > maxlength))
			{
				return;
			}

			noOfWrongValues += WaveTextFieldValues(firstDirection ? dlc.ZeroCrossingPeriod : dlc.ZeroCrossingPeriod2).Where(h => h.Length > maxlength).ToList().Count;

			if (string.IsNullOrEmpty(valueTypeText))
			{
				valueTypeText = firstDirection ? "Wave Period" : "Wave Period2";
			}
			else
			{
				valueTypeText += (WaveTextFieldValues(firstDirection ? dlc.Gamma : dlc.Gamma2)?.Any(h => h.Length > maxlength) == true ? ", " : " and ");
				valueTypeText += firstDirection ? "Wave Period" : "Wave Period2";
			}
		}

		/// <summary>
		/// Returns whether OPT15 information must be written. That is the case when a separate
		/// buoyancy file is requested or buoyancy and marine growth come from file with marine
		/// growth; a null type counts as neither. In that case the content must hold #...OPT15#, or
		/// an ApplicationException is thrown.
		/// </summary>
		internal static bool Opt15IsInUse(string content, bool createSeparateBuoyancyFile, BuoyancyAndMarineGrowthType? buoyancyAndMarineGrowth)
		{
			var buoyancyAndMarineGrowthWithMarineGrowthExist = buoyancyAndMarineGrowth == BuoyancyAndMarineGrowthType.FromFileWithMarineGrowth;
			var shallUpdateOpt15Information = createSeparateBuoyancyFile || buoyancyAndMarineGrowthWithMarineGrowthExist;

			if (shallUpdateOpt15Information && !content.Contains("#...OPT15#"))
			{
				throw new ApplicationException("WAJAC.INP needs to contain the #...OPT15# variable.");
			}

			return shallUpdateOpt15Information;
		}

		/// <summary>
		/// Follows the same scan as BetaOrBetInRightPlace, but for the seed placeholder. Outside
		/// bi-directional mode the first SEASIM line decides via ReadValue(line, 60, 10). In
		/// bi-directional mode the first BISEA line decides via ReadValue(line, 30, 10), the same
		/// record that also holds #...BETA2#. A null, empty or missing path gives false; read
		/// errors are logged and rethrown.
		/// </summary>
		public static bool SeedInRightPlace(string wajacInpFileName, bool isBiDirection = false)
		{
			if (string.IsNullOrEmpty(wajacInpFileName))
			{
				return false;
			}

			if (!File.Exists(wajacInpFileName))
			{
				return false;
			}

			StreamReader streamReader = null;
			try
			{
				streamReader = FileUtils.StreamWithRetry<StreamReader>(wajacInpFileName, 5);
				while (!streamReader.EndOfStream)
				{
					var line = streamReader.ReadLine();
					if (string.IsNullOrEmpty(line))
					{
						continue;
					}
					if (line.StartsWith("SEASIM") && !isBiDirection)
					{
						streamReader.Close();
						return WajacInputFile.ReadValue(line, 60, 10) == "#....SEED#";
					}
					if (line.StartsWith("BISEA") & isBiDirection)
					{
						streamReader.Close();
						return WajacInputFile.ReadValue(line, 30, 10) == "#...SEED2#";
					}
				}
			}
			catch (Exception e)
			{
				Log.Error("SeedInRightPlace Exception: ", e);
				throw;
			}
			finally
			{
				if (streamReader != null)
				{
					streamReader.Close();
				}
			}

			return false;
		}

		/// <summary>
		/// Checks the converted value counts of both wave directions against the chosen spectrum
		/// and throws a single WindDataException listing every mismatch. A direction is skipped
		/// only when both SpectrumEnabled and SpectrumUserDefinedInFile are false. Spectra 1, 2, 5
		/// and 6 allow at most one value per enabled field; spectrum 4 needs exactly two. Any other
		/// spectrum number is not checked.
		/// </summary>
		public static void CheckIfWaveFilesHaveCorrectNumberOfValuesForGivenSpectrum(SesamWindExtensionSetUpWaveWindCombination dlc,
			double[] heights, double[] periods, double[] peakShapes,
			double[] heights2, double[] periods2, double[] peakShapes2)

		{
			var waveData = new List<WaveTextFieldsData>
							{
								new WaveTextFieldsData(
									dlc.SpectrumEnabled,
									dlc.SpectrumUserDefinedInFile,
									dlc.WaveSpectrum,
									dlc.WaveHeightEnabled,
									dlc.WavePeriodEnabled,
									dlc.PeakShapeEnabled,
									heights,
									periods,
									peakShapes,
									""),
								new WaveTextFieldsData(
									dlc.Spectrum2Enabled,
									dlc.Spectrum2UserDefinedInFile,
									dlc.WaveSpectrum2,
									dlc.WaveHeight2Enabled,
									dlc.WavePeriod2Enabled,
									dlc.PeakShape2Enabled,
									heights2,
									periods2,
									peakShapes2,
									"2")
							};

			var doubleInputMessage = string.Empty;
			foreach (var wave in waveData.Where(w => w is not { SpectrumEnabled: false, SpectrumUserDefinedInFile: false }))
			{
				switch (wave.WaveSpectrum)
				{
					case 1:
					case 2:
					case 5:
					case 6:
						CheckIfWaveFilesHaveCorrectNumberOfValuesForSpectrum6(wave, ref doubleInputMessage);
						break;
					case 4:
						CheckIfWaveFilesHaveCorrectNumberOfValuesForSpectrum4(wave, ref doubleInputMessage);
						break;
				}
			}

			if (!string.IsNullOrEmpty(doubleInputMessage))
			{
				throw new WindDataException(doubleInputMessage);
			}
		}

		/// <summary>
		/// Appends a "requires two" sentence for each enabled field whose array length is not
		/// exactly 2. E.g. heights [3.0] with height enabled adds a sentence saying Wave Spectrum 4
		/// requires two height values.
		/// </summary>
		private static void CheckIfWaveFilesHaveCorrectNumberOfValuesForSpectrum4(WaveTextFieldsData wave, ref string doubleInputMessage)
		{
			var paragraphRequiresDoubleInputText = $@"Wave Spectrum{wave.NumberOfWaveText} is {wave.WaveSpectrum} and requires two";
			if (wave.WaveHeightEnabled && wave.Heights.Length != 2)
			{
				doubleInputMessage += $@"{paragraphRequiresDoubleInputText} {WaveTextFieldsData.WaveHeightText}{wave.NumberOfWaveText} values. ";
			}

			if (wave.WavePeriodEnabled && wave.Periods.Length != 2)
			{
				doubleInputMessage += $@"{paragraphRequiresDoubleInputText} {WaveTextFieldsData.WavePeriodText}{wave.NumberOfWaveText} values. ";
			}

			if (wave.PeakShapeEnabled && wave.PeakShapes.Length != 2)
			{
				doubleInputMessage += $@"{paragraphRequiresDoubleInputText} {WaveTextFieldsData.PeakShapeText}{wave.NumberOfWaveText} values. ";
			}
		}

		/// <summary>
		/// Used for spectra 1, 2, 5 and 6. It flags enabled fields with more than one value, so an
		/// empty array passes this check.
		/// </summary>
		private static void CheckIfWaveFilesHaveCorrectNumberOfValuesForSpectrum6(WaveTextFieldsData wave, ref string doubleInputMessage)
		{
			var paragraphRequiresDoubleInputText = $@"Wave Spectrum{wave.NumberOfWaveText} is {wave.WaveSpectrum} and requires one";
			if (wave.WaveHeightEnabled && wave.Heights.Length > 1)
			{
				doubleInputMessage += $@"{paragraphRequiresDoubleInputText} {WaveTextFieldsData.WaveHeightText}{wave.NumberOfWaveText} value. ";
			}

			if (wave.WavePeriodEnabled && wave.Periods.Length > 1)
			{
				doubleInputMessage += $@"{paragraphRequiresDoubleInputText} {WaveTextFieldsData.WavePeriodText}{wave.NumberOfWaveText} value. ";
			}

			if (wave.PeakShapeEnabled && wave.PeakShapes.Length > 1)
			{
				doubleInputMessage += $@"{paragraphRequiresDoubleInputText} {WaveTextFieldsData.PeakShapeText}{wave.NumberOfWaveText} value. ";
			}
		}

		/// <summary>
		/// Checks the WAJAC input files numbered 0 to noOfWajacFiles-1 under the project folder. It
		/// lists the files where a constrained wave is activated but the time, height and period
		/// fields do not all hold their placeholders. A count of zero or less returns an empty
		/// list.
		/// </summary>
		public static List<string> ConstrainedWaveFilesThatNeedUpdate(string projectFolderPath, int noOfWajacFiles)
		{
			var invalidFiles = new List<string>();
			for (int i = 0; i < noOfWajacFiles; i++)
			{
				var wajacInpFile = InputFileNameUtil.GenerateInputFileNameWithNumber("WAJAC.INP", i, false);
				var (_, timeString, heightString, periodString, constrainedWaveHasBeenActivated) = 
					WajacInputFile.ReadConstrainedWaveInp(FileUtils.GetValidatedPathUnderRoot(projectFolderPath, wajacInpFile));
				if (constrainedWaveHasBeenActivated && !ParametersAreSet(timeString, heightString, periodString))
				{
					invalidFiles.Add(wajacInpFile);
				}
			}
			return invalidFiles;
		}

		/// <summary>
		/// Loops over the same file numbers and returns the files where ReadCurrentIdInp reports a
		/// current-id record whose field holds neither CTNO placeholder.
		/// </summary>
		public static List<string> CurrentIdFilesNeedsUpdate(string projectFolderPath, int noOfWajacFiles)
		{
			var invalidFiles = new List<string>();

			for (int i = 0; i < noOfWajacFiles; i++)
			{
				var wajacInpFile = InputFileNameUtil.GenerateInputFileNameWithNumber("WAJAC.INP", i, false);
				if (WajacInputFile.ReadCurrentIdInp(FileUtils.GetValidatedPathUnderRoot(projectFolderPath, wajacInpFile), out string recordCtnoStr))
				{
					if (!ParametersAreSet(recordCtnoStr))
						invalidFiles.Add(wajacInpFile);
				}
			}

			return invalidFiles;
		}

		/// <summary>
		/// Accepts the placeholder in either width, the 10-character or the 5-character form.
		/// </summary>
		public static bool ParametersAreSet(string curIdString)
		{
			return curIdString == "#....CTNO#" || curIdString == "#CTN#";
		}

		/// <summary>
		/// All three constrained-wave fields must hold their exact placeholder text; any real value
		/// or other text fails the check.
		/// </summary>
		public static bool ParametersAreSet(string timeString, string heightString, string periodString)
		{
			return timeString == "#WAVCTime#" && heightString == "#...WAVCH#" && periodString == "#...WAVCT#";
		}

		/// <summary>
		/// Collects distinct OPT15 warnings for the sea-state files used by ULS static load cases;
		/// null or empty combinations give an empty list. maximumNumberOfWajacFiles is the largest
		/// SeaStateFileNumber, and the loop stops once more messages than that exist. E.g. with a
		/// maximum of 3, it stops after four messages, one for each of files 0 to 3.
		/// </summary>
		public static List<string> CheckOpt15(string projectFolderPath, bool isSuperelementRun, List<SesamWindExtensionSetUpWaveWindCombination> combinations, WorkspaceType workspaceType)
		{
			var opt15Messages = new List<string>();
			if (combinations == null || combinations.Count <= 0)
			{
				return opt15Messages;
			}
			// The message is kept across combinations and is only overwritten on a failure, so the
			// Contains check below stops a repeated message from being added again.
			var singleOpt15Message = string.Empty;
			var maximumNumberOfWajacFiles = combinations.Max(x => x.SeaStateFileNumber);
			foreach (var combination in combinations)
			{
				if (NoNeedToCheckAnymoreWhenAllWajacFilesAlreadyAreChecked(opt15Messages, maximumNumberOfWajacFiles))
				{
					break;
				}

				var isThisAnUlsStaticLoadCase = Utils.IsThisAnUlsStaticLoadCase(combination, workspaceType);
				if (Utils.NeedToCheckForOpt15(isThisAnUlsStaticLoadCase, isSuperelementRun, true))
				{
					CheckIfWajacFilesAreCorrectForThisCombination(projectFolderPath, combination.SeaStateFileNumber, isThisAnUlsStaticLoadCase, 
						ref singleOpt15Message);
					if (!string.IsNullOrEmpty(singleOpt15Message) && !opt15Messages.Contains(singleOpt15Message))
					{
						opt15Messages.Add(singleOpt15Message);
					}
				}
			}

			return opt15Messages;
		}

		/// <summary>
		/// Returns true with message untouched when the case is not ULS static, the folder string
		/// is empty, the numbered file does not exist, or its content holds #...OPT15#. Otherwise
		/// it sets message to a manual-update note, or to an exception note built from Log.Debug's
		/// result, and returns false.
		/// </summary>
		public static bool CheckIfWajacFilesAreCorrectForThisCombination(string projectFolderPath, int combinationsSeaStateFileNumber, 
			bool isThisAnUlsStaticLoadCase, ref string message)
		{
			try
			{
				if (!isThisAnUlsStaticLoadCase)
				{
					return true;
				}

				// A null folder throws here and is turned into a message by the catch below,
				// whereas an empty folder passes.
				ArgumentNullException.ThrowIfNull(projectFolderPath);
				if (projectFolderPath.Length == 0)
				{
					return true;
				}

				var fileName = InputFileNameUtil.GenerateInputFileNameWithNumber("WAJAC.INP", combinationsSeaStateFileNumber, false);
				var pathToFile = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, fileName);
				if (!File.Exists(pathToFile))
				{
					return true;
				}

				var fileContent = FileUtils.ReadToEndWithRetry(pathToFile);
				if (fileContent.Contains("#...OPT15#"))
				{
					return true;
				}

				message = Path.GetFileName(pathToFile) + " should be manually updated with the #...OPT15# variable.";
				return false;
			}
			catch (Exception e)
			{
				message = "Exception occurred in: CheckIfWajacFilesAreCorrectForThisCombination: " + Log.Debug(e);
				return false;
			}
		}

		/// <summary>
		/// E.g. with a maximum file number of 2, this returns true after three messages.
		/// </summary>
		private static bool NoNeedToCheckAnymoreWhenAllWajacFilesAlreadyAreChecked(List<string> opt15Messages, int maximumNumberOfWajacFiles)
		{
			return opt15Messages.Count > maximumNumberOfWajacFiles;
		}

		/// <summary>
		/// Checks that the placeholders in the WAJAC.INP content fit the number of values given for
		/// height, period and peak shape. It throws WindDataException naming each field that does
		/// not fit. A null or empty array throws ApplicationException before any check. For spectra
		/// 5 and 6, height and period are checked without the second placeholders HS2/TP2 and
		/// without the alternatives #......HS# and #..WAVPRD#.
		/// </summary>
		public static void CheckIrregularWaveContent(string content, double[] spectrHs, bool waveHeightEnabled, double[] spectrTz, bool wavePeriodEnabled,
			double[] spectrGamma, bool gammaEnabled, double typeOfWaveEnergySpectrum)
		{
			if (spectrHs == null || spectrTz == null || spectrGamma == null || spectrHs.Length == 0 || spectrTz.Length == 0 || spectrGamma.Length == 0)
				throw new ApplicationException($@"No input provided for {WaveTextFieldsData.WaveHeightText}, {WaveTextFieldsData.WavePeriodText} or {WaveTextFieldsData.PeakShapeText}");

			var shallIgnoreTheSecondInputVariableIfExists = typeOfWaveEnergySpectrum.NearlyEqual(5) || typeOfWaveEnergySpectrum.NearlyEqual(6);
			var waveHeightsAreOk = WaveHeightsAreOk(content, spectrHs, waveHeightEnabled, shallIgnoreTheSecondInputVariableIfExists);
			var wavePeriodsAreOk = WavePeriodsAreOk(content, spectrTz, wavePeriodEnabled, shallIgnoreTheSecondInputVariableIfExists);
			var wavePeakShapesAreOk = WavePeakShapesAreOk(content, spectrGamma, gammaEnabled, typeOfWaveEnergySpectrum);
			if (waveHeightsAreOk && wavePeriodsAreOk && wavePeakShapesAreOk)
			{
				return;
			}

			// Error names are added in the order height, period, peak. E.g. all three failing
			// gives "A, B and C"; height and peak alone give "A and C"; period and peak give "B
			// and C".
			var errorText = string.Empty;
			AddErrorTextIfWaveHeightsAreNotOk(waveHeightsAreOk, ref errorText);
			AddErrorTextIfWavePeriodsAreNotOk(wavePeriodsAreOk, ref errorText, wavePeakShapesAreOk);
			AddErrorTextIfPeakShapesAreNotOk(wavePeakShapesAreOk, ref errorText);

			throw new WindDataException($@"Number of values provided for {errorText} does not match the parameters specified in the Wajac input file.");
		}

		private static void AddErrorTextIfWaveHeightsAreNotOk(bool waveHeightsAreOk, ref string errorText)
		{
			if (!waveHeightsAreOk)
			{
				errorText = WaveTextFieldsData.WaveHeightText;
			}
		}

		private static void AddErrorTextIfPeakShapesAreNotOk(bool wavePeakShapesAreOk, ref string errorText)
		{
			if (wavePeakShapesAreOk) return;
			if (string.IsNullOrEmpty(errorText))
			{
				errorText = WaveTextFieldsData.PeakShapeText;
			}
			else
			{
				errorText += " and " + WaveTextFieldsData.PeakShapeText;
			}
		}

		/// <summary>
		/// Runs before the peak helper, so wavePeakShapesAreOk decides between ", " (a peak name
		/// will follow) and " and " (it will not).
		/// </summary>
		private static void AddErrorTextIfWavePeriodsAreNotOk(bool wavePeriodsAreOk, ref string errorText, bool wavePeakShapesAreOk)
		{
			if (wavePeriodsAreOk) return;
			if (string.IsNullOrEmpty(errorText))
			{
				errorText = WaveTextFieldsData.WavePeriodText;
			}
			else
			{
				errorText += (wavePeakShapesAreOk ? " and " : ", ");
				errorText += WaveTextFieldsData.WavePeriodText;
			}
		}

		/// <summary>
		/// Checked only when gamma is enabled and the spectrum is not 1. Peak shape has the SH1/SH2
		/// pair and the single #...GAMMA# placeholder, with no fourth alternative.
		/// </summary>
		private static bool WavePeakShapesAreOk(string content, double[] spectrGamma, bool gammaEnabled, double typeOfWaveEnergySpectrum)
		{
			var wavePeakShapesAreOk = true;
			if (gammaEnabled && Basics.NotEqual(typeOfWaveEnergySpectrum, 1))
			{
				wavePeakShapesAreOk = CheckIrregularWaveInput(content, spectrGamma, "#.....SH1#", "#.....SH2#", "#...GAMMA#", null);
			}

			return wavePeakShapesAreOk;
		}

		private static bool WavePeriodsAreOk(string content, double[] spectrTz, bool wavePeriodEnabled, bool shallIgnoreTheSecondInputVariableIfExists)
		{
			var wavePeriodsAreOk = true;
			if (wavePeriodEnabled)
				wavePeriodsAreOk = shallIgnoreTheSecondInputVariableIfExists
					? CheckIrregularWaveInput(content, spectrTz, "#.....TP1#", null, "#......TZ#", null)
					: CheckIrregularWaveInput(content, spectrTz, "#.....TP1#", "#.....TP2#", "#......TZ#", "#..WAVPRD#");
			return wavePeriodsAreOk;
		}

		private static bool WaveHeightsAreOk(string content, double[] spectrHs, bool waveHeightEnabled, bool shallIgnoreTheSecondInputVariableIfExists)
		{
			var waveHeightsAreOk = true;
			if (waveHeightEnabled)
				waveHeightsAreOk = shallIgnoreTheSecondInputVariableIfExists
					? CheckIrregularWaveInput(content, spectrHs, "#.....HS1#", null, "#.WAVHGHT#", null)
					: CheckIrregularWaveInput(content, spectrHs, "#.....HS1#", "#.....HS2#", "#.WAVHGHT#", "#......HS#");

			return waveHeightsAreOk;
		}

		/// <summary>
		/// With more than one value, both param1 and param2 must appear in content. With one value,
		/// it fails when both param1 and param2 appear, or when a single-value placeholder (param3
		/// or param4) appears together with either of them. E.g. one height value with #.....HS1#
		/// and #.WAVHGHT# in the content fails; with only #.WAVHGHT# it passes; content with none
		/// of them also passes.
		/// </summary>
		public static bool CheckIrregularWaveInput(string content, double[] valuesToCheck, string param1, string param2, string param3, string param4)
		{
			var result = true;
			var numberOfElements = valuesToCheck.Length;
			if (numberOfElements > 1)
			{
				if (!content.Contains(param1) || !content.Contains(param2))
				{
					result = false;
				}
			}
			else
			{
				var param1Exists = !string.IsNullOrEmpty(param1) && content.Contains(param1);
				var param2Exists = !string.IsNullOrEmpty(param2) && content.Contains(param2);
				if (param1Exists && param2Exists)
				{
					result = false;
				}

				// && binds tighter than ||, so this reads as (param3 is set and found) or (param4
				// is set and found).
				var singleValueParamExists = !string.IsNullOrEmpty(param3) && content.Contains(param3) || !string.IsNullOrEmpty(param4) && content.Contains(param4);
				if (singleValueParamExists && (param1Exists || param2Exists))
				{
					result = false;
				}
			}

			if (!result)
			{
				// First() and Last() need a non-empty array, which CheckIrregularWaveContent
				// ensures before calling.
				Log.Error(FormattableString.Invariant($@"{nameof(CheckIrregularWaveInput)} result: {result}, #values: {valuesToCheck.Length}, value1: {valuesToCheck.First()}, valueLast: {valuesToCheck.Last()}, param1: {param1}, param2: {param2}, param3: {param3}, param4: {param4}"));
			}

			return result;
		}

		/// <summary>
		/// Takes the distinct sea-state numbers of the selected combinations in ascending order and
		/// optionally adds 0 for the default file. Each number then goes either to
		/// illegalReferences or to the on-disk check. A null combination list adds nothing.
		/// </summary>
		private static void CheckThatAllWajacInpFilesDoExist(IEnumerable<SesamWindExtensionSetUpWaveWindCombination> selectedWaveWindCombinations,
			int noOfAdditionalWajacFiles, bool testDefaultWajacFile, ICollection<int> illegalReferences, ICollection<string> missingFiles, string projectFolderPath)
		{
			var references = selectedWaveWindCombinations != null ?
								selectedWaveWindCombinations.Select(s => s.SeaStateFileNumber).Distinct().OrderBy(s => s).ToList() :
								null;

			if (references == null)
			{
				return;
			}

			AddDefaultWajacFile(testDefaultWajacFile, references);
			CheckAllWajacInpFiles(noOfAdditionalWajacFiles, illegalReferences, missingFiles, projectFolderPath, references);
		}

		/// <summary>
		/// Valid numbers run from 0 to noOfAdditionalWajacFiles inclusive. E.g. with 2 additional
		/// files, references 0, 1 and 2 are looked up on disk, while -1 or 3 are recorded as
		/// illegal.
		/// </summary>
		private static void CheckAllWajacInpFiles(int noOfAdditionalWajacFiles, ICollection<int> illegalReferences, ICollection<string> missingFiles,
			string projectFolderPath, List<int> references)
		{
			foreach (var reference in references)
			{
				if (reference < 0 || reference > noOfAdditionalWajacFiles)
				{
					illegalReferences.Add(reference);
				}
				else
				{
					ValidateWajacInputFileReferenceAndUpdateMissingFilesList(reference, missingFiles, projectFolderPath);
				}
			}
		}

		/// <summary>
		/// Adds 0 at the front only when no reference is already 0, so the default file is checked
		/// once.
		/// </summary>
		private static void AddDefaultWajacFile(bool testDefaultWajacFile, List<int> references)
		{
			if (testDefaultWajacFile)
			{
				//If none is set to zero, add it.
				if (references.All(r => r != 0))
				{
					references.Insert(0, 0);
				}
			}
		}

		/// <summary>
		/// Fills missingFiles with WAJAC input file names absent from the project folder and
		/// illegalReferences with out-of-range sea-state numbers. It returns true only when both
		/// lists are empty. testDefaultWajacFileOnly checks just file 0 and ignores combinations.
		/// Otherwise only selected combinations count, the calm-sea file is checked when requested,
		/// and file 0 is included when testDefaultWajacFileAlways is set.
		/// </summary>
		public static bool CheckFiles(string projectFolderPath, List<SesamWindExtensionSetUpWaveWindCombination> combinations,
			int noOfAdditionalWajacFiles, bool testCalmSeaFile, bool testDefaultWajacFileOnly, bool testDefaultWajacFileAlways,
			out List<string> missingFiles, out List<int> illegalReferences
			)
		{
			if (Log.IsInfoEnabled)
			{
				// StackFrame(1) names the calling method for the log; it is only built when info
				// logging is enabled.
				Log.Info($@"{nameof(CheckFiles)}{Environment.NewLine}>> coming from {new StackFrame(1).GetMethod()?.Name}{Environment.NewLine}                    {projectFolderPath}{Environment.NewLine}   #combinations:   {(combinations == null ? "null" : combinations.Count.ToString())}{Environment.NewLine}   #WajacFiles:     {noOfAdditionalWajacFiles}");
			}

			missingFiles = new List<string>();
			illegalReferences = new List<int>();
			if (testDefaultWajacFileOnly)
			{
				ValidateWajacInputFileReferenceAndUpdateMissingFilesList(0, missingFiles, projectFolderPath);
			}
			else
			{
				var selectedWaveWindCombinations =
					combinations?.Where(c => c.Selected).ToList();

				AddMissingCalmSeaWajacInpFiles(testCalmSeaFile, projectFolderPath, selectedWaveWindCombinations, missingFiles);
				CheckThatAllWajacInpFilesDoExist(selectedWaveWindCombinations, noOfAdditionalWajacFiles, testDefaultWajacFileAlways, illegalReferences, missingFiles, projectFolderPath);
			}

			if (Log.IsInfoEnabled)
			{
				Log.Info($@"{nameof(CheckFiles)} return{Environment.NewLine}   #missingFiles:       {missingFiles.Count}{Environment.NewLine}   #illegalReferences:  {illegalReferences.Count}");
			}
			return !missingFiles.Any() && !illegalReferences.Any();
		}

		/// <summary>
		/// Records the generated file name, not the full path, when the file is absent from the
		/// project folder.
		/// </summary>
		private static void ValidateWajacInputFileReferenceAndUpdateMissingFilesList(int refNo, ICollection<string> missingFileList, string projectFolderPath)
		{
			var wajacInpFile = InputFileNameUtil.GenerateInputFileNameWithNumber("WAJAC.INP", refNo, false);
			if (!File.Exists(FileUtils.GetValidatedPathUnderRoot(projectFolderPath, wajacInpFile)))
			{
				missingFileList.Add(wajacInpFile);
			}
		}

		/// <summary>
		/// The calm-sea file is required only when a selected combination has a buoyancy or gravity
		/// load-factor entry that differs from its environment load factor. E.g. buoyancy entries
		/// 1.0 and 1.1 with an environment factor of 1.0 require WAJAC_CalmSea.INP.
		/// </summary>
		private static void AddMissingCalmSeaWajacInpFiles(bool testCalmSeaFile, string projectFolderPath, IEnumerable<SesamWindExtensionSetUpWaveWindCombination> selectedWaveWindCombinations, ICollection<string> missingFiles)
		{
			//Only need to check calm/cal sea WAJAC input file if the original LF have different from environment LF.
			if (!testCalmSeaFile)
			{
				return;
			}

			var isUsingCalmSea = selectedWaveWindCombinations?.FirstOrDefault(c => ModelFileAccess.GetListOfEntriesAsDouble(c.LoadFactorBuoyancy, 1).Any(lf => LoadFactorDiffersFromEnvironment(lf, c.LoadFactorEnvironment)) || ModelFileAccess.GetListOfEntriesAsDouble(c.LoadFactorGravity, 1).Any(lf => LoadFactorDiffersFromEnvironment(lf, c.LoadFactorEnvironment)));
			if (isUsingCalmSea == null)
			{
				return;
			}

			if (!File.Exists(FileUtils.GetValidatedPathUnderRoot(projectFolderPath, "WAJAC_CalmSea.INP")))
			{
				missingFiles.Add("WAJAC_CalmSea.INP");
			}
		}

		/// <summary>
		/// Delegates the comparison to Basics.NotEqual so every load-factor comparison here uses
		/// the same equality rule.
		/// </summary>
		internal static bool LoadFactorDiffersFromEnvironment(double lf, double lfEnv)
		{
			return Basics.NotEqual(lf, lfEnv);
		}
	}
}
