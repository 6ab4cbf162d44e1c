/*
 * Reads framework MLG log text to recover names the log reports as replaced because they exceed 8
 * characters, and checks folders' FRAMEWORK.MLG for "Input file error.". GetBeamMapping and
 * GetJointMapping scan line by line for their own marker line and pass the reader to
 * AddNewNameMapping, which consumes the next two lines. The resulting maps go from the name used
 * in output back to the full name, and GetRealBeamName and GetRealJointName translate through
 * them, returning unmapped names unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.DamageResults
{
	using System.Collections.Concurrent;

	public static class Parse
	{
		private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

		private const int MaxNumberOfTries = 5;

		public static string GetRealBeamName(string braceName, Dictionary<string, string> beamMapping)
		{
			//if name is not in mapping no translation is needed
			return !beamMapping.ContainsKey(braceName) ? braceName : beamMapping[braceName];
		}

		public static string GetRealJointName(string jointName, Dictionary<string, string> dictionary)
		{
			return !dictionary.ContainsKey(jointName) ? jointName : dictionary[jointName];
		}

		public static Dictionary<string, string> GetBeamMapping(string mlgFile)
		{
			Log.Debug($"Parsing {mlgFile}");
			var result = new Dictionary<string, string>();

			StreamReader file = null;
			try
			{
				// The reader is closed in finally, and any exception is logged and rethrown to the
				// caller.
				file = Helpers.StreamReaderWithRetry(mlgFile);
				while (!file.EndOfStream)
				{	//looking for long names, that must be changed for fatigue results
					var readLine = file.ReadLine();
					//"    30  * Concept in bird's component system * has name greater than
					//       8 characters."
					if (string.IsNullOrEmpty(readLine))
						continue;
					
					// All three substrings must be on one line, and the marker's continuation line
					// is not examined.
					if (readLine.Contains("* Concept") && readLine.Contains("has name greater than") && readLine.Contains("8 characters."))
					{
						AddNewNameMapping(file, result);
					}
				}
			}
			catch (Exception e)
			{
				Log.Error($"Exception in {MethodBase.GetCurrentMethod()?.Name}: ", e);
				throw;
			}
			finally
			{
				if (file != null)
					file.Close();
			}

			return result;
		}

		public static Dictionary<string, string> GetJointMapping(string mlgFile)
		{
			Log.Debug($"Parsing {mlgFile}");
			var result = new Dictionary<string, string>();

			StreamReader file = null;
			try
			{
				file = Helpers.StreamReaderWithRetry(mlgFile);
				while (!file.EndOfStream)
				{	//looking for long names, that must be changed for fatigue results
					var readLine = file.ReadLine();
					if (string.IsNullOrEmpty(readLine))
						continue;
					
					if (readLine.Contains("* Joint has name greater than") && readLine.Contains("8 characters."))
					{
						AddNewNameMapping(file, result);
					}
				}
			}
			catch (Exception e)
			{
				Log.Error($"Exception in {MethodBase.GetCurrentMethod()?.Name}: ", e);
				throw;
			}
			finally
			{
				if (file != null)
					file.Close();
			}

			return result;
		}

		/// <summary>
		/// Reads exactly the two lines after a marker: the value is the first with "* Name is "
		/// removed, and the key is the second with "* Name ", "will be used" and every period
		/// removed and trailing spaces trimmed. A blank line at either position adds nothing.
		/// </summary>
		private static void AddNewNameMapping(StreamReader reader, Dictionary<string, string> map)
		{
			try
			{
				var readLine = reader.ReadLine();
				if (string.IsNullOrEmpty(readLine))
					return;
				
				// "    31  * Name is horiz. brace 23S4  S5      actual (10 characters). *
				readLine = readLine.Trim();
				var searchName = readLine.Replace("* Name is ", string.Empty);
				//  * Name horiz. brace 23S4  S5 will be used. *"
				readLine = reader.ReadLine();
				if (string.IsNullOrEmpty(readLine))
					return;
				
				readLine = readLine.Trim();
				var replacingName = readLine.Replace("* Name ", string.Empty).Replace("will be used", string.Empty)
					.Replace(".",string.Empty).TrimEnd(' ');
				//dictionary does not allow to add if already exists
				map.Add(replacingName, searchName);
			}
			catch (Exception e)
			{
				Log.Error($"Exception in {MethodBase.GetCurrentMethod()?.Name}: ", e);
				throw;
			}
		}

		/// <summary>
		/// An empty list counts as error-free. Otherwise the folders are checked in order and
		/// checking stops at the first failing one, which is stored in frameworkFailingFolder; any
		/// exception yields false.
		/// </summary>
		public static bool CheckFoldersForErrorInFrameworkMlgContent(List<string> folders,
			ref string frameworkFailingFolder)
		{
			try
			{
				switch (folders.Count)
				{
					case 0:
						return true;
					case 1:
						return IsFrameworkMlgFileErrorFree(folders.FirstOrDefault(), ref frameworkFailingFolder);
					default:
						foreach (var folder in folders)
						{
							if (!IsFrameworkMlgFileErrorFree(folder, ref frameworkFailingFolder))
							{
								frameworkFailingFolder = folder;
								return false;
							}
						}

						return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}
		/// <summary>
		/// A folder without FRAMEWORK.MLG counts as error-free, and any line containing "Input file
		/// error." fails it and records the folder. A read exception returns false without setting
		/// the folder.
		/// </summary>
		public static bool IsFrameworkMlgFileErrorFree(string folder,
			ref string frameworkFailingFolder)
		{
			try
			{
				string frameworkFile = Path.Combine(folder, "FRAMEWORK.MLG");
				if (File.Exists(frameworkFile) &&
				    File.ReadLines(frameworkFile).Any(line => line.Contains("Input file error.")))
				{
					frameworkFailingFolder = folder;
					return false;
				}

				return true;
			}
			catch (Exception)
			{
			}

			return false;
		}

	}
}
